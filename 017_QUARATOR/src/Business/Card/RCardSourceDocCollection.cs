/*
 * Reads the extended card source documents of an operation, keyed by the script state's OPID and
 * PHID. RBaseCardSourceDocCollection.Load reads it when the document type has extended documents,
 * and pairs each entry with a base document by ID.
 */
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Card.Services;

namespace QUARATOR.Business.Card
{
    [RReadCollection("RCARD_NET.CardOperationSourceDoc_Get", Method = RReadMethod.ReturnCursor, AutoAddErrorParam = false, ColID = "N23SEID")]
    public class RCardSourceDocCollection : RObjectCollection<RCardSourceDoc>
    {
        public RCardSourceDocCollection(IScriptState scriptState)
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
