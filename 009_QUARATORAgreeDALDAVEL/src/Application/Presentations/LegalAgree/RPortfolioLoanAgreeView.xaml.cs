using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.LegalAgree
{
    /// <summary>
    /// View of the agreement of a portfolio of homogeneous loans: the agreement's main fields and its accounts
    /// </summary>
    public partial class RPortfolioLoanAgreeView : RContentControl
    {
        public RPortfolioLoanAgreeView()
        {
            InitializeComponent();
        }
    }
}
