/*
 * Exposes the operation document ID and four status values of a card source document as named
 * parameters for the service in the attribute: exception indicator, insertion reason, purge date
 * and annulment date. Getters read SourceDoc on each access, and all status values require
 * StatusCardSourceDoc to be set.
 */
using System;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.SetCardCancellationParams", AutoAddErrorParam = false)]
    internal class RSetCardSourceDocNullParametersService : RExecServiceAdapter
    {
        public RSetCardSourceDocNullParametersService(RBaseCardSourceDoc sourceDoc)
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
        [RServiceProperty("p_sEXIN")]
        private string EXIN
        {
            get
            {
                return SourceDoc.StatusCardSourceDoc.CardStatusCode.ExceptionIndicator;
            }
        }
        [RServiceProperty("p_nISRS")]
        private decimal ISRS
        {
            get
            {
                // Non-nullable here, so InsertionReason must be set; a null reason throws rather
                // than sending an empty value.
                return SourceDoc.StatusCardSourceDoc.InsertionReason.ID;
            }
        }
        [RServiceProperty("p_dtPURD")]
        private DateTime? PURD
        {
            get
            {
                return SourceDoc.StatusCardSourceDoc.PurgeDate;
            }
        }
        [RServiceProperty("p_dtANND")]
        private DateTime? ANND
        {
            get
            {
                return SourceDoc.StatusCardSourceDoc.AnnulmentDate;
            }
        }
    }
}
