using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.View
{
    /// <summary>
    /// View of a scheduled task: its name, state, typical task, flags, launch times and schedule, the launch condition
    /// shown on «Параметры», OK and close
    /// </summary>
    public partial class ScheduleTaskEditView : RContentControl
    {
        public ScheduleTaskEditView()
        {
            InitializeComponent();
        }
    }
}
