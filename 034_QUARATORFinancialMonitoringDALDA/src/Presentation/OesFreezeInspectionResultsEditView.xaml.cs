/*
 * Code-behind that does nothing beyond building the control's XAML-defined content on
 * construction.
 */
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    public partial class OesFreezeInspectionResultsEditView : RContentControl
    {
        public OesFreezeInspectionResultsEditView()
        {
            InitializeComponent();
        }
    }
}
