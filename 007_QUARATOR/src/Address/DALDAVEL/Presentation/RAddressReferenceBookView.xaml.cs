using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// View of an element of the address reference book: its country, level, name, place in the hierarchy and synonyms
    /// </summary>
    public partial class RAddressReferenceBookView : RContentControl
    {
        public RAddressReferenceBookView()
        {
            InitializeComponent();
        }
    }
}
