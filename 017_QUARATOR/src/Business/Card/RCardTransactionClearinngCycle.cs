/*
 * Represents one clearing-cycle record of a card transaction as an RBaseObject. The class
 * attributes tie it to TRANZ.GETB25_CRS for loading and TRANZ.SaveClearinngCycleRecord for saving,
 * with StateRefference passed as the input p_nSTRF to both and New passed as p_bNew on save. Every
 * property except OSTRF calls CheckLoad before returning its field, and every setter except
 * OSTRF's raises a change notification. The sum and currency are fetched lazily through StdGet and
 * cached. GetCICLE_ID joins the key values into one text identifier.
 */
using System;
using System.Data;
using QUARATOR.Business.Lib;
using QUARATOR.Core;
using QUARATOR.Core.BusinessLogic;
using QUARATOR.Core.DataModel;
using QUARATOR.Common;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Common;



namespace  QUARATOR.Business.Card
{
    /// <summary>
    ///  Класс для отображения цикла обработки карточной транзакции
    /// </summary>
    [RSavedProcedure("TRANZ.SaveClearinngCycleRecord", ThisOnly = true)]
    [RLoadProcedure("TRANZ.GETB25_CRS", ThisOnly = true)]
    [RSavedClassProperty("p_nSTRF", "p_nSTRF", "StateRefference", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal)]

    public class RCardTransactionClearinngCycle : RBaseObject, ICardTransactionClearinngCycle
    {
        /// <summary>
        /// Backing fields: the decimal and int ones start at zero, and the nullable ones and object
        /// references stay null until they are set or loaded.
        /// </summary>
        private decimal nCIID = new decimal();
        private decimal nSTRF = new decimal();
        private int? nTPRF = null;
        private string sP031;
        private int nMTID = new int();
        private int nP024 = new int();
        private DateTime? dtP012 = null;
        private DateTime? dtCTDT = null;
        private ISum objPMAM = null;
        private ICurrency objPMCR = null;
        private string sTXTM = null;
        private int? nSCDE = null;
        private decimal? nOSTRF = null;

        /// <summary>
        /// Creates an object flagged New, and that flag is what the save procedure receives as
        /// p_bNew.
        /// </summary>
        public RCardTransactionClearinngCycle()
            : base()
        {
            this.New = true;
        }

        public RCardTransactionClearinngCycle(bool bNew) :
            base(bNew)
        {
        }


        /// <summary>
        /// Sets the key through the StateRefference setter, so a change notification is raised
        /// during construction; that setter does not call CheckLoad.
        /// </summary>
        public RCardTransactionClearinngCycle(decimal nSTRF, bool bNew)
            : base(bNew)
        {
            this.StateRefference = nSTRF;
        }

        /// <summary>
        /// p_nCIID is the only InputOutput parameter on save here, so the save procedure can hand a
        /// value back through it.
        /// </summary>
        [RSavedProperty("B25CIID", "p_nCIID", SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Decimal)]
        public decimal CicleId
        {
            get
            {
                CheckLoad();
                return nCIID;
            }
            set
            {
                nCIID = value;
                RaisePropertyChanged(() => CicleId);
            }
        }

        /// <summary>
        /// Has no RSavedProperty of its own, because the class-level RSavedClassProperty maps it to
        /// p_nSTRF for both load and save.
        /// </summary>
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

        [RSavedProperty("B25TPRF", "p_nTPRF")]
        public int? TypeRefference
        {
            get
            {
                CheckLoad();
                return nTPRF;
            }
            set
            {
                nTPRF = value;
                RaisePropertyChanged(() => TypeRefference);
            }
        }

        [RSavedProperty("B25P031", "p_sP031")]
        public string AcqRefData
        {
            get
            {
                CheckLoad();
                return sP031;
            }
            set
            {
                sP031 = value;
                RaisePropertyChanged(() => AcqRefData);
            }
        }


        [RSavedProperty("B25MTID", "p_nMTID")]
        public int MTID
        {
            get
            {
                CheckLoad();
                return nMTID;
            }
            set
            {
                nMTID = value;
                RaisePropertyChanged(() => MTID);
            }
        }


