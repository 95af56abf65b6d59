/*
 * Passes the BIN range ID from a card source document's extended part, together with the operation
 * document ID, as two named parameters. Values are read from CardSourceDoc each time a getter
 * runs.
 */
using QUARATOR.TypeManager;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.N23_ChangeAutonomous", AutoAddErrorParam = false)]
    internal class RSetCardSourceDocChangeN23AutonomousService : RExecServiceAdapter
    {
        public RSetCardSourceDocChangeN23AutonomousService(RBaseCardSourceDoc cardSourceDoc)
        {
            CardSourceDoc = cardSourceDoc;
        }
        [RNonServiceProperty]
        public RBaseCardSourceDoc CardSourceDoc { get; set; }
        [RServiceProperty("p_nIBRC")]
        private decimal IBRC
        {
            get
            {
                // Requires ExtendedCardSourceDoc and CardBinRange to be set; a null link throws
                // instead of sending null.
                return CardSourceDoc.ExtendedCardSourceDoc.CardBinRange.ID;
            }
        }
        [RServiceProperty("p_nSEID")]
        private decimal SEID
        {
            get
            {
                return CardSourceDoc.OperationDocumentID;
            }
        }
    }
}
