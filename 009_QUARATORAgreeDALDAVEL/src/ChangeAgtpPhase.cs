/*
 * Long-running phase that passes the fixed procedure name AGREE.CHANGE_AGTP_PHASE and code
 * CHANGEAGTP to LongPhase. It declares three numeric activity parameters, each matched by the
 * Russian alternative name in its attribute.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Legal;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Заменяющая дополнительное соглашение
    /// </summary>
    public sealed class ChangeAgtpPhase : LongPhase
    {
        [ActivityParameter(AlternativeName = "ИДСпискаВыбораПродукта")]
        protected NumberWrapper AgtpListID { get; set; }

        [ActivityParameter(AlternativeName = "ИДНовогоПродукта")]
        protected NumberWrapper AgtpID { get; set; }

        [ActivityParameter(AlternativeName = "НеИзменятьТарифы")]
        protected NumberWrapper ChangeTariff { get; set; }

        public ChangeAgtpPhase(IScriptState scriptState)
            : base(scriptState, "AGREE.CHANGE_AGTP_PHASE", "CHANGEAGTP")
        {
        }
    }
}
