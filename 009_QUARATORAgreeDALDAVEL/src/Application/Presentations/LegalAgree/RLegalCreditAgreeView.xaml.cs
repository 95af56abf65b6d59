using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// View of a legal entity's credit, credit line and tranche agreement: the agreement's main fields and its accounts
    /// </summary>
    public partial class RLegalCreditAgreeView : RContentControl
    {
        public RLegalCreditAgreeView()
        {
            InitializeComponent();
        }
    }
}
