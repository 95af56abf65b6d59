using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// View of a legal entity's provision agreement: the agreement's main fields and its accounts
    /// </summary>
    public partial class RLegalProvisionAgreeView : RContentControl
    {
        public RLegalProvisionAgreeView()
        {
            InitializeComponent();
        }
    }
}
