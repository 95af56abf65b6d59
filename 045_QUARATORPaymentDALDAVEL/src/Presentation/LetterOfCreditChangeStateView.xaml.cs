using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the change of a letter of credit's state
    /// </summary>
    public partial class LetterOfCreditChangeStateView : RContentControl
    {
        public LetterOfCreditChangeStateView()
        {
            InitializeComponent();
        }
    }
}
