/*
 * Passes three values from a card source document as named parameters: the operation document ID,
 * the additional analytical sign flag and the authorization center ID. All three are read from
 * SourceDoc on each access, not from its extended part.
 */
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.SetCardToPersonParams", AutoAddErrorParam = false)]
    internal class RSetCardSourceDocToPersonParametersService : RExecServiceAdapter
    {
        public RSetCardSourceDocToPersonParametersService(RBaseCardSourceDoc sourceDoc)
        {
            SourceDoc = sourceDoc;
        }
        [RNonServiceProperty]
        public RBaseCardSourceDoc SourceDoc { get; set; }
        [RServiceProperty("p_nSEID")]
        private decimal? SEID
        {
            get
            {
                return SourceDoc.OperationDocumentID;
            }
        }
        [RServiceProperty("p_nCRAS")]
        private decimal? CRAS
        {
            get
            {
                return SourceDoc.AdditionalAnalyticalSignFlag;
            }
        }
        [RServiceProperty("p_nP100")]
        private decimal? P100
        {
            get
            {
                // AuthorizationCenter is dereferenced without a null check, so it must be set
                // before this getter is read.
                return SourceDoc.AuthorizationCenter.ID;
            }
        }
    }
}
