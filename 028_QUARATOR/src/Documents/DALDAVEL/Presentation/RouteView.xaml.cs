/*
 * Code-behind for RouteView; the constructor only loads its markup, so all layout and behaviour
 * are declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RouteView.xaml
    /// </summary>
    public partial class RouteView : RContentControl
    {
        public RouteView()
        {
            InitializeComponent();
        }
    }
}
