/*
 * Code-behind for the numeric pad view; its constructor only builds the XAML-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для NumPadView.xaml
    /// </summary>
    public partial class NumPadView : RContentControl
    {
        public NumPadView()
        {
            InitializeComponent();
        }
    }
}
