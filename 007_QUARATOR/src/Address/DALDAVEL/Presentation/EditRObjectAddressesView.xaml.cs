using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the editing of an object's addresses, contacts and schedules.
    /// </summary>
    public partial class EditRObjectAddressesView : RContentControl
    {
        public EditRObjectAddressesView()
        {
            InitializeComponent();
        }
    }
}
