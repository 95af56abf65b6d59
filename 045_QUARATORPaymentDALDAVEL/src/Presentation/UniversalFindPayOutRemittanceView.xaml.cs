using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the search for a remittance to pay out
    /// </summary>
    public partial class UniversalFindPayOutRemittanceView : RContentControl
    {
        public UniversalFindPayOutRemittanceView()
        {
            InitializeComponent();
        }
    }
}
