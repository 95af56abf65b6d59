/*
 * Code-behind whose constructor only builds the control's XAML-defined content.
 */
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    public partial class OesFreezeAssetsEditView : RContentControl
    {
        public OesFreezeAssetsEditView()
        {
            InitializeComponent();
        }
    }
}
