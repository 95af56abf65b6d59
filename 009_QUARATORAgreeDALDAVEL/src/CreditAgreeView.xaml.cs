using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// View of a natural person's credit and credit line agreement: the agreement's main fields and its accounts
    /// </summary>
    public partial class CreditAgreeView : RContentControl
    {
        public CreditAgreeView()
        {
            InitializeComponent();
        }
    }
}
