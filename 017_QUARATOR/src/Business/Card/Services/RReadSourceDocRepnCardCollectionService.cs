/*
 * Read adapter for the cards referenced by an operation's source documents. Besides OPID and PHID
 * from the script state, it sends a flag that is 1 when GetByReissuedCard is set and 0 otherwise.
 * RBaseCardSourceDocCollection.Load sets that flag for NewLink and Reissue sets, and then matches
 * cards by reissue card number instead of card number.
 */
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Card.Model;

namespace QUARATOR.Business.Card.Services
{
    /// <summary>
    /// Сервис получения карт документа
    /// </summary>
    [RReadCollection("RCARD_NET.CardOperationRepn_Get", Method = RReadMethod.ReturnCursor, ColID = "B31OBID")]
    class RReadSourceDocRepnCardCollectionService : RCollectionServiceAdapter
    {
        public RReadSourceDocRepnCardCollectionService(IScriptState scriptState, bool getByReissuedCard)
            : base()
        {
            ScriptState = scriptState;
            GetByReissuedCard = getByReissuedCard;
        }

        [RNonServiceProperty]
        public bool GetByReissuedCard { get; set; }

        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }

        [RServiceProperty("p_nOPID")]
        private decimal OPID => ScriptState.OPID;

        [RServiceProperty("p_nPHID")]
        private decimal PHID => ScriptState.PHID;

        [RServiceProperty("p_nByREPN")]
        private decimal GetByREPN => GetByReissuedCard ? 1 : 0;
    }
}
