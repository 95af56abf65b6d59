using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// View of the money transfer system agreement: the agreement's main fields and its accounts
    /// </summary>
    public partial class RMoneyTransferAgreeView : RContentControl
    {
        public RMoneyTransferAgreeView()
        {
            InitializeComponent();
        }
    }
}
