using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.View
{
    /// <summary>
    /// View of the mailing schedule form: its title, the scheduled operation's name and flags, the OK and close buttons
    /// </summary>
    public partial class ScheduledOperationView : RContentControl
    {
        public ScheduledOperationView()
        {
            InitializeComponent();
        }
    }
}