        [RSavedProperty("B25P024", "p_nP024")]
        public int FuncCode
        {
            get
            {
                CheckLoad();
                return nP024;
            }
            set
            {
                nP024 = value;
                RaisePropertyChanged(() => FuncCode);
            }
        }

        [RSavedProperty("B25P012", "p_dtP012")]
        public DateTime? TrDateTime
        {
            get
            {
                CheckLoad();
                return dtP012;
            }
            set
            {
                dtP012 = value;
                RaisePropertyChanged(() => TrDateTime);
            }
        }

        [RSavedProperty("B25CTDT", "p_dtCTDT")]
        public DateTime? ControlDate
        {
            get
            {
                CheckLoad();
                return dtCTDT;
            }
            set
            {
                dtCTDT = value;
                RaisePropertyChanged(() => ControlDate);
            }
        }

        /// <summary>
        /// Two attributes bind one property to two parameters: p_nPMCR takes the sum's Currency.ID
        /// path and p_nPMAM its AmountInMinimalUnit.
        /// </summary>
        [RSavedProperty("B25PMCR", "p_nPMCR", "Currency.ID")]
        [RSavedProperty("B25PMAM", "p_nPMAM", "AmountInMinimalUnit")]        
        public ISum PaymentAmount
        {
            get
            {
                CheckLoad();
                // StdGet runs only while the field is null; its result is cast to ISum and cached,
                // so later reads return that instance until the setter replaces it.
                if (objPMAM == null)
                    objPMAM = (ISum)StdGet( objPMAM, "PaymentAmount");
                return objPMAM;
            }
            set
            {
                objPMAM = value;
                RaisePropertyChanged(() => PaymentAmount);
            }
        }

        /// <summary>
        /// Uses the name B25PMCR, as PaymentAmount's currency attribute does, but with an empty
        /// parameter name.
        /// </summary>
        [RSavedProperty("B25PMCR", "")]
        public ICurrency PaymentCurr
        {
            get
            {
                CheckLoad();
                if (objPMCR == null)
                    objPMCR = (ICurrency)StdGet(objPMCR, "PaymentCurr");
                return objPMCR;
            }
            set
            {
                objPMCR = value;
                RaisePropertyChanged(() => PaymentCurr);
            }
        }

        [RSavedProperty("B25TXTM", "p_sTXTM")]
        public string TextMessage
        {
            get
            {
                CheckLoad();
                // A null value is replaced by an empty string and stored back without a change
                // notification, so this getter never returns null.
                if (String.IsNullOrEmpty(sTXTM))
                    sTXTM = String.Empty;
                return sTXTM;
            }
            set
            {
                sTXTM = value;
                RaisePropertyChanged(() => TextMessage);
            }
        }

        [RSavedProperty("B25SCDE", "p_nSCDE")]
        public int? StateCode
        {
            get
            {
                CheckLoad();
                return nSCDE;
            }
            set
            {
                nSCDE = value;
                RaisePropertyChanged(() => StateCode);
            }
        }


        /// <summary>
        /// Reads and writes its field directly, with no CheckLoad and no change notification, so
        /// reading it never triggers a load.
        /// </summary>
        [QUARATOR.Common.RSavedProperty("", "p_nOSTRF")]
        public decimal? OSTRF
        {
            get
            {
                return nOSTRF;
            }
            set
            {
                nOSTRF = value;
            }
        }
        /// <summary>
        /// Builds "CicleId:StateRefference^" with both numbers in F0 format (no decimals, rounded),
        /// and appends "CicleId:OSTRF^" when OSTRF has a value; for example 12, 345 and null give
        /// "12:345^", and with OSTRF 678 the result is "12:345^12:678^".
        /// </summary>
        public string GetCICLE_ID()
        {
            return CicleId.ToString("F0") + ":" + this.StateRefference.ToString("F0") + "^"
                        + (this.OSTRF != null ? this.CicleId.ToString("F0") + ":" + this.OSTRF.Value.ToString("F0") + "^" : "");
        }
    }
}
