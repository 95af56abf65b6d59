/*
 * A long-procedure activity configured from code through plain properties rather than attributed
 * scenario parameters; GenerateOperDocumentsModel creates one this way and sets the name,
 * parameter string, progress type and description before starting it.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.Core.LongProcedure
{
    public class LongProcedureActivitySimple : LongProcedureActivityBase

    {
        public string ProcedureName { get; set; }

        public string ParametrString { get; set; }

        public bool ProgressType { get; set; }

        public StringWrapper IterationDiscription { get; set; }

        public LongProcedureActivitySimple(IScriptState scriptState) : base(scriptState)
        {
        }

        protected override string GetProcedureName()
        {
            // Returned as is, so an unset name yields null, not the empty string the attributed
            // variant gives.
            return ProcedureName;
        }

        protected override string GetProcedureParams()
        {
            return ParametrString;
        }

        protected override bool GetIsProgressTypePercent()
        {
            // An unset value is false, the opposite of the attributed variant, which defaults to
            // true.
            return ProgressType;
        }

        protected override string GetIterationDiscription()
        {
            if (IterationDiscription != null && !IterationDiscription.IsNull)
            {
                return IterationDiscription.Value;
            }
            return string.Empty;
        }
    }
}
