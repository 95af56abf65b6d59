using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of a safe deposit cell: its safe, type, state and department, its keys and the persons with access
    /// </summary>
    public partial class SafeCellView : RContentControl
    {
        public SafeCellView()
        {
            InitializeComponent();
        }
    }
}
