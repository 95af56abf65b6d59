using QUARATOR.View.Core;

namespace QUARATOR.View.OperationEngine
{
    /// <summary>
    /// View of one bank operation's monitor: the operation and its phases with their states and errors
    /// </summary>
    public partial class OperationMonitorView : RContentControl
    {
        public OperationMonitorView()
        {
            InitializeComponent();
        }
    }
}
