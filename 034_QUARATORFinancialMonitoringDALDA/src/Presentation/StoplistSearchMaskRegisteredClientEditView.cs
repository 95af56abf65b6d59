/*
 * Code-behind for an edit content control. It declares no properties or handlers, and its
 * constructor only calls InitializeComponent so that the XAML-defined content is built.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Core;
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for StoplistSearchMaskRegisteredClientEditView.xaml
    /// </summary>
    public partial class StoplistSearchMaskRegisteredClientEditView : RContentControl
    {
        public StoplistSearchMaskRegisteredClientEditView()
        {
            this.InitializeComponent();
        }  
    }
}
