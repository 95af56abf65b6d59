/*
 * Builds the parameter set for re-embossing a card from a card source document: old and new card
 * numbers, BIN range, design, group, embossing names, dates, restriction flags and limits,
 * department, source type, fee agreement, usability flag and the operation document ID. Getters
 * read SourceDoc on each access. Design and BIN range are read without null checks and must be
 * set. Group, department, source type and fee agreement fall back to null when absent.
 */
using System;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.SetCardReEmbossingParams", AutoAddErrorParam = false)]
    internal class RSetCardSourceDocReissueParametersService : RExecServiceAdapter
    {
        public RSetCardSourceDocReissueParametersService(RBaseCardSourceDoc sourceDoc)
        {
            SourceDoc = sourceDoc;
        }
        [RNonServiceProperty]
        public RBaseCardSourceDoc SourceDoc { get; set; }
        /// <summary>
        /// The property name and parameter name differ here. The old card number sent is
        /// ReissueCardNumber from the extended part, while CardNumber goes out as the new card
        /// number below.
        /// </summary>
        [RServiceProperty("p_sOldCardP002")]
        private string REPN
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.ReissueCardNumber;
            }
        }
        [RServiceProperty("p_sNewCardP002")]
        private string P002
        {
            get
            {
                return SourceDoc.CardNumber;
            }
        }
        [RServiceProperty("p_nIBRC")]
        private decimal IBRC
        {
            get
            {
                // Non-nullable; CardBinRange must be set or the read throws.
                return SourceDoc.ExtendedCardSourceDoc.CardBinRange.ID;
            }
        }
        [RServiceProperty("p_nDECO")]
        private decimal DECO
        {
            get
            {
                // The new-link service sends null for a missing design, but this getter
                // dereferences CardDesign directly, so a document without a design throws here.
                return SourceDoc.ExtendedCardSourceDoc.CardDesign.ID;
            }
        }
        [RServiceProperty("p_nCGCD")]
        private decimal? CGCD
        {
            get
            {
                // With CardGroup unset the parameter is null; with a group whose ID is 3 it is
                // sent as 3.
                return SourceDoc.ExtendedCardSourceDoc.CardGroup != null ? SourceDoc.ExtendedCardSourceDoc.CardGroup.ID : (decimal?)null;
            }
        }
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
                // Start and expiry dates pass through as nullable values.
                return SourceDoc.ExtendedCardSourceDoc.StartingDate;
            }
        }
        [RServiceProperty("p_dtEXDT")]
        private DateTime? EXDT
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.DateOfExpiry;
            }
        }
        [RServiceProperty("p_nSEID")]
        private decimal? SEID
        {
            get
            {
                // Read straight from SourceDoc, so it does not depend on ExtendedCardSourceDoc.
                return SourceDoc.OperationDocumentID;
            }
        }
        [RServiceProperty("p_nCRCO")]
        private decimal? CRCO
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.PointOfServiceRestrictionsFlag;
            }
        }
        [RServiceProperty("p_nCOTB")]
        private decimal? COTB
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.CodeOTB;
            }
        }
        [RServiceProperty("p_nOVDL")]
        private decimal? OVDL
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.OverdraftLimit;
            }
        }
        [RServiceProperty("p_nRSVB")]
        private decimal? RSVB
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.ReserveBallancePercent;
            }
        }
        [RServiceProperty("p_nCRRE")]
        private decimal? CRRE
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.RegionalityRestrictionsFlag;
            }
        }
        [RServiceProperty("p_nDIDE")]
        private decimal? DIDE
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.DistributionDepartment != null ? SourceDoc.ExtendedCardSourceDoc.DistributionDepartment.ID : (decimal?)null;
            }
        }
        [RServiceProperty("p_nSOID")]
        private decimal? SOID
        {
            get
            {
                // SourceType and FeeAgree below belong to the document itself, not its extended
                // part, and each is sent as null when unset.
                return SourceDoc.SourceType != null ? SourceDoc.SourceType.ID : (decimal?)null;
            }
        }
        [RServiceProperty("p_nAGID")]
        private decimal? AGID
        {
            get
            {
                return SourceDoc.FeeAgree != null ? SourceDoc.FeeAgree.ID : (decimal?)null;
            }
        }
        [RServiceProperty("p_nSRVF")]
        private decimal? SRVF
        {
            get
            {
                // The usability restriction flag is passed through as it is, including null.
                return SourceDoc.ExtendedCardSourceDoc.UsabilityRestrictionFlag;
            }
        }
    }
}
