using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.View
{
    /// <summary>
    /// View of a scheduled task's parameters: the criteria tree, and the apply and close buttons
    /// </summary>
    public partial class ScheduleTaskEditView : RContentControl
    {
        public ScheduleTaskEditView()
        {
            InitializeComponent();
        }
    }
}
