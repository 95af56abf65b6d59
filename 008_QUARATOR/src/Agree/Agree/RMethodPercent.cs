/*
 * Models one interest accrual method that is loaded and saved through the stored procedures named
 * in its attributes, together with a collection of such methods that is read by a separate
 * procedure. Every mapped property getter calls CheckLoad before it returns its backing field.
 * Setters raise change notifications. The decimal Terms value also serves as a bit set: INMTFlag
 * reinterprets it as MethodBitsFlag, and the eight boolean properties read and write single bits
 * through INMTFlag. Each flag write therefore passes through the Terms setter, which notifies all
 * eight flag properties at once.
 */
namespace QUARATOR.Agree.Agree
{
    using System;
    using System.Data;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Data.ORM;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Legal;
    using QUARATOR.Business.Agree;
    using QUARATOR.Agree.Metadata;


    #region MethodBitsFlag
    /// <summary>
    /// Флаги для битов
    /// </summary>
    [Flags]
    internal enum MethodBitsFlag : ushort
    {
        /// <summary>
        /// Начислять по плановому ранбписку
        /// </summary>
        PlanTermsAgreement = 0x0001,

        /// <summary>
        /// Начислять на сумму договора
        /// </summary>
        AgreementAmount = 0x0002,

        /// <summary>
        /// Начислять на тек.остаток по сч.начисления 
        /// </summary>
        CurrentAccountBalance = 0x0004,

        /// <summary>
        /// Начислять на входящий остаток по сч.начисления отн. тек.периода начисления
        /// </summary>
        PeriodBalanceAccount = 0x0008,

        /// <summary>
        /// Устан.отдельн.ставку для планов взн.или уже оход.% тек.и прошл.периодов
        /// </summary>
        SeparateRateInitPayment = 0x0010,

        /// <summary>
        /// Применять порог каждому периоду начисл.отдельно
        /// </summary>
        ThresholdInterestPeriod = 0x0020,

        /// <summary>
        /// Свертывать периоды до размера претеншн
        /// </summary>
        FoldInterestPeriod = 0x0040,

        /// <summary>
        /// Начислять В течении срока договора
        /// </summary>
        CurrentTermAgreement = 0x0080

    }
    #endregion


