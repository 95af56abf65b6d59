using QUARATOR.View.Core;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Presentation
{
    /// <summary>
    /// View of the contact types of an owner type: the types in their order
    /// </summary>
    public partial class ContactTypeView : RContentControl
    {
        public ContactTypeView()
        {
            InitializeComponent();
        }
    }
}
