/*
 * Code-behind for the ResultCheckClientIdentDocAttachedFilesView control; its constructor only
 * builds the XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для ResultCheckClientIdentDocAttachedFilesView.xaml
    /// </summary>
    public partial class ResultCheckClientIdentDocAttachedFilesView : RContentControl
    {
        public ResultCheckClientIdentDocAttachedFilesView()
        {
            InitializeComponent();
        }
    }
}
