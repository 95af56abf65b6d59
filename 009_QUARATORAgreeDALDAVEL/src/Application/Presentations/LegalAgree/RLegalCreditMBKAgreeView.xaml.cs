using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// View of the interbank credit agreements and deals: the agreement's main fields and its accounts
    /// </summary>
    public partial class RLegalCreditMBKAgreeView : RContentControl
    {
        public RLegalCreditMBKAgreeView()
        {
            InitializeComponent();
        }
    }
}
