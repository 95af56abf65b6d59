/*
 * Supplies a subset of card source document data for the service in the attribute: embossing
 * names, start and expiry dates, distribution department and the operation document ID. Each
 * getter reads SourceDoc on access. Every value except the operation document ID comes from
 * ExtendedCardSourceDoc, which must be set.
 */
using System;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.SetCardReIssueParams", AutoAddErrorParam = false)]
    internal class RSetCardSourceDocProlongParametersService : RExecServiceAdapter
    {
        public RSetCardSourceDocProlongParametersService(RBaseCardSourceDoc sourceDoc)
        {
            SourceDoc = sourceDoc;
        }
        [RNonServiceProperty]
        public RBaseCardSourceDoc SourceDoc { get; set; }
        [RServiceProperty("p_sCHEN")]
        private string CHEN
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.EmbossingClientName;
            }
        }
        [RServiceProperty("p_sCMEN")]
        private string CMEN
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.EmbossingCompanyName;
            }
        }
        [RServiceProperty("p_dtSTCD")]
        private DateTime? STCD
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.StartingDate;
            }
        }
        [RServiceProperty("p_dtEXDT")]
        private DateTime? EXDT
        {
            get
            {
                // Dates are nullable, so an unset expiry date is sent as null.
                return SourceDoc.ExtendedCardSourceDoc.DateOfExpiry;
            }
        }
        [RServiceProperty("p_nSEID")]
        private decimal? SEID
        {
            get
            {
                return SourceDoc.OperationDocumentID;
            }
        }
        [RServiceProperty("p_nDIDE")]
        private decimal? DIDE
        {
            get
            {
                // A missing distribution department is sent as null instead of throwing; it is the
                // only reference in this class that is null-checked.
                return SourceDoc.ExtendedCardSourceDoc.DistributionDepartment != null ? SourceDoc.ExtendedCardSourceDoc.DistributionDepartment.ID : (decimal?)null;
            }
        }
    }
}
