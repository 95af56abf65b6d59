/*
 * Collects the data needed to link a new card to a source document and exposes it as named
 * parameters. These cover the card number, BIN range, design, group, embossing names, dates,
 * restriction flags and limits, department, client, identification document type, three
 * identification texts and the extension flag. Each getter reads SourceDoc when called, so the
 * values are those current at read time. Design, group and department become null when absent. The
 * BIN range, client, identification document type and identification texts are read through
 * directly and must be present.
 */
using System;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.SetCardNewLinkParams", AutoAddErrorParam = false)]
    internal class RSetCardSourceDocNewLinkParametersService : RExecServiceAdapter
    {
        public RSetCardSourceDocNewLinkParametersService(RBaseCardSourceDoc sourceDoc)
        {
            SourceDoc = sourceDoc;
        }
        /// <summary>
        /// Marked as non-service. It is the single source that all the parameter getters read.
        /// </summary>
        [RNonServiceProperty]
        public RBaseCardSourceDoc SourceDoc { get; set; }
        [RServiceProperty("p_sP002")]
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
        private decimal? DECO
        {
            get
            {
                // Here a missing design is sent as null, while the edit parameter service sends 0
                // in the same case. The two services therefore differ for a document without a
                // design.
                return SourceDoc.ExtendedCardSourceDoc.CardDesign != null ? SourceDoc.ExtendedCardSourceDoc.CardDesign.ID : (decimal?)null;
            }
        }
        [RServiceProperty("p_nCGCD")]
        private decimal? CGCD
        {
            get
            {
                // Card group follows the same rule: with CardGroup unset the parameter is null,
                // otherwise it is the group's ID.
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
                // Start and expiry dates are nullable, so unset dates pass through as null.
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
                // Read from SourceDoc directly, not from ExtendedCardSourceDoc, so it does not
                // depend on the extended part being set.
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
        [RServiceProperty("p_nSRVF")]
        private decimal? SRVF
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.UsabilityRestrictionFlag;
            }
        }
        [RServiceProperty("p_nCLID")]
        private decimal? CLID
        {
            get
            {
                // Client is dereferenced without a null check, so it must be set before this
                // getter is read; the same holds for IdentDocType below.
                return SourceDoc.ExtendedCardSourceDoc.Client.ID;
            }
        }
        [RServiceProperty("p_nDCTP")]
        private decimal? DCTP
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.IdentDocType.ID;
            }
        }
        [RServiceProperty("p_sIDT1")]
        private string IDT1
        {
            get
            {
                // Requires CardIdentText to be set, as do the other two identification text
                // getters.
                return SourceDoc.ExtendedCardSourceDoc.CardIdentText.IdentText1;
            }
        }
        [RServiceProperty("p_sIDT2")]
        private string IDT2
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.CardIdentText.IdentText2;
            }
        }
        [RServiceProperty("p_sIDT3")]
        private string IDT3
        {
            get
            {
                return SourceDoc.ExtendedCardSourceDoc.CardIdentText.IdentText3;
            }
        }
        [RServiceProperty("p_nCDCT")]
        private decimal nCDCT
        {
            get
            {
                // Taken from the document rather than its extended part, and sent as a
                // non-nullable decimal.
                return SourceDoc.ExtentionFlag;
            }
        }
    }
}
