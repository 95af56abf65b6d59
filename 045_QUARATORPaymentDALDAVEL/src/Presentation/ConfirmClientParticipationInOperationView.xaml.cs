using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the confirmation of the client's participation: the contact to send the code to, the attempts and the time left
    /// </summary>
    public partial class ConfirmClientParticipationInOperationView : RContentControl
    {
        public ConfirmClientParticipationInOperationView()
        {
            InitializeComponent();
        }
    }
}
