using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// View of the utility, merchant and payment system agreements: the agreement's main fields and its accounts
    /// </summary>
    public partial class RUtilityPaymentAgreeView : RContentControl
    {
        public RUtilityPaymentAgreeView()
        {
            InitializeComponent();
        }
    }
}
