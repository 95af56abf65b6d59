using QUARATOR.View.Core;

namespace QUARATOR.View.Documents
{
    /// <summary>
    /// Window of the collection document: the executive document, the bailiff, the priority and the debtor's accounts
    /// </summary>
    public partial class CollectEditorWindow : RContentControl
    {
        public CollectEditorWindow()
        {
            InitializeComponent();
        }
    }
}
