/*
 * Represents an unprocessed card transaction with its original-transaction and fee details as an
 * RBaseObject. The class attributes tie it to TRANZ.GETS03_CRS for loading and
 * TRANZ.SaveNotOriginalCardTransaction for saving, with StateRefference passed as p_nSTRF and New
 * as p_bNew. Every property calls CheckLoad before returning its field and raises a change
 * notification when set. The two sums and the currency are fetched lazily through StdGet and
 * cached in their fields. A four-value constructor fills the original-transaction properties,
 * copying amounts into the existing sum objects and cloning the currency.
 */
using System;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Client;
using QUARATOR.Client.Transfers;
using QUARATOR.Core.DataModel;
using QUARATOR.Business.Lib;
using QUARATOR.BankTopology;
using QUARATOR.Core.BusinessLogic;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.Business.PersonTopology;


namespace QUARATOR.Business.Card
{
    /// <summary>
    ///  Класс для отображения необработанной карточной транзакции (аналог BASE_CARD_TRANSACTION)
    /// </summary>
    [RSavedProcedure("TRANZ.SaveNotOriginalCardTransaction", CallLoad = false)]
    [RLoadProcedure("TRANZ.GETS03_CRS", ThisOnly = true)]
    [RSavedClassProperty("p_nSTRF", "p_nSTRF", "StateRefference", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    public class RCardTransactionNotOriginal : RBaseObject, ICardTransactionNotOriginal
    {
        /// <summary>
        /// Backing fields: nSTRF starts at zero, and the rest are nullable values or references
        /// left null, so a property reads null until it is set or loaded.
        /// </summary>
        private decimal nSTRF = new decimal();
        private int? nOSTN = null;
        private DateTime? dtOTDT = null;
        private decimal? nOAID = null;
        private int? nOMTI = null;
        private int? nOCHR = null;
        private DateTime? dtORDR= null;
        private QUARATOR.Business.Money.ISum objAOTR = null;
        private QUARATOR.Business.Money.ISum objAORC = null;
        private QUARATOR.Business.Money.ICurrency objOCRR = null;
        private decimal? nTDID = null;
        private int? nP025 = null;
        private char? sES20 = null;
        private int? nDOIN = null;
        private string sES21 = null;
        private string sESA4 = null;
        private string sESA6 = null;
        private DateTime? dtESA8 = null;
        private string sESA9 = null;
        private decimal? nP095 = null;
        private decimal? nFCCN = null;
        private string sMCDA = null;
        private int? nRSCD = null;

        /// <summary>
        /// Creates an object flagged New, and that flag is what the save procedure receives as
        /// p_bNew.
        /// </summary>
        public RCardTransactionNotOriginal()
            : base()
        {
            this.New = true;
        }

        public RCardTransactionNotOriginal(bool bNew) :
            base(bNew)
        {
        }

        /// <summary>
        /// Sets the key through the property setter, which raises a change notification but does
        /// not call CheckLoad.
        /// </summary>
        public RCardTransactionNotOriginal(decimal nSTRF, bool bNew)
            : base(bNew)
        {
            StateRefference = nSTRF;
        }

        /// <summary>
        /// Fills the original-transaction properties through their setters, so each assignment
        /// raises a change notification; nOSTN, nOMTI and nOAID arrive non-nullable and are widened
        /// into nullable properties, while dtOTDT and nOCHR may be null.
        /// </summary>
        public RCardTransactionNotOriginal(int nOSTN, DateTime? dtOTDT, int nOMTI, decimal nOAID, QUARATOR.Business.Money.ISum oAOTR, QUARATOR.Business.Money.ISum oAORC, int? nOCHR, bool bNew)
            : base(bNew)
        {
            OriginalSTAN = nOSTN;
            OriginalTrDateTime = dtOTDT;
            OriginalAID = nOAID;
            OriginalMTID = nOMTI;
            // The sum objects are not replaced: the getter returns the current instance, fetched
            // through StdGet if the field is null, and CopyFromSum fills it from oAOTR; the
            // getter's result must be an RSum, otherwise as yields null and the call throws
            // NullReferenceException.
            QUARATOR.Business.Money.RSum sum = AmountsOriginalTr as QUARATOR.Business.Money.RSum;
            sum.CopyFromSum(oAOTR);
            // Follows the same pattern for the second sum, filled from oAORC.
            sum = AmountsOriginalRec as QUARATOR.Business.Money.RSum;
            sum.CopyFromSum(oAORC);
            // The currency is taken from oAORC, not oAOTR; oAORC must not be null, and its
            // Currency must implement ICloneable or the cast throws InvalidCastException. Cloning
            // gives this object its own currency instance instead of the caller's.
            OriginalCurrCodeRec = (QUARATOR.Business.Money.ICurrency)((ICloneable)oAORC.Currency).Clone();
            OriginalChargReason = nOCHR;
        }


        /// <summary>
        /// Besides the class-level p_nSTRF mapping used for load and save, this property carries
        /// its own attribute with the name S03STRF and the same parameter name.
        /// </summary>
        [QUARATOR.Common.RSavedProperty("S03STRF", "p_nSTRF")]
        public decimal StateRefference
        {
            get
            {
                CheckLoad();
                return nSTRF;
            }
            set
            {
                nSTRF = value;
                RaisePropertyChanged(() => StateRefference);
            }
        }

        [RSavedProperty("S03OSTN", "p_nOSTN")]
        public int? OriginalSTAN
        {
            get
            {
                CheckLoad();
                return nOSTN;
            }
            set
            {
                nOSTN = value;
                RaisePropertyChanged(() => OriginalSTAN);
            }
        }

        [RSavedProperty("S03OTDT", "p_dtOTDT")]
        public DateTime? OriginalTrDateTime
        {
            get
            {
                CheckLoad();
                return dtOTDT;
            }
            set
            {
                dtOTDT = value;
                RaisePropertyChanged(() => OriginalTrDateTime);
            }
        }

        [RSavedProperty("S03OAID", "p_nOAID")]
        public decimal? OriginalAID
        {
            get
            {
                CheckLoad();
                return nOAID;
            }
            set
            {
                nOAID = value;
                RaisePropertyChanged(() => OriginalAID);
            }
        }
        
        [RSavedProperty("S03OMTI", "p_nOMTI")]
        public int? OriginalMTID
        {
            get
            {
                CheckLoad();
                return nOMTI;
            }
            set
            {
                nOMTI = value;
                RaisePropertyChanged(() => OriginalMTID);
            }
        }
        [RSavedProperty("S03OCHR", "p_nOCHR")]
        public int? OriginalChargReason
        {
            get
            {
                CheckLoad();
                return nOCHR;
            }
            set
            {
                nOCHR = value;
                RaisePropertyChanged(() => OriginalChargReason);
            }
        }
        [RSavedProperty("S03ORDR", "p_dtORDR")]
        public DateTime? OriginalDateReconci
        {
            get
            {
                CheckLoad();
                return dtORDR;
            }
            set
            {
                dtORDR = value;
                RaisePropertyChanged(() => OriginalDateReconci);
            }
        }

        /// <summary>
        /// Only the sum's AmountInMinimalUnit is bound, to p_nAOTR; no currency path is given for
        /// this sum.
        /// </summary>
        [RSavedProperty("S03AOTR", "p_nAOTR", "AmountInMinimalUnit")]
        public QUARATOR.Business.Money.ISum AmountsOriginalTr
        {
            get
            {
                CheckLoad();
                // StdGet runs only while the field is null; the cast result is cached, so the
                // instance the four-value constructor fills is the one later reads return.
                if (objAOTR == null)
                    objAOTR = (QUARATOR.Business.Money.ISum)StdGet(objAOTR, "AmountsOriginalTr");
                return objAOTR;
            }
            set
            {
                objAOTR = value;
                RaisePropertyChanged(() => AmountsOriginalTr);
            }
        }

        /// <summary>
        /// Binds only AmountInMinimalUnit, to p_nAORC; the currency of this sum is saved only if it
        /// is the same object as OriginalCurrCodeRec, which is a separate property.
        /// </summary>
        [RSavedProperty("S03AORC", "p_nAORC", "AmountInMinimalUnit")]
        public QUARATOR.Business.Money.ISum AmountsOriginalRec
        {
            get
            {
                CheckLoad();
                if (objAORC == null)
                    objAORC = (QUARATOR.Business.Money.ISum)StdGet(objAORC, "AmountsOriginalRec");
                return objAORC;
            }
            set
            {
                objAORC = value;
                RaisePropertyChanged(() => AmountsOriginalRec);
            }
        }

        /// <summary>
        /// Saves the currency's ID through p_nOCRR; the getter uses the same StdGet-and-cache step
        /// as the sums.
        /// </summary>
        [RSavedProperty("S03OCRR", "p_nOCRR", "ID")]
        public QUARATOR.Business.Money.ICurrency OriginalCurrCodeRec
        {
            get
            {
                CheckLoad();
                if (objOCRR == null)
                    objOCRR = (QUARATOR.Business.Money.ICurrency)StdGet(objOCRR, "OriginalCurrCodeRec");
                return objOCRR;
            }
            set
            {
                objOCRR = value;
                RaisePropertyChanged(() => OriginalCurrCodeRec);
            }
        }

        [RSavedProperty("S03TDID", "p_nTDID")]
        public decimal? TransactDestinId
        {
            get
            {
                CheckLoad();
                return nTDID;
            }
            set
            {
                nTDID = value;
                RaisePropertyChanged(() => TransactDestinId);
            }
        }

        /// <summary>
        /// This is the only property in the class marked RValidateProperty.
        /// </summary>
        [RSavedProperty("S03P025", "p_nP025")]
        [RValidateProperty]
        public int? ReasonCode
        {
            get
            {
                CheckLoad();
                return nP025;
            }
            set
            {
                nP025 = value;
                RaisePropertyChanged(() => ReasonCode);
            }
        }

        /// <summary>
        /// Holds at most one character, or null when unset.
        /// </summary>
        [RSavedProperty("S03ES20", "p_sES20")]
        public char? DocIndicator
        {
            get
            {
                CheckLoad();
                return sES20;
            }
            set
            {
                sES20 = value;
                RaisePropertyChanged(() => DocIndicator);
            }
        }

        [RSavedProperty("S03DOIN", "p_nDOIN")]
        public int? DocFlag
        {
            get
            {
                CheckLoad();
                return nDOIN;
            }
            set
            {
                nDOIN = value;
                RaisePropertyChanged(() => DocFlag);
            }
        }

        [RSavedProperty("S03ES21", "p_sES21")]
        public string MessTextBlock
        {
            get
            {
                CheckLoad();
                // A null value is replaced by an empty string and stored back without a change
                // notification, so this getter, like the other string getters below, never returns
                // null.
                if (String.IsNullOrEmpty(sES21))
                    sES21 = String.Empty;
                return sES21;
            }
            set
            {
                sES21 = value;
                RaisePropertyChanged(() => MessTextBlock);
            }
        }

        [RSavedProperty("S03ESA4", "p_sESA4")]
        public string OrigAccountNum
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(sESA4))
                    sESA4 = String.Empty;
                return sESA4;
            }
            set
            {
                sESA4 = value;
                RaisePropertyChanged(() => OrigAccountNum);
            }
        }

