using QUARATOR.View.Core;

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    /// <summary>
    /// Represent View For TypicalWire
    /// </summary>
    public partial class TypicalWireView : RContentControl
    {
        /// <summary>
        /// Only loads the compiled XAML layout; no DataContext is set here.
        /// </summary>
        public TypicalWireView()
        {
            InitializeComponent();
        }
    }
}
