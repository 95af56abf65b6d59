/*
 * Code-behind for a WPF RContentControl view whose constructor only calls InitializeComponent to
 * create the elements described in its XAML file.
 */
using System.Windows;
using System.Windows.Controls;

using QUARATOR.View.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для PhaseCashierView.xaml
    /// </summary>
    public partial class PhaseCashierView : RContentControl
    {
        public PhaseCashierView()
        {
            this.InitializeComponent();
        }
    }
}