        [RSavedProperty("S03ESA6", "p_sESA6")]
        public string FeeReasonCode
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(sESA6))
                    sESA6 = String.Empty;
                return sESA6;
            }
            set
            {
                sESA6 = value;
                RaisePropertyChanged(() => FeeReasonCode);
            }
        }

        [RSavedProperty("S03ESA8", "p_dtESA8")]
        public DateTime? FeeRefDate
        {
            get
            {
                CheckLoad();
                return dtESA8;
            }
            set
            {
                dtESA8 = value;
                RaisePropertyChanged(() => FeeRefDate);
            }
        }

        [RSavedProperty("S03ESA9", "p_sESA9")]
        public string ReferData
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(sESA9))
                    sESA9 = String.Empty;
                return sESA9;
            }
            set
            {
                sESA9 = value;
                RaisePropertyChanged(() => ReferData);
            }
        }

        
        [RSavedProperty("S03P095", "p_nP095")]
        public decimal? CardIssRefNum
        {
            get
            {
                CheckLoad();
                return nP095;
            }
            set
            {
                nP095 = value;
                RaisePropertyChanged(() => CardIssRefNum);
            }
        }

        [RSavedProperty("S03FCCN", "p_nFCCN")]
        public decimal? FeeRefNum
        {
            get
            {
                CheckLoad();
                return nFCCN;
            }
            set
            {
                nFCCN = value;
                RaisePropertyChanged(() => FeeRefNum);
            }
        }

        [RSavedProperty("S03MCDA", "p_sMCDA")]
        public string MasterComData
        {
            get
            {
                CheckLoad();
                if (String.IsNullOrEmpty(sMCDA))
                    sMCDA = String.Empty;
                return sMCDA;
            }
            set
            {
                sMCDA = value;
                RaisePropertyChanged(() => MasterComData);
            }
        }

        /// <summary>
        /// Like every property here, this one calls CheckLoad before reading and raises a change
        /// notification on set; null means no value has been set or loaded.
        /// </summary>
        [RSavedProperty("S03RSCD", "p_nRSCD")]
        public int? RecStateCode
        {
            get
            {
                CheckLoad();
                return nRSCD;
            }
            set
            {
                nRSCD = value;
                RaisePropertyChanged(() => RecStateCode);
            }
        }
    }
}
