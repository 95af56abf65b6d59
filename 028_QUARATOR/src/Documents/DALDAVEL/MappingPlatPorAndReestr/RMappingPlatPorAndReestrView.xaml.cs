using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr
{
    /// <summary>
    /// View of the matching of payment orders and registers: the sums of the chosen registers and orders and their difference
    /// </summary>
    public partial class RMappingPlatPorAndReestrView : RContentControl
    {
        public RMappingPlatPorAndReestrView()
        {
            InitializeComponent();
        }
    }
}
