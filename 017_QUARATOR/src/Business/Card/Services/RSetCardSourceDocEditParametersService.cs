/*
 * Supplies the editable attributes of a card source document as named parameters for the edit
 * service: embossing names, distribution department, design, three identification texts,
 * restriction flags, limits and dates, plus the operation document ID and the document's extension
 * flag. Every getter reads SourceDoc at the moment it is called. The object can therefore be built
 * before the document is filled in, as long as the values are complete when they are read. Most
 * values come from ExtendedCardSourceDoc, which must be non-null.
 */
using System;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Card.Services
{
    [RServiceName("RCARD.SetCardEditParams", AutoAddErrorParam = false)]
    internal class RSetCardSourceDocEditParametersService : RExecServiceAdapter
    {
        public RSetCardSourceDocEditParametersService(RBaseCardSourceDoc sourceDoc)
        {
            SourceDoc = sourceDoc;
        }
        /// <summary>
        /// Marked as non-service. It is the document that every tagged getter reads from, and it
        /// can be replaced after construction.
        /// </summary>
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
                // An unset distribution department becomes null rather than an exception, so this
                // parameter can be sent empty.
                return SourceDoc.ExtendedCardSourceDoc.DistributionDepartment != null ? SourceDoc.ExtendedCardSourceDoc.DistributionDepartment.ID : (decimal?)null;
            }
        }
        [RServiceProperty("p_nDECO")]
        private decimal DECO
        {
            get
            {
                // Unlike the department, a missing design yields 0, not null. With CardDesign
                // unset the parameter is sent as 0, and with a design whose ID is 12 it is sent as
                // 12.
                return SourceDoc.ExtendedCardSourceDoc.CardDesign != null ? SourceDoc.ExtendedCardSourceDoc.CardDesign.ID : 0;
            }
        }
        [RServiceProperty("p_sIDT1")]
        private string IDT1
        {
            get
            {
                // The three identification text getters require CardIdentText to be set; a null
                // CardIdentText throws on read.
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
                // Comes from the document itself, not its extended part, and is sent as a
                // non-nullable decimal.
                return SourceDoc.ExtentionFlag;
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
        [RServiceProperty("p_dtSTCD")]
        private DateTime? STCD
        {
            get
            {
                // Dates are passed as nullable values, so an unset start or expiry date goes
                // through as null.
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
    }
}
