using QUARATOR.View.Core;

namespace QUARATOR.View.OperationEngine
{
    /// <summary>
    /// View of the errors of an operation's execution or rollback: the operation and phase rows, the
    /// errors with their codes, and the copy and close buttons
    /// </summary>
    public partial class RErrorListView : RContentControl
    {
        public RErrorListView()
        {
            InitializeComponent();
        }
    }
}
