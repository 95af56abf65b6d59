using QUARATOR.View.Core;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the checkbook issuance: its date and the client's source document, with the save and close buttons
    /// </summary>
    public partial class CheckbookIssuanceView : RContentControl
    {
        public CheckbookIssuanceView()
        {
            InitializeComponent();
        }
    }
}