    /// <summary>
    /// Метод расчета процентов
    /// </summary>
    [RSavedClassProperty("", "IsNew", "New")]
    [RLoadProcedure("INTEREST.GET_METHOD")]
    [RSavedProcedure("INTEREST.SAVE_METHOD")]
    [RSavedClassProperty("MethodID", "InterestMetodCode", "ID", LoadDirection = ParameterDirection.InputOutput, LoadOraType = DbParameterType.Number,
        SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
    [RSavedClassProperty("T41INMN", "InterestMetodName", "Name")]
    public class RMethodPercent : RObject, IMethodPercent
    {
        /// <summary>
        /// Backing fields for the column-mapped properties below; their getters call CheckLoad
        /// before reading these fields.
        /// </summary>
        private string _descr;
        private decimal _terms;
        private decimal _treshSum;
        private decimal _treshPeriod;
        private string _compSum;
        private string _interestSum;
        private decimal _interestPeriod;

        /// <summary>
        /// Tags the object with the interest accrual method special type, cast to the standard type
        /// enum, so it is identified as this kind of object.
        /// </summary>
        public RMethodPercent()
            : base()
        {
            this.SetTypeID((RObjectStandardTypes)SpecialObjectType.MethodAccrualInterest);
        }

        /// <summary>
        /// Sets the type and the ID of an existing record; unlike the parameterless constructor, it
        /// calls base(false).
        /// </summary>
        public RMethodPercent(decimal id)
            : base(false)
        {
            this.SetTypeID((RObjectStandardTypes)SpecialObjectType.MethodAccrualInterest);
            this.SetID(id);
        }

        /// <summary>
        /// Chains to the ID constructor, then gives both New and _IsLoad the value of IsNew, so a
        /// new record is already flagged as loaded.
        /// </summary>
        public RMethodPercent(decimal id, bool IsNew)
            : this(id)
        {
            this.New = IsNew;
            _IsLoad = IsNew;
        }

        [RSavedProperty("T41INMD", "InterestMetodDescr")]
        public string Descr
        {
            get
            {
                // The value is read only after CheckLoad, so callers never see a field that was
                // read before that check.
                this.CheckLoad();
                return _descr;
            }

            set
            {
                _descr = value;
                this.NotifyPropertyChanged<string>(() => Descr);
                // Raises the generic "Changed" notification as well as the property-specific one;
                // the other mapped setters follow the same pattern.
                base.NotifyPropertyChanged("Changed");
            }
        }


        [RSavedProperty("T41INMT", "InterestShemaTerms")]
        public decimal Terms
        {
            get
            {
                this.CheckLoad();
                return _terms;
            }

            set
            {
                // Every flag property is computed from the bits of Terms, so one assignment here
                // can change any of them; that is why all eight are notified.
                _terms = value;
                NotifyPropertyChanged(() => Terms);
                NotifyPropertyChanged(() => PlanTermsAgreement);
                NotifyPropertyChanged(() => AgreementAmount);
                NotifyPropertyChanged(() => CurrentAccountBalance);
                NotifyPropertyChanged(() => PeriodBalanceAccount);
                NotifyPropertyChanged(() => SeparateRateInitPayment);
                NotifyPropertyChanged(() => ThresholdInterestPeriod);
                NotifyPropertyChanged(() => FoldInterestPeriod);
                NotifyPropertyChanged(() => CurrentTermAgreement);
            }
        }

        /// <summary>
        /// Truncates Terms to ushort and casts it to the enum. For example, Terms 5 gives
        /// PlanTermsAgreement | CurrentAccountBalance (0x0001 | 0x0004). A Terms value above 65535,
        /// or a negative whole number, makes the getter throw OverflowException because it is a
        /// decimal conversion. A fraction such as 5.7 is truncated to 5.
        /// </summary>
        internal MethodBitsFlag INMTFlag
        {
            get { return (MethodBitsFlag)((ushort)(this.Terms)); }
            // Writes back through the Terms setter rather than the field, so the flag
            // notifications fire.
            set { this.Terms = (ushort)value; }
        }

        /// <summary>
        /// Начислять на сумму ср.ежедневного остатка по плановому графику за ср.год
        /// </summary>
        public bool PlanTermsAgreement
        {
            // Reads the 0x0001 bit of Terms through INMTFlag.
            get { return BitUtility.BitGet<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.PlanTermsAgreement); }
            set
            {
                // Computes the new flag set with this bit changed and stores it through INMTFlag
                // into Terms, which already notifies every flag, before this property is notified
                // again.
                this.INMTFlag = BitUtility.SetFlag<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.PlanTermsAgreement, value);
                this.NotifyPropertyChanged<bool>(() => this.PlanTermsAgreement);
            }
        }

        /// <summary>
        /// Начислять на сумму договора
        /// </summary>
        public bool AgreementAmount
        {
            // Same pattern as PlanTermsAgreement, on bit 0x0002.
            get { return BitUtility.BitGet<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.AgreementAmount); }
            set
            {
                this.INMTFlag = BitUtility.SetFlag<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.AgreementAmount, value);
                this.NotifyPropertyChanged<bool>(() => this.AgreementAmount);
            }
        }

        /// <summary>
        /// Начислять на текущий остаток по счету начисления
        /// </summary>
        public bool CurrentAccountBalance
        {
            // Same pattern on bit 0x0004.
            get { return BitUtility.BitGet<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.CurrentAccountBalance); }
            set
            {
                this.INMTFlag = BitUtility.SetFlag<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.CurrentAccountBalance, value);
                this.NotifyPropertyChanged<bool>(() => this.CurrentAccountBalance);
            }
        }

        /// <summary>
        /// Начислять на входящий остаток по счету начисления относительно текущего периода начисления
        /// </summary>
        public bool PeriodBalanceAccount
        {
            // Same pattern on bit 0x0008.
            get { return BitUtility.BitGet<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.PeriodBalanceAccount); }
            set
            {
                this.INMTFlag = BitUtility.SetFlag<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.PeriodBalanceAccount, value);
                this.NotifyPropertyChanged<bool>(() => this.PeriodBalanceAccount);
            }
        }

        /// <summary>
        /// Устанавливать отдельную ставку для плановых взносов или уже оходованных процентов
        /// текущего и прошлых периодов
        /// </summary>
        public bool SeparateRateInitPayment
        {
            // Same pattern on bit 0x0010.
            get { return BitUtility.BitGet<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.SeparateRateInitPayment); }
            set
            {
                this.INMTFlag = BitUtility.SetFlag<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.SeparateRateInitPayment, value);
                this.NotifyPropertyChanged<bool>(() => this.SeparateRateInitPayment);
            }
        }

        /// <summary>
        /// Применять порог каждому периоду начислений отдельно
        /// </summary>
        public bool ThresholdInterestPeriod
        {
            // Same pattern on bit 0x0020.
            get { return BitUtility.BitGet<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.ThresholdInterestPeriod); }
            set
            {
                this.INMTFlag = BitUtility.SetFlag<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.ThresholdInterestPeriod, value);
                this.NotifyPropertyChanged<bool>(() => this.ThresholdInterestPeriod);
            }
        }

        /// <summary>
        /// Свертывать периоды начислений до размера претеншн
        /// </summary>
        public bool FoldInterestPeriod
        {
            // Same pattern on bit 0x0040.
            get { return BitUtility.BitGet<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.FoldInterestPeriod); }
            set
            {
                this.INMTFlag = BitUtility.SetFlag<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.FoldInterestPeriod, value);
                this.NotifyPropertyChanged<bool>(() => this.FoldInterestPeriod);
            }
        }

        /// <summary>
        /// Начислять В течении срока договора
        /// </summary>
        public bool CurrentTermAgreement
        {
            // Same pattern on bit 0x0080, the highest bit the enum defines. Higher bits of Terms
            // survive a flag write only as far as SetFlag keeps them.
            get { return BitUtility.BitGet<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.CurrentTermAgreement); }
            set
            {
                this.INMTFlag = BitUtility.SetFlag<MethodBitsFlag>(this.INMTFlag, MethodBitsFlag.CurrentTermAgreement, value);
                this.NotifyPropertyChanged<bool>(() => this.CurrentTermAgreement);
            }
        }

        /// <summary>
        /// Mapped to column T41IMTS; it is lazily checked and notified like Descr.
        /// </summary>
        [RSavedProperty("T41IMTS", "InterestMetodTreshSum")]
        public decimal TreshSum
        {
            get
            {
                this.CheckLoad();
                return _treshSum;
            }

            set
            {
                _treshSum = value;
                this.NotifyPropertyChanged<decimal>(() => TreshSum);
                base.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Mapped to column T41IMTP; it uses the same load-check and notification pattern.
        /// </summary>
        [RSavedProperty("T41IMTP", "InterestMetodTreshPeriod")]
        public decimal TreshPeriod
        {
            get
            {
                this.CheckLoad();
                return _treshPeriod;
            }

            set
            {
                _treshPeriod = value;
                this.NotifyPropertyChanged<decimal>(() => TreshPeriod);
                base.NotifyPropertyChanged("Changed");
            }
        }


        /// <summary>
        /// Mapped to column T41IMCS and held as a string, not a number.
        /// </summary>
        [RSavedProperty("T41IMCS", "InterestMetodCompSum")]
        public string CompSum
        {
            get
            {
                this.CheckLoad();
                return _compSum;
            }

            set
            {
                _compSum = value;
                this.NotifyPropertyChanged<string>(() => CompSum);
                base.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Mapped to column T41IMIS and also held as a string.
        /// </summary>
        [RSavedProperty("T41IMIS", "InterestMetodInterestSum")]
        public string InterestSum
        {
            get
            {
                this.CheckLoad();
                return _interestSum;
            }

            set
            {
                _interestSum = value;
                this.NotifyPropertyChanged<string>(() => InterestSum);
                base.NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Mapped to column T41IMIP; it is the last mapped numeric property.
        /// </summary>
        [RSavedProperty("T41IMIP", "InterestMetodInterestPeriod")]
        public decimal InterestPeriod
        {
            get
            {
                this.CheckLoad();
                return _interestPeriod;
            }

            set
            {
                _interestPeriod = value;
                this.NotifyPropertyChanged<decimal>(() => InterestPeriod);
                base.NotifyPropertyChanged("Changed");
            }
        }
    }

    /// <summary>
    /// Список метод расчета процентов
    /// </summary>
    [RReadCollection("INTEREST.GetListMethod", ThisOnly = true, ColID = "T41INMC")]
    public class ListMethodPercent : RObjectCollection<RMethodPercent>
    {
        /// <summary>
        /// Takes no arguments, so loading is governed by the RReadCollection attribute, which names
        /// the procedure, sets ThisOnly and gives T41INMC as the ID column.
        /// </summary>
        public ListMethodPercent()
        {
        }
    }
}
