using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of a query to the global card assistance service
    /// </summary>
    public partial class RGCASQueryView : RContentControl
    {
        public RGCASQueryView()
        {
            InitializeComponent();
        }
    }
}
