/*
 * Parameters for reading card designs by an object tree: the collection read passes one ID as
 * p_nID and a 0 or 1 flag as p_nIsPreparedCardRange. Each constructor sets one source, either an
 * agreement, a source document or a card range, and sets the other two to null.
 */
using QUARATOR.Agree;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollection("RCARD_NET.CardDesignByTree_GetCRS", Method = RReadMethod.Client)]
    internal class RGetCardDesignsIDByObjectTreeService : RCollectionServiceAdapter
    {
        public RGetCardDesignsIDByObjectTreeService(Business.Agree.IBaseAgree agree, bool isForPreparedCard)
        {
            this.Agree = agree;
            this.CardBinRange = null;
            this.CardSourceDoc = null;
            this.IsForPreparedCard = isForPreparedCard;
        }

        public RGetCardDesignsIDByObjectTreeService(Business.Card.RBaseCardSourceDoc cardSourceDoc, bool isForPreparedCard)
        {
            this.Agree = null;
            this.CardBinRange = null;
            this.CardSourceDoc = cardSourceDoc;
            this.IsForPreparedCard = isForPreparedCard;
        }


        /// <summary>
        /// A card range given here always sets IsForPreparedCard to true, so the flag sent is 1.
        /// </summary>
        public RGetCardDesignsIDByObjectTreeService(Business.Card.ICardRange nonPersonCardBinRange)
        {
            this.Agree = null;
            this.CardBinRange = nonPersonCardBinRange;
            this.CardSourceDoc = null;
            this.IsForPreparedCard = true;
        }

        [RNonServiceProperty]
        public Business.Agree.IBaseAgree Agree { get; set; }

        [RNonServiceProperty]
        public Business.Card.RBaseCardSourceDoc CardSourceDoc { get; set; }

        [RNonServiceProperty]
        public Business.Card.ICardRange CardBinRange { get; set; }

        [RServiceProperty("p_nID")]
        decimal ID
        {
            get
            {
                // The card range is checked first, then the agreement. Only when both are null is
                // the source document's OperationDocumentID used. For example, with Agree set and
                // CardBinRange null, the agreement's ID is sent.
                return this.CardBinRange != null ? this.CardBinRange.ID :
                    (this.Agree == null ? this.CardSourceDoc.OperationDocumentID : this.Agree.ID);
            }
        }

        [RNonServiceProperty]
        public bool IsForPreparedCard { get; set; }
        [RServiceProperty("p_nIsPreparedCardRange")]
        decimal PreparedCardFlag
        {
            // True sends 1 and false sends 0.
            get
            {
                return this.IsForPreparedCard ? 1 : 0;
            }
        }

    }
}
