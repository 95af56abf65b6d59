using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of a key of a safe deposit cell: its type and state
    /// </summary>
    public partial class KeySafeCellView : RContentControl
    {
        public KeySafeCellView()
        {
            InitializeComponent();
        }
    }
}
