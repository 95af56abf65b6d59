/*
 * Code-behind for a WPF content control that only loads its XAML markup in the constructor and
 * defines nothing else.
 */
using System.Windows;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for OesSuspectOperationInfoEditView.xaml
    /// </summary>
    public partial class OesSuspectOperationInfoEditView : RContentControl
    {
        public OesSuspectOperationInfoEditView()
        {
            InitializeComponent();
        }
    }
}
