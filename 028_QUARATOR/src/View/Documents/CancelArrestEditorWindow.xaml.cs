using QUARATOR.View.Core;

namespace QUARATOR.View.Documents
{
    /// <summary>
    /// Window of the document that cancels an arrest or a collection
    /// </summary>
    public partial class CancelArrestEditorWindow : RContentControl
    {
        public CancelArrestEditorWindow()
        {
            InitializeComponent();
        }
    }
}
