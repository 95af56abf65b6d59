/*
 * Passes a card source document's card number and operation document ID as two named parameters
 * for the service in the attribute. Both getters read the current CardSourceDoc each time they are
 * called.
 */
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.N22_P002ChangeAutonomous", AutoAddErrorParam = false)]
    internal class RSetCardSourceDocChangeN22P002AutonomousService : RExecServiceAdapter
    {
        public RSetCardSourceDocChangeN22P002AutonomousService(RBaseCardSourceDoc cardSourceDoc)
        {
            CardSourceDoc = cardSourceDoc;
        }
        [RNonServiceProperty]
        public RBaseCardSourceDoc CardSourceDoc { get; set; }
        [RServiceProperty("p_sP002")]
        private string P002
        {
            get
            {
                return CardSourceDoc.CardNumber;
            }
        }
        [RServiceProperty("p_nSEID")]
        private decimal SEID
        {
            get
            {
                // The getter is declared as a non-nullable decimal, so this parameter always
                // carries a value.
                return CardSourceDoc.OperationDocumentID;
            }
        }
    }
}
