/*
 * Supplies the operation document ID and three status values of a card source document as named
 * parameters for the service named in the attribute. Each getter reads SourceDoc when it is
 * called, not when the object is built, so later changes to the document or its status are picked
 * up.
 */
using System;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.SetCardBlockParams", AutoAddErrorParam = false)]
    internal class RSetCardSourceDocBlockParametersService : RExecServiceAdapter
    {
        public RSetCardSourceDocBlockParametersService(RBaseCardSourceDoc sourceDoc)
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
                // Needs StatusCardSourceDoc and CardStatusCode to be non-null; a null link throws
                // NullReferenceException on read.
                return SourceDoc.StatusCardSourceDoc.CardStatusCode.ExceptionIndicator;
            }
        }
        [RServiceProperty("p_nISRS")]
        private decimal? ISRS
        {
            get
            {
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
    }
}
