using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the conversion deal: the agreement, the operation type and kind, and the dealer
    /// </summary>
    public partial class ConversionDealView : RContentControl
    {
        public ConversionDealView()
        {
            InitializeComponent();
        }
    }
}
