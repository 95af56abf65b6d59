using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the choice of a service of the remittance system
    /// </summary>
    public partial class ContactServiceSelectView : RContentControl
    {
        public ContactServiceSelectView()
        {
            InitializeComponent();
        }
    }
}
