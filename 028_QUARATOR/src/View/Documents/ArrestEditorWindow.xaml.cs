using QUARATOR.View.Core;

namespace QUARATOR.View.Documents
{
    /// <summary>
    /// Window of the arrest document: the executive document, the bailiff, the restriction and the arrested accounts
    /// </summary>
    public partial class ArrestEditorWindow : RContentControl
    {
        public ArrestEditorWindow()
        {
            InitializeComponent();
        }
    }
}
