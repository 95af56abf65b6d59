using QUARATOR.View.Core;

namespace QUARATOR.View.OperationEngine
{
    /// <summary>
    /// View of a phase that runs without an interface of its own: the operation, the phase and the
    /// time spent
    /// </summary>
    public partial class FlyPapersView : RContentControl
    {
        public FlyPapersView()
        {
            InitializeComponent();
        }
    }
}
