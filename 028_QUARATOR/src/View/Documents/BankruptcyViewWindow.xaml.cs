using QUARATOR.View.Core;

namespace QUARATOR.View.Documents
{
    /// <summary>
    /// Window of the bankruptcy case: the case, the court, the decision and the debit permissions
    /// </summary>
    public partial class BankruptcyViewWindow : RContentControl
    {
        public BankruptcyViewWindow()
        {
            InitializeComponent();
        }
    }
}
