/*
 * Code-behind that only builds the control's XAML-defined content in its constructor.
 */
using QUARATOR.View.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation
{
    public partial class ClientAddLinkToStoplistView : RContentControl
    {
        public ClientAddLinkToStoplistView()
        {
            InitializeComponent();
        }
    }
}
