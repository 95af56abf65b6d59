using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr.MappingPlatPorAndReestrM1
{
    /// <summary>
    /// View of the M1 matching of payment orders and registers: the sums of the chosen registers and orders and their difference
    /// </summary>
    public partial class MMappingPlatPorAndReestrView : RContentControl
    {
        public MMappingPlatPorAndReestrView()
        {
            InitializeComponent();
        }
    }
}
