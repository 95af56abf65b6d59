/*
 * Read adapter that fetches limit-activity rows for the extended documents of an operation, keyed
 * by the script state's OPID and PHID. RBaseCardSourceDocCollection.Load assigns it to a
 * limit-activity collection and groups the rows by operation document ID.
 */
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Card.Services
{
    /// <summary>
    /// Сервис получения лимитов документа по дополнительной информации к карте
    /// </summary>
    [RReadCollection("RCARD_NET.CardOperationLOASourceDoc_Get", Method = RReadMethod.ReturnCursor)]
    class RReadSourceDocLimitActivityCollectionService : RCollectionServiceAdapter
    {
        public RReadSourceDocLimitActivityCollectionService(IScriptState scriptState)
            : base()
        {
            ScriptState = scriptState;
        }

        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }

        [RServiceProperty("p_nOPID")]
        private decimal OPID => ScriptState.OPID;

        [RServiceProperty("p_nPHID")]
        private decimal PHID => ScriptState.PHID;
    }
}
