/*
 * Long-running phase that hands the names AGREE.PROLONG_AGREE_PHASE and PROLONGAGREE to LongPhase.
 * It declares three numeric activity parameters, each a document type ID for one outcome named in
 * its attribute: prolongation, re-conclusion or closing.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Legal;
using QUARATOR.Business.Payment;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL
{
    public sealed class ProlongAgreePhase : LongPhase
    {
        /// <summary>
        /// Each value is matched by the alternative name in its attribute.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдТипаДокументаДляПролонгации")]
        protected NumberWrapper IDProlong { get; set; }
        [ActivityParameter(AlternativeName = "ИдТипаДокументаДляПерезаключения")]
        protected NumberWrapper IDRenev { get; set; }
        [ActivityParameter(AlternativeName = "ИдТипаДокументаДляЗакрытия")]
        protected NumberWrapper IDClose { get; set; }

        public ProlongAgreePhase(IScriptState scriptState)
            : base(scriptState, "AGREE.PROLONG_AGREE_PHASE", "PROLONGAGREE")
        {
            
        }
    }
}
