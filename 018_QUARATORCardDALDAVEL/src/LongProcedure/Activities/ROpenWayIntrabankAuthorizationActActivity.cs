/*
 * Long-procedure activity that runs OPENWAY.Online_ChangeLimitAct_LongPh, using the same name for
 * the unique name and the rollback procedure. OnStarting builds a caret-separated argument string
 * from the script state and the two bound parameters and stores it in sProcParams. Both the
 * execution and rollback parameter getters return that string, so they return null until
 * OnStarting has run.
 */
using System.Linq;
using System.Text;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.CoreActivities.DataGrid;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.LongProcedure.Activities
{
    public class ROpenWayIntrabankAuthorizationActActivity : LongProcedureActivityBase
    {
        public ROpenWayIntrabankAuthorizationActActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// The argument string shared by the execution and rollback procedures, set once per start.
        /// </summary>
        private string sProcParams;


        [ActivityParameter(AlternativeName = "ТипСообщения")]
        public StringWrapper MessageType
        {
            get;
            set;
        }

        [ActivityParameter(AlternativeName = "КонстИмяВнешСист")]
        public StringWrapper ExternalSystemConstantName
        {
            get;
            set;
        }


        #region Переопределение абстрактрых методов

        protected override string GetProcedureName()
        {
            return "OPENWAY.Online_ChangeLimitAct_LongPh";
        }

        protected override string GetProcedureUnicName()
        {
            return "OPENWAY.Online_ChangeLimitAct_LongPh";
        }

        protected override string GetRollbackProcedureName()
        {
            return "OPENWAY.Online_ChangeLimitAct_LongPh";
        }

        protected override string GetProcedureParams()
        {
            return sProcParams;
        }

        protected override string GetRollbackProcedureParams()
        {
            return sProcParams;
        }

        #endregion

        protected override void OnStarting(IActivityParameters parameters)
        {
            // Field order is OPID, PHID, logging flag, rollback flag, external system name,
            // message type. For example, OPID 100, PHID 2, logging on, no rollback, name "X" and
            // type "Y" give "100^2^1^0^X^Y".
            StringBuilder sb = new StringBuilder();

            sb.Append(ScriptState.OPID);
            sb.Append("^" + ScriptState.PHID);
            sb.Append("^" + (ScriptState.Logging ? 1 : 0));
            sb.Append("^" + (ScriptState.Rollback ? 1 : 0));
            sb.Append("^" + ExternalSystemConstantName.Value);
            sb.Append("^" + MessageType.Value);

            sProcParams = sb.ToString();

            // The string is built before the base start, so the Get…Params overrides can already
            // return it.
            base.OnStarting(parameters);
        }
    }
}
