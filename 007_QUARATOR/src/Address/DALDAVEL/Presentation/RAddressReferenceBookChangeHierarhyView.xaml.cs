using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the move of address reference book elements in the hierarchy: the elements and their new place
    /// </summary>
    public partial class RAddressReferenceBookChangeHierarhyView : RContentControl
    {
        public RAddressReferenceBookChangeHierarhyView()
        {
            InitializeComponent();
        }
    }
}
