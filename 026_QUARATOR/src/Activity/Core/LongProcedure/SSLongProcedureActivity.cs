/*
 * Runs as a long procedure whatever stored procedure the script names in ИмяПроцедуры. It passes
 * the whole script state, serialized by ScriptState.Serialize, as the parameter string.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.Core.LongProcedure
{
	public class SSLongProcedureActivity : LongProcedureActivityBase
	{
		#region внешние параметры для логики

		[ActivityParameter(AlternativeName = "ИмяПроцедуры")]
		private StringWrapper ProcedureName { get; set; }

		#endregion

		#region protected methods

		protected override string GetProcedureName()
		{
			// An unset name yields an empty procedure name rather than null.
			if (!ProcedureName.IsNull)
			{
				return ProcedureName.Value;
			}
			return string.Empty;
		}

		protected override string GetProcedureParams()
		{
			return ScriptState.Serialize();
		}

		#endregion

		#region constructor

		public SSLongProcedureActivity(IScriptState scriptState) : base(scriptState)
		{
		}

		#endregion
	}
}
