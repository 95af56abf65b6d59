/*
 * Long-procedure activity that runs OPENWAY.Online_ChangeLimitUndo_LongPh, using the same name for
 * the unique name and the rollback procedure. OnStarting builds a caret-separated argument string
 * and stores it in sProcParams, which both the execution and rollback parameter getters return.
 * The string is made from script state identifiers and flags followed by the four bound
 * parameters. Until OnStarting runs, the getters return null.
 */
using System.Linq;
using System.Text;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.LongProcedure.Activities
{
    public class ROpenWayIntrabankAuthorizationUndoActivity : LongProcedureActivityBase
    {
        public ROpenWayIntrabankAuthorizationUndoActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// The argument string shared by the execution and rollback procedures, rebuilt on each
        /// start.
        /// </summary>
        private string sProcParams;
        /// <summary>
        /// Код типа сообщения
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипСообщения")]
        public StringWrapper MessageType
        {
            get;
            set;
        }
        /// <summary>
        /// Внутреннаяя константа имени внешней системы
        /// </summary>
        [ActivityParameter(AlternativeName = "КонстИмяВнешСист")]
        public StringWrapper ExternalSystemConstantName
        {
            get;
            set;
        }
        /// <summary>
        /// Тип действия
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипДействия")]
        public NumberWrapper ActionType
        {
            get;
            set;
        }
        /// <summary>
        /// Режим актуализации
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимАктуализации")]
        public NumberWrapper ActAtOnce
        {
            get;
            set;
        }

        #region Переопределение абстрактрых методов

        protected override string GetProcedureName()
        {
            return "OPENWAY.Online_ChangeLimitUndo_LongPh";
        }

        protected override string GetProcedureUnicName()
        {
            return "OPENWAY.Online_ChangeLimitUndo_LongPh";
        }

        protected override string GetRollbackProcedureName()
        {
            return "OPENWAY.Online_ChangeLimitUndo_LongPh";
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
            // message type, action type, actualisation mode. For example, 100, 2, on, off, "X",
            // "Y", 1 and 0 give "100^2^1^0^X^Y^1^0".
            StringBuilder sb = new StringBuilder();

            sb.Append(ScriptState.OPID);
            sb.Append("^" + ScriptState.PHID);
            sb.Append("^" + (ScriptState.Logging ? 1 : 0));
            sb.Append("^" + (ScriptState.Rollback ? 1 : 0));
            sb.Append("^" + ExternalSystemConstantName.Value);
            sb.Append("^" + MessageType.Value);
            // An unset wrapper value concatenates as an empty string, so the field stays empty and
            // later fields keep their positions.
            sb.Append("^" + ActionType.Value);
            sb.Append("^" + ActAtOnce.Value);

            sProcParams = sb.ToString();

            // The string is built before the base start, so the Get…Params overrides can already
            // return it.
            base.OnStarting(parameters);
        }
    }
}
