using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the payment rating indicators of the settlement account and of the bank, with the save and cancel buttons
    /// </summary>
    public partial class RegistrationRatingOfBankView : RContentControl
    {
        public RegistrationRatingOfBankView()
        {
            InitializeComponent();
        }
    }
}
