using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the address synonyms not assigned to the hierarchy and the place to assign them
    /// </summary>
    public partial class RAddressReferenceBookSynonymView : RContentControl
    {
        public RAddressReferenceBookSynonymView()
        {
            InitializeComponent();
        }
    }
}
