using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// How a monitor activity was left
    /// </summary>
    public enum ExitCode
    {
        /// <summary>
        /// Closed by the user
        /// </summary>
        Exit
    }

    /// <summary>
    /// A monitor of an operation's objects shown as a grid; its view model records how it was left
    /// </summary>
    internal abstract class RMonitorActivity : DataGridActivity
    {
        protected RMonitorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// How the monitor was left (an ExitCode value)
        /// </summary>
        public int ExitCode { get; set; }
    }
}
