/*
 * Long-running phase that hands AGREE.REPLACE_ACCOUNT_PHASE and REPLACEACCOUNT to LongPhase. It
 * declares two text activity parameters, a second-order account and an account number algorithm,
 * matched by the Russian alternative names in their attributes.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL
{
    public sealed class ReplaceAccountPhase : LongPhase
    {
        [ActivityParameter(AlternativeName="СчетВторогоПорядка")]
        protected StringWrapper TwoWayAcc { get; set; }

        [ActivityParameter(AlternativeName = "АлгоритмНомераСчета")]
        protected StringWrapper AlgNumAcc { get; set; }


        public ReplaceAccountPhase(IScriptState scriptState)
            : base(scriptState, "AGREE.REPLACE_ACCOUNT_PHASE", "REPLACEACCOUNT")
        { }
    }
}
