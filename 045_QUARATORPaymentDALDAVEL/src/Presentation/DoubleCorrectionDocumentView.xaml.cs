/*
 * Code-behind for a WPF view whose content is defined in its XAML; building an instance just loads
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.DALDAVEL.Report;
using QUARATOR.View;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для DoubleCorrectionDocumentView.xaml
    /// </summary>
    public partial class DoubleCorrectionDocumentView
    {
        public DoubleCorrectionDocumentView()
        {
            // Without this call the view stays empty and its named elements are never created.
            InitializeComponent();
        }
    }
}
