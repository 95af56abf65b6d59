using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the filter of a FIAS search: the report's parameters.
    /// </summary>
    public partial class FIASFilterView : RContentControl
    {
        public FIASFilterView()
        {
            InitializeComponent();
        }
    }
}
