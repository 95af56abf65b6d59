using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// Short view of a client as the payment screens show the payer and the recipient
    /// </summary>
    public partial class SimpleHistoricalClientView : RContentControl
    {
        public SimpleHistoricalClientView()
        {
            InitializeComponent();
        }
    }
}
