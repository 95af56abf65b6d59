/*
 * Launches an external program from a script step and blocks until it exits, then returns its exit
 * code and the command line used through activity parameters. Nothing is launched while the script
 * is rolling back, and base.Process is called in both cases.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ExternalSystems.Business.Entities;
using QUARATOR.Types.Business.Entities;
using QUARATOR.Core;
using System.Diagnostics;
using System.Threading;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    class ExecuteExternalApplicationAndWaitActivity
        : RNonInterfacePhaseActivity
    {
        public ExecuteExternalApplicationAndWaitActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        [ActivityParameter(AlternativeName = "ИмяПриложения")]
        public StringWrapper AppName
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "ПараметрыПриложения")]
        public StringWrapper AppParams
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "КодОшибки")]
        public NumberWrapper AppResultCode
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "СтрокаЗапуска")]
        public StringWrapper AppExecString
        {
            get;
            set;
        }

        protected override void Process(IActivityParameters parameters)
        {
            // On rollback the program is not started, so AppResultCode and AppExecString keep
            // whatever values they already had.
            if (!ScriptState.Rollback)
            {
                Process me = new Process();
                ProcessStartInfo MyInfo = new ProcessStartInfo();
                MyInfo.FileName = AppName.Value;
                MyInfo.Arguments = AppParams.Value;
                MyInfo.ErrorDialog = true;
                // Recorded as the name, one space, then the arguments; for example, app.exe with
                // /q gives "app.exe /q".
                AppExecString.Value = AppName.Value + " " + AppParams.Value;
                me.StartInfo = MyInfo;
                me.Start();
                // This polls once a second instead of waiting on an event, so the calling thread
                // is held for the whole run of the program, rounded up to a full second.
                while (!me.HasExited)
                {
                    Thread.Sleep(1000);
                }

                AppResultCode.Value = me.ExitCode;
            }

            base.Process(parameters);
        }
    }
}
