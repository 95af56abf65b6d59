/*
 * Reads the block-status extensions of an operation's source documents, with OPID and PHID taken
 * from the given script state. RBaseCardSourceDocCollection.Load attaches each entry to the base
 * document whose operation document ID equals the entry's ID.
 */
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Card.Services;

namespace QUARATOR.Business.Card
{
    [RReadCollection("RCARD_NET.CardBlockSourceDoc_Get", Method = RReadMethod.ReturnCursor, AutoAddErrorParam = false, ColID = "N25SEID")]
    public class RCardBlockSourceDocExtensionCollection : RObjectCollection<RCardBlockSourceDocExtension>
    {
        public RCardBlockSourceDocExtensionCollection(IScriptState scriptState)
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
