/*
 * Models an interest scheme as a business object whose scalar settings are read through CheckLoad
 * and whose child rates and account tariffs are created and loaded only when first touched. Two
 * decimal properties double as bit-flag stores, and each flag property reads or writes one bit
 * through them. Setters raise change notifications for every property that depends on the changed
 * value, so bound views and validation stay in step. Saving runs VirtValidateBeforeSaving and
 * VirtSave under the same gate: a new individual scheme (AgreementID above 0) with no live rate is
 * skipped. Each child list is then cleared in storage and rewritten, and VirtOnRollback restores
 * New and DisableAutoLoad from the snapshot taken just before the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QUARATOR.Business.Agree;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.CollectionFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// The class attributes name the load, save and delete procedures and pair properties with
    /// storage names; the ID mapping is declared InputOutput decimal for both load and save, so the
    /// stored ID can change after a save and the child lists must be re-keyed afterwards.
    /// </summary>
    [RLoadProcedure("INTEREST.GetShema")]
    [RSavedClassProperty("", "Deleted", "Deleted")]
    [RSavedProcedure("INTEREST.Save_Shema", AutoAddErrorParam = true, ThisOnly = true)]
    [RDeleteProcedure("INTEREST.DELETE_INSC", AutoAddErrorParam = true, ThisOnly = true)]
    [RSavedClassProperty("T40INSD", "InterestShemaDes", "Name")]
    [RSavedClassProperty("", "IsNew", "New")]
    [RSavedClassProperty("ShemaID", "InterestShemaCode", "ID", DeleteName = "P_INSC", LoadDirection = System.Data.ParameterDirection.InputOutput, LoadOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal)]


    public class RShema : RObject, IShema
    {
        #region Поля

        /// <summary>
        /// Stored currency code; _currency below is a cache built from it on demand, and every
        /// writer of the code must also reset or refresh that cache.
        /// </summary>
        private decimal _interestShemaCurrCode;
        // валюта схемы
        private QUARATOR.Business.Money.ICurrency _currency;

        /// <summary>
        /// Stored method code with _method as its lazily loaded cache, kept in step the same way as
        /// the currency pair.
        /// </summary>
        private decimal _interestMetodCode;
        private IMethodPercent _method; //Метод

        private decimal _archDate;

        private string _balanceTermUnitOfTimeMeasure;

        private decimal _baseRateType;

        private decimal _agreementID; //ID договора

        /// <summary>
        /// Raw value behind BTDMFlags; only its integer part, within the ushort range, carries
        /// meaning as flags.
        /// </summary>
        private decimal _balanceTermDefinitionMethod;
        private string _interestPeriodUnitOfTimeMeasure;

        private string _shortInterestPeriodUnitOfTimeMeasure;
        private decimal _fileID;

        private decimal _sourceID;

        private decimal _baseRateUsingType;

        private string _interestPeriodShortBenchmark;

        private decimal _bankingAccomodationCategory;

        private decimal _annualSwitchInterestRate;


        /// <summary>
        /// Raw value behind FlagMSInterestRate; it is read as an int bit set of rate-selection
        /// conditions.
        /// </summary>
        private decimal _MSInterestRate;

        private string _interestRateSelectionSum;

        private string _thresholdFunction;

        private decimal _memberStatusCode;

        private decimal _accountGroupNameId;


        /// <summary>
        /// Protected so a derived class that overrides ListRates can share the same backing list;
        /// it stays null until the getter first builds it.
        /// </summary>
        protected IListRatePercent _listRates;
        /// <summary>
        /// Backing list for ListTariffs; null until first read, then created and possibly loaded.
        /// </summary>
        private IListTariffSchema _listTariffs;

        #endregion

        /// <summary>
        /// Валюта схемы
        /// </summary>
        [RSavedProperty("T40ISCC", "InterestShemaCurrCode")]
        public decimal InterestShemaCurrCode
        {
            // CheckLoad is called before the field is read, so the value reflects the stored
            // object even when nothing else has been read yet; every stored property getter
            // follows this pattern.
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _interestShemaCurrCode;
            }
            set
            {
                _interestShemaCurrCode = value;
                // Dropping the cached currency forces the next Currency read to fetch the object
                // for the new code, so code and object cannot disagree.
                _currency = null;
                // Нотификация
                NotifyPropertyChanged(() => InterestShemaCurrCode);
                NotifyPropertyChanged(() => Currency);
            }
        }
        [RValidateProperty()]
        public QUARATOR.Business.Money.ICurrency Currency
        {
            get
            {
                // The factory is asked only for a positive code, so a code of 0 leaves Currency
                // null; because the result is cast with as, a non-currency result also stays null
                // and the lookup is retried on the next read.
                if (_currency == null && InterestShemaCurrCode > 0)
                {
                    //Загрузка объекта
                    _currency =
                        RBusinessObjectFactory.Current.GetObject(InterestShemaCurrCode, RObjectStandardTypes.Currency) as
                        QUARATOR.Business.Money.ICurrency;
                }
                return _currency;
            }
            set
            {
                _currency = value;
                // The field is written directly instead of through InterestShemaCurrCode, whose
                // setter would clear _currency again; a null currency maps to code 0.
                _interestShemaCurrCode = _currency == null ? 0 : _currency.ID;

                // Reading ListRates here may create and load the rate list; every rate's five sum
                // amounts are then switched to the new currency so they stay in the scheme
                // currency.
                if (ListRates.Count > 0)
                {
                    foreach (IRatePercent item in ListRates)
                    {
                        item.ConstantSumS.Currency = _currency;
                        item.MaxRestS.Currency = _currency;
                        item.MaxSumS.Currency = _currency;
                        item.MinSumAgrS.Currency = _currency;
                        item.ThresholdSumS.Currency = _currency;
                    }
                }

                NotifyPropertyChanged(() => InterestShemaCurrCode);
                NotifyPropertyChanged(() => Currency);
            }
        }

        [RSavedProperty("T40INMC", "InterestMetodCode")]
        public decimal InterestMetodCode
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _interestMetodCode;
            }
            set
            {
                // Method is notified and cleared because the cached object carries the old code;
                // BaseRateType is notified because its validation depends on the current method.
                _interestMetodCode = value;
                NotifyPropertyChanged(() => InterestMetodCode);
                // Обнуляем сылку на объект, так как в ссылке на объект содержится другой код
                _method = null;
                NotifyPropertyChanged(() => Method);
                NotifyPropertyChanged(() => BaseRateType);
            }
        }


        [RValidateProperty()]
        public IMethodPercent Method
        {
            get
            {
                // Same lazy pattern as Currency: a code of 0 or below yields null, and the object
                // is requested as RMethodPercent from the factory.
                if (_method == null && InterestMetodCode > 0)
                {
                    // Загрузка объекта
                    _method =
                        RBusinessObjectFactory.Current.GetObject(InterestMetodCode, typeof(RMethodPercent)) as
                        IMethodPercent;
                }
                return _method;
            }
            set
            {
                _method = value;
                // Writes the code field directly so the cache just assigned is not wiped by the
                // InterestMetodCode setter; a null method stores code 0.
                _interestMetodCode = _method != null ? _method.ID : 0;
                NotifyPropertyChanged(() => InterestMetodCode);
                NotifyPropertyChanged(() => Method);
                // These properties are validated against Method's settings, so they are renotified
                // to re-run their checks when the method changes.
                NotifyPropertyChanged(() => InterestPeriodShortBenchmark);
                NotifyPropertyChanged(() => InterestPeriodUnitOfTimeMeasure);
                NotifyPropertyChanged(() => ShortInterestPeriodUnitOfTimeMeasure);
            }
        }

        /// <summary>
        /// Дата архивации схемы
        /// </summary>
        [RSavedProperty("T40_ARH", "ArchDate")]
        public decimal ArchDate
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _archDate;
            }
            set
            {
                _archDate = value;
                NotifyPropertyChanged(() => ArchDate);
            }
        }

        /// <summary>
        /// Единица измерения (Ежедневно,Еженедельно, Ежегодно) минимального срока выполнения условий
        /// </summary>
        [RSavedProperty("T40BTUM", "BalanceTermUnitOfTimeMeasure")]
        [RValidateProperty()]
        public string BalanceTermUnitOfTimeMeasure
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _balanceTermUnitOfTimeMeasure;
            }
            set
            {
                _balanceTermUnitOfTimeMeasure = value;
                NotifyPropertyChanged(() => BalanceTermUnitOfTimeMeasure);
            }
        }

        /// <summary>
        /// A value of -1 combined with a method whose ID is not 1 is rejected in VirtCheckValue,
        /// and any non-zero value limits AnnualSwitchInterestRate.
        /// </summary>
        [RSavedProperty("T40BRTP", "BaseRateType")]
        [RValidateProperty()]
        public decimal BaseRateType
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _baseRateType;
            }
            set
            {
                _baseRateType = value;
                NotifyPropertyChanged(() => BaseRateType);
            }
        }

        /// <summary>
        /// ID договора, если схема является индивидуальной
        /// </summary>
        [RSavedProperty("T40AGID", "AgreementID")]
        public decimal AgreementID
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _agreementID;
            }
            set
            {
                // IsIndividualSchema and CanSaveNewIndividualSchema are both derived from
                // AgreementID, so they are renotified here.
                _agreementID = value;
                NotifyPropertyChanged(() => AgreementID);
                NotifyPropertyChanged(() => IsIndividualSchema);
                NotifyPropertyChanged(() => CanSaveNewIndividualSchema);
            }
        }

        /// <summary>
        /// Флаг, указывающий на то, является ли схема инд.
        /// </summary>
        public bool IsIndividualSchema { get { return AgreementID > 0; } }

        /// <summary>
        /// This value stores the scheme flags; its setter is also the single path by which every
        /// BTDMFlags-based property changes.
        /// </summary>
        [RSavedProperty("T40BTDM", "BalanceTermDefinitionMethod")]
        public decimal BalanceTermDefinitionMethod
        {
            get
            {
                CheckLoad();
                return _balanceTermDefinitionMethod;
            }
            set
            {
                // Each flag property built on BTDMFlags is renotified, because any one flag write
                // changes the stored number for all of them.
                _balanceTermDefinitionMethod = value;
                NotifyPropertyChanged(() => BalanceTermDefinitionMethod);
                NotifyPropertyChanged(() => MinPeriodBalanceAcc);
                NotifyPropertyChanged(() => CurrentPeriodAgreeProlong);
                NotifyPropertyChanged(() => CondMinPeriodBalanceAcc);
                NotifyPropertyChanged(() => AdditionalRates);
                NotifyPropertyChanged(() => IgnoreIncreaseNormRate);
                NotifyPropertyChanged(() => OneTimeCalcUserFunction);
                NotifyPropertyChanged(() => PurposeUserFunction);
                NotifyPropertyChanged(() => ModeUseRatesSpecialSchema);
            }
        }

        /// <summary>
        /// Флаги свойств схемы
        /// </summary>
        public SchemaPropertiesFlag BTDMFlags
        {
            // The decimal is cast to ushort before the enum, so any fraction is dropped and a
            // value outside 0..65535 throws OverflowException; for example 5 (binary 101) gives
            // the enum bits 1 and 4.
            get { return (SchemaPropertiesFlag)(ushort)BalanceTermDefinitionMethod; }
            // Writing back through BalanceTermDefinitionMethod rather than the field keeps the
            // change notifications for all flags.
            set { BalanceTermDefinitionMethod = (decimal)(ushort)value; }
        }

        /// <summary>
        /// Минимальный срок нахождения остатка на счете
        /// </summary>
        public bool MinPeriodBalanceAcc
        {
            get
            {
                // Each flag getter tests a single SchemaPropertiesFlag bit of the current
                // BTDMFlags value.
                return BitUtility.BitGet(BTDMFlags, SchemaPropertiesFlag.MinPeriodBalanceAcc);
            }
            set
            {
                // Read-modify-write: the current flags are taken, one bit is changed by
                // BitUtility.SetFlag and the whole set is stored back, so other bits are kept.
                BTDMFlags = BitUtility.SetFlag(
                    BTDMFlags, SchemaPropertiesFlag.MinPeriodBalanceAcc, value);
                NotifyPropertyChanged(() => MinPeriodBalanceAcc);
            }
        }

        /// <summary>
        /// Текущий период вклада определяется датой пролонгации периода и продолжительностью действия вклада
        /// </summary>
        public bool CurrentPeriodAgreeProlong
        {
            get
            {
                return BitUtility.BitGet(BTDMFlags, SchemaPropertiesFlag.CurrentPeriodAgreeProlong);
            }
            set
            {
                BTDMFlags = BitUtility.SetFlag(
                    BTDMFlags, SchemaPropertiesFlag.CurrentPeriodAgreeProlong, value);
                // Uses a string property name where the other setters use an expression; the
                // string must be kept equal to the property name by hand.
                NotifyPropertyChanged("CurrentPeriodAgreeProlong");
            }
        }

        /// <summary>
        /// Условия минимального срока выполнения условий
        /// </summary>
        public bool CondMinPeriodBalanceAcc
        {
            get
            {
                return BitUtility.BitGet(BTDMFlags, SchemaPropertiesFlag.CondMinPeriodBalanceAcc);
            }
            set
            {
                BTDMFlags = BitUtility.SetFlag(
                    BTDMFlags, SchemaPropertiesFlag.CondMinPeriodBalanceAcc, value);
                NotifyPropertyChanged(() => CondMinPeriodBalanceAcc);
            }
        }

        /// <summary>
        /// Дополнительные условия ставок
        /// </summary>
        public bool AdditionalRates
        {
            get
            {
                return BitUtility.BitGet(BTDMFlags, SchemaPropertiesFlag.AdditionalRates);
            }
            set
            {
                BTDMFlags = BitUtility.SetFlag(
                    BTDMFlags, SchemaPropertiesFlag.AdditionalRates, value);
                NotifyPropertyChanged(() => AdditionalRates);
            }
        }

        /// <summary>
        /// Игнорировать возрастание нормы % ставки при расчете ежедневных процентов
        /// </summary>
        public bool IgnoreIncreaseNormRate
        {
            get
            {
                return BitUtility.BitGet(BTDMFlags, SchemaPropertiesFlag.IgnoreIncreaseNormRate);
            }
            set
            {
                BTDMFlags = BitUtility.SetFlag(
                    BTDMFlags, SchemaPropertiesFlag.IgnoreIncreaseNormRate, value);
                NotifyPropertyChanged(() => IgnoreIncreaseNormRate);
            }
        }

        /// <summary>
        /// Одновременное начисление процентов по обоснованиям с датами погашений, попадающими в один календарный день
        /// </summary>
        public bool OneTimeCalcUserFunction
        {
            get
            {
                return BitUtility.BitGet(BTDMFlags, SchemaPropertiesFlag.OneTimeCalcUserFunction);
            }
            set
            {
                BTDMFlags = BitUtility.SetFlag(
                    BTDMFlags, SchemaPropertiesFlag.OneTimeCalcUserFunction, value);
                NotifyPropertyChanged(() => OneTimeCalcUserFunction);
            }
        }

        /// <summary>
        /// Условие "начинать начисление "на конец" дней рождения/регистрации и продолжать ежедневное начисление до полного выполнения условий назначения процентов"
        /// </summary>
        public bool PurposeUserFunction
        {
            get
            {
                return BitUtility.BitGet(BTDMFlags, SchemaPropertiesFlag.PurposeUserFunction);
            }
            set
            {
                BTDMFlags = BitUtility.SetFlag(
                    BTDMFlags, SchemaPropertiesFlag.PurposeUserFunction, value);
                NotifyPropertyChanged(() => PurposeUserFunction);
            }
        }

        /// <summary>
        /// Способ использования ставок специальных схем начисления процентов
        /// </summary>
        public bool ModeUseRatesSpecialSchema
        {
            get
            {
                return BitUtility.BitGet(BTDMFlags, SchemaPropertiesFlag.ModeUseRatesSpecialSchema);
            }
            set
            {
                BTDMFlags = BitUtility.SetFlag(
                    BTDMFlags, SchemaPropertiesFlag.ModeUseRatesSpecialSchema, value);
                NotifyPropertyChanged(() => ModeUseRatesSpecialSchema);
            }
        }

        /// <summary>
        /// Календарная единица измерения минимального периода начисления
        /// </summary>
        [RValidateProperty()]
        [RSavedProperty("T40IPUM", "InterestPeriodUnitOfTimeMes")]
        public string InterestPeriodUnitOfTimeMeasure
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _interestPeriodUnitOfTimeMeasure;
            }
            set
            {
                _interestPeriodUnitOfTimeMeasure = value;
                NotifyPropertyChanged(() => InterestPeriodUnitOfTimeMeasure);
            }
        }

        [RSavedProperty("T40SPUM", "ShInterestPeriodUnitTimeMes")]
        [RValidateProperty()]
        public string ShortInterestPeriodUnitOfTimeMeasure
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _shortInterestPeriodUnitOfTimeMeasure;
            }
            set
            {
                _shortInterestPeriodUnitOfTimeMeasure = value;
                NotifyPropertyChanged(() => ShortInterestPeriodUnitOfTimeMeasure);
            }
        }

        [RSavedProperty("T40FRID", "FileID")]
        public decimal FileID
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _fileID;
            }
            set
            {
                _fileID = value;
                NotifyPropertyChanged(() => FileID);
            }
        }

        [RSavedProperty("T40SOID", "SourceID")]
        public decimal SourceID
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _sourceID;
            }
            set
            {
                _sourceID = value;
                NotifyPropertyChanged(() => SourceID);
            }
        }

        [RSavedProperty("T40BRUT", "BaseRateUsingType")]
        public decimal BaseRateUsingType
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _baseRateUsingType;
            }
            set
            {
                _baseRateUsingType = value;
                NotifyPropertyChanged(() => BaseRateUsingType);
            }
        }


        [RSavedProperty("T40IPSB", "InterestPeriodShortBenchmark")]
        [RValidateProperty()]
        public string InterestPeriodShortBenchmark
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _interestPeriodShortBenchmark;
            }
            set
            {
                _interestPeriodShortBenchmark = value;
                NotifyPropertyChanged(() => InterestPeriodShortBenchmark);
            }
        }

        /// <summary>
        /// Категория банковских продуктов
        /// </summary>
        [RSavedProperty("T40BACT", "BankingAccomodationCategory")]
        public decimal BankingAccomodationCategory
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _bankingAccomodationCategory;
            }
            set
            {
                _bankingAccomodationCategory = value;

                NotifyPropertyChanged(() => BankingAccomodationCategory);
            }
        }

        /// <summary>
        /// Дополнительная годовая ставка при наличии возможности перехода на следующую/предыдущую схему начисления процентов
        /// </summary>
        [RSavedProperty("T40ASRT", "AnnualSwitchInterestRate")]
        public decimal AnnualSwitchInterestRate
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _annualSwitchInterestRate;
            }
            set
            {
                _annualSwitchInterestRate = value;
                NotifyPropertyChanged(() => AnnualSwitchInterestRate);
            }
        }


        /// <summary>
        /// Признак выбора базовой ставки в зависимости от мат. сроков выполнения условий
        /// </summary>
        [RSavedProperty("T40MSRT", "MSInterestRate")]
        public decimal MSInterestRate
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _MSInterestRate;
            }
            set
            {
                _MSInterestRate = value;

                NotifyPropertyChanged(() => MSInterestRate);
                NotifyPropertyChanged(() => IsTermAgreement);
                NotifyPropertyChanged(() => IsAmountInitialPayment);
                NotifyPropertyChanged(() => IsAccountBalance);
                NotifyPropertyChanged(() => IsTermAccountBalance);
                NotifyPropertyChanged(() => IsMinThresholdInterestPeriod);
                NotifyPropertyChanged(() => IsMinFoldInterestPeriod);
                NotifyPropertyChanged(() => IsSourceInitialBalance);
                NotifyPropertyChanged(() => IsAmountChoice);
                NotifyPropertyChanged(() => IsUsedBalanceStartThresholdPeriod);
            }
        }

        /// <summary>
        /// Cast through int, so the fractional part of MSInterestRate is dropped and values outside
        /// the int range throw OverflowException.
        /// </summary>
        internal UsedConditionSelectRate FlagMSInterestRate
        {
            get { return (UsedConditionSelectRate)(int)MSInterestRate; }
            // Stored back through MSInterestRate so that all condition flags are renotified on
            // every change.
            set { MSInterestRate = (decimal)(int)value; }
        }

        /// <summary>
        /// Срок договора вклада / Дата окончательного возврата вклада
        /// </summary>
        public bool IsTermAgreement
        {
            // Each condition getter tests one UsedConditionSelectRate bit of FlagMSInterestRate.
            get { return BitUtility.BitGet(FlagMSInterestRate, UsedConditionSelectRate.IsTermAgreement); }
            set
            {
                // Same read-modify-write as the scheme flags: other condition bits stay as they
                // were.
                FlagMSInterestRate = BitUtility.SetFlag(
                    FlagMSInterestRate, UsedConditionSelectRate.IsTermAgreement, value);
                NotifyPropertyChanged(() => IsTermAgreement);
            }
        }

        /// <summary>
        /// Сумма начального взноса, включая присоединения и дополнительные взносы
        /// </summary>
        public bool IsAmountInitialPayment
        {
            get { return BitUtility.BitGet(FlagMSInterestRate, UsedConditionSelectRate.IsAmountInitialPayment); }
            set
            {
                FlagMSInterestRate = BitUtility.SetFlag(
                    FlagMSInterestRate, UsedConditionSelectRate.IsAmountInitialPayment, value);
                NotifyPropertyChanged(() => IsAmountInitialPayment);
            }
        }

        /// <summary>
        /// Количество дней нахождения остатка средств на счете
        /// </summary>
        public bool IsAccountBalance
        {
            get { return BitUtility.BitGet(FlagMSInterestRate, UsedConditionSelectRate.IsAccountBalance); }
            set
            {
                FlagMSInterestRate = BitUtility.SetFlag(
                    FlagMSInterestRate, UsedConditionSelectRate.IsAccountBalance, value);
                NotifyPropertyChanged(() => IsAccountBalance);
            }
        }

        /// <summary>
        /// Срок нахождения остатка средств на счете
        /// </summary>
        public bool IsTermAccountBalance
        {
            get { return BitUtility.BitGet(FlagMSInterestRate, UsedConditionSelectRate.IsTermAccountBalance); }
            set
            {
                FlagMSInterestRate = BitUtility.SetFlag(
                    FlagMSInterestRate, UsedConditionSelectRate.IsTermAccountBalance, value);
                NotifyPropertyChanged(() => IsTermAccountBalance);
            }
        }

        /// <summary>
        /// Минимальный пороговый расчетный период 
        /// </summary>
        public bool IsMinThresholdInterestPeriod
        {
            get { return BitUtility.BitGet(FlagMSInterestRate, UsedConditionSelectRate.IsMinThresholdInterestPeriod); }
            set
            {
                FlagMSInterestRate = BitUtility.SetFlag(
                    FlagMSInterestRate, UsedConditionSelectRate.IsMinThresholdInterestPeriod, value);
                NotifyPropertyChanged(() => IsMinThresholdInterestPeriod);
            }
        }

        /// <summary>
        /// Минимальный кратный расчетный период 
        /// </summary>
        public bool IsMinFoldInterestPeriod
        {
            get { return BitUtility.BitGet(FlagMSInterestRate, UsedConditionSelectRate.IsMinFoldInterestPeriod); }
            set
            {
                FlagMSInterestRate = BitUtility.SetFlag(
                    FlagMSInterestRate, UsedConditionSelectRate.IsMinFoldInterestPeriod, value);
                NotifyPropertyChanged(() => IsMinFoldInterestPeriod);
            }
        }

        /// <summary>
        /// Сумма, на которую был заключен договор вклада
        /// </summary>
        public bool IsSourceInitialBalance
        {
            get { return BitUtility.BitGet(FlagMSInterestRate, UsedConditionSelectRate.IsSourceInitialBalance); }
            set
            {
                FlagMSInterestRate = BitUtility.SetFlag(
                    FlagMSInterestRate, UsedConditionSelectRate.IsSourceInitialBalance, value);
                NotifyPropertyChanged(() => IsSourceInitialBalance);
            }
        }

        /// <summary>
        /// Сумма договора / остаток средств на счете
        /// </summary>
        public bool IsAmountChoice
        {
            get { return BitUtility.BitGet(FlagMSInterestRate, UsedConditionSelectRate.IsAmountChoice); }
            set
            {
                FlagMSInterestRate = BitUtility.SetFlag(
                    FlagMSInterestRate, UsedConditionSelectRate.IsAmountChoice, value);
                NotifyPropertyChanged(() => IsAmountChoice);
            }
        }

        /// <summary>
        /// Остаток средств на счёте на начало минимального порогового периода
        /// </summary>
        public bool IsUsedBalanceStartThresholdPeriod
        {
            get { return BitUtility.BitGet(FlagMSInterestRate,
                UsedConditionSelectRate.IsUsedBalanceStartThresholdPeriod); }
            set
            {
                FlagMSInterestRate = BitUtility.SetFlag(
                    FlagMSInterestRate, UsedConditionSelectRate.IsUsedBalanceStartThresholdPeriod, value);
                NotifyPropertyChanged(() => IsUsedBalanceStartThresholdPeriod);
            }
        }

        /// <summary>
        /// Дополнительное условие выбора ставки для указанного признака выбора ставки по выполнению условий
        /// </summary>
        [RSavedProperty("T40IRSS", "InterestRateSelectionSum")]
        public string InterestRateSelectionSum
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _interestRateSelectionSum;
            }
            set
            {
                _interestRateSelectionSum = value;
                NotifyPropertyChanged(() => InterestRateSelectionSum);
            }
        }


        /// <summary>
        /// Формула пороговой суммы
        /// </summary>
        [RSavedProperty("T40THSF", "ThresholdFunction")]
        public string ThresholdFunction
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _thresholdFunction;
            }
            set
            {
                _thresholdFunction = value;
                NotifyPropertyChanged(() => ThresholdFunction);
            }
        }


        /// <summary>
        /// Статус клиента
        /// </summary>
        [RSavedProperty("T40MBST", "MemberStatusCode")]
        public decimal MemberStatusCode
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _memberStatusCode;
            }
            set
            {
                _memberStatusCode = value;
                NotifyPropertyChanged(() => MemberStatusCode);
            }
        }


        /// <summary>
        /// Номер параметра для группировки счетов в отчете
        /// </summary>
        [RSavedProperty("T40ACGN", "AccountGroupName")]
        public decimal AccountGroupNameId
        {
            get
            {
                // Проверка загружен ли объект
                CheckLoad();
                return _accountGroupNameId;
            }
            set
            {
                _accountGroupNameId = value;
                NotifyPropertyChanged(() => AccountGroupNameId);
            }
        }
              
        /// <summary>
        /// Virtual so derived schemes can supply their own list; on first read a list bound to this
        /// scheme is created, and it is loaded from storage only when the scheme did not come from
        /// XML.
        /// </summary>
        [RValidateProperty()]
        [LoadedCollection()]
        public virtual IListRatePercent ListRates
        {
            get
            {
                if (_listRates == null)
                {
                    _listRates = new ListRatePercent(this);
                    if (!IsLoadedFromXml)
                    {
                        _listRates.Load();
                    }

                }
                return _listRates;
            }
            set
            {
                _listRates = value;
                // Assigning a list re-keys it when its SchemaId or any rate's SchemaCode differs
                // from this ID; the cast needs a ListRatePercent, and a null value throws at the
                // SchemaId read.
                if (_listRates.SchemaId != this.ID || _listRates.Any(r => r.SchemaCode != this.ID))
                {
                    ((ListRatePercent)_listRates).SetRatesID(this.ID);
                }
                NotifyPropertyChanged(() => ListRates);
                // The saveability of a new individual scheme depends on the live rate count, so it
                // is renotified with the list.
                NotifyPropertyChanged(() => CanSaveNewIndividualSchema);
            }
        }

        /// <summary>
        /// Привязанные тарифы по счетам
        /// </summary>
        [LoadedCollection()]
        public IListTariffSchema ListTariffs
        {
            get
            {
                if (_listTariffs == null)
                {
                    // Built the same way as the rate list: bound to this scheme, and loaded only
                    // when not restored from XML.
                    _listTariffs = new ListTariffSchema(this);
                    if (!IsLoadedFromXml)
                    {
                        _listTariffs.Load();
                    }
                }
                return _listTariffs;
            }
            // Only this class can replace the tariff list; the replacement is re-keyed to this ID
            // in the same way as ListRates.
            private set
            {
                _listTariffs = value;
                if (_listTariffs.SchemaId != this.ID || _listTariffs.Any(t => t.InterestShemaCode != this.ID))
                {
                    ((ListTariffSchema)_listTariffs).SetSchemaId(this.ID);
                }
                NotifyPropertyChanged(() => ListTariffs);
            }
        }

        /// <summary>
        /// Можно ли сохранить новую индивидуальную схему (есть хотя бы одна процентная ставка)
        /// </summary>
        public bool CanSaveNewIndividualSchema
        {
            get
            {
                // True only for a new individual scheme with a non-zero ID and at least one
                // non-deleted rate; for example two deleted rates and one live rate give true, all
                // three deleted give false.
                if (IsIndividualSchema && ID != 0 && New)
                {
                    return ListRates.Count(r => r.Deleted == false) > 0;
                }
                return false;
            }
        }



        #region Кэшированные поля
        // Кэш вычисленных значений полей используется для определения необходимости обработки результатов перегрузки свойств
        protected decimal? OrigID { get; set; }
        /// <summary>
        /// Snapshot values stay null until SaveOriginalState first runs; VirtOnRollback acts only
        /// when both OrigID and OrigNew are set.
        /// </summary>
        protected bool? OrigNew { get; set; }
        protected bool? OrigDisableAutoLoad { get; set; }
        #endregion

        
        /// <summary>
        /// Конструктор
        /// </summary>
        public RShema() : base()
        {
            //Установка типа
            SetTypeID(RObjectStandardTypes.INTEREST_SCHEME);
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">Идентификатор объекта</param>
        public RShema(decimal ID)
            : base(ID)
        {
            //Установка типа
            SetTypeID(RObjectStandardTypes.INTEREST_SCHEME);
            // An ID of 0 or below has no stored row to load, so automatic loading is switched off
            // for it.
            if (this.ID <= 0)
            {
                DisableAutoLoad = true;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">Идентификатор объекта</param>
        /// <param name="bNew">Признак новый</param>
        public RShema(decimal ID, bool bNew)
            : this(ID)
        {
            // The chained constructor runs first, so type and DisableAutoLoad are already set when
            // New is assigned.
            New = bNew;
        }


        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The test reduces to: skip only a new individual scheme without a live rate; such a
            // scheme is not written and no error is raised here.
            if (!IsIndividualSchema ||
                (IsIndividualSchema && (!New || (New && CanSaveNewIndividualSchema))))
            {
                // Сохранение оригинального состояния свойств
                SaveOriginalState();
                
                // The snapshot is taken before the base save because that save can return a
                // different ID, which VirtOnRollback compares against.
                base.VirtSave(pConnection);

                // Children are saved after the base object so they are keyed with the ID it
                // returned; the scheme itself is then added to the provider's history objects.
                SaveRates(pConnection);
                SaveTariffs(pConnection);
                pConnection.HistoryObjects.Add(this);
            }
        }

        protected virtual void SaveRates(IRSaveProvider pConnection)
        {
            
            // Rates whose SchemaCode differs from the current ID, for example after a new ID came
            // back from the save, are re-keyed before they are written.
            if (ListRates.Any(r => r.SchemaCode != this.ID))
            {
                ((ListRatePercent)ListRates).SetRatesID(this.ID);
            }

            // The rate set is rewritten only when some rate needs saving or the scheme came from
            // XML; otherwise storage is left as it is.
            if (ListRates.Any(r => r.IsObjectNeedToSave ) || IsLoadedFromXml)
            {
                // All stored rates of this scheme are cleared first, so deleted rates disappear
                // simply by not being inserted again.
                var proc = new Agree.RClearRatesAdapter(this.ID);
                proc.Execute(pConnection);

                // RateId is renumbered from 1 in list order over live rates only; for rates A
                // (deleted), B and C, B gets 1 and C gets 2.
                decimal newId = 1;
                foreach (var rate in ListRates.Where(r => !r.Deleted))
                {
                    if (rate.IsObjectNeedToSave)
                    {
                        // Only rates that actually changed get a new alteration date; unchanged
                        // ones keep theirs even though they are reinserted.
                        rate.AlterationDate = DateTime.Now;
                    }
                    // Every rate is marked New because its row was just cleared, so each save
                    // inserts instead of updating.
                    rate.New = true;
                    rate.RateId = newId;
                    rate.Save(pConnection);
                    newId++;
                }
            }
        }

        protected virtual void SaveTariffs(IRSaveProvider pConnection)
        {
            // Same re-keying rule as for rates, but through the interface's SetSchemaId instead of
            // a cast.
            if (ListTariffs.SchemaId != this.ID || ListTariffs.Any(t => t.InterestShemaCode != this.ID))
            {
                ListTariffs.SetSchemaId(this.ID);
            }

            // ListTariffs.Changed is also checked, so list-level changes trigger the rewrite even
            // when no single tariff reports a need to save.
            if (ListTariffs.Any(t => t.IsObjectNeedToSave) || ListTariffs.Changed || IsLoadedFromXml)
            {
                // Clears the stored tariffs, then reinserts each live tariff as new, mirroring
                // SaveRates but without renumbering.
                var proc = new Agree.RClearTariffsAdapter(this.ID);
                proc.Execute(pConnection);

                foreach (var tariff in ListTariffs.Where(t => !t.Deleted))
                {
                    tariff.New = true;
                    tariff.Save(pConnection);
                }
            }
        }

        /// <summary>
        /// Per-property checks run after the base checks and only for a non-individual scheme or an
        /// individual one that can be saved; for any other individual scheme only the ListRates
        /// warning in the else branch is produced.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var errcoll = base.VirtCheckValue(propName, propValue);

            if (!IsIndividualSchema ||
                (IsIndividualSchema && CanSaveNewIndividualSchema))
            {
                switch (propName)
                {
                    //Проверка признака базовой схемы начисления
                    case "ID":
                        {
                            // A stored scheme with ID 0 asks the user through a modal dialog whose
                            // default is Yes; Yes turns it into a new scheme with no error, No
                            // adds an error.
                            if (ID == 0 && !New)
                            {
                                if (MessageBox.Show("Идентификатор схемы не может быть равен 0.\n" +
                                                    "Вы хотите сохранить новую схему с текущими параметрами?",
                                                    "Внимание", MessageBoxButton.YesNo,
                                                    MessageBoxImage.Exclamation, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                                {
                                    New = true;
                                }
                                else
                                {
                                    IError error0 = new RError(
                                        "TEXT",
                                        "Идентификатор схемы не может быть равен 0");
                                    errcoll.Add(error0);
                                }
                            }
                        }
                        break;

                    //проверка имени схемы
                    case "Name":
                        {
                            if (string.IsNullOrEmpty(Name))
                            {
                                // Messages include the ID only when it is positive, for example "В
                                // схеме 15 ..." for ID 15 and plain "В схеме ..." for a new
                                // scheme.
                                string message1 = ID > 0 ? "В схеме " + ID : "В схеме";
                                message1 += " не задано имя схемы";
                                var error = new RError("TEXT", message1);
                                errcoll.Add(error);
                            }
                            else
                            {
                                // Exist holds the ID of a scheme already using this name, or 0 or
                                // below when none does; a match is an error unless it is this same
                                // stored scheme.
                                RExistNameSchema exist = new RExistNameSchema(this.Name);
                                exist.Execute();
                                if (exist.Exist > 0 &&
                                    (exist.Exist != this.ID || this.New == true))
                                {
                                    var err = new RError("TEXT", "Схема с таким названием уже существует");
                                    errcoll.Add(err);
                                }
                            }
                        }
                        break;

                    //Проверка поля Currency
                    case "Currency":
                        {
                            // The value being checked, not the field, is tested: it must be a
                            // currency object with ID 1 or more.
                            if (!(propValue is QUARATOR.Business.Money.ICurrency && ((QUARATOR.Business.Money.ICurrency)propValue).ID >= 1))
                            {
                                string message =
                                    ID > 0 ? "В схеме " + ID : "В схеме";
                                message += " не задана валюта схемы начисления";
                                IError error0 = new RError("TEXT", message);
                                errcoll.Add(error0);
                            }
                        }
                        break;

                    //Проверка поля Method
                    case "Method":
                        {
                            // Only the concrete RMethodPercent type passes; another IMethodPercent
                            // implementation is reported as missing.
                            if (!(propValue is RMethodPercent && ((RMethodPercent)propValue).ID >= 1))
                            {
                                string message =
                                    ID > 0 ? "В схеме " + ID : "В схеме";
                                message += " не задан метод начисления процентов в схеме начисления";
                                IError error0 = new RError("TEXT", message);
                                errcoll.Add(error0);
                            }
                        }
                        break;

                    case "BaseRateType":
                        {
                            // A BaseRateType of -1 is allowed only with the method whose ID is 1;
                            // with no method the check is skipped.
                            if (BaseRateType == -1 && Method != null)
                            // С типом выставлено "Относительная ставка применения коэффициента из основной схемы"
                            {
                                //проверка на соответствие метода относительной схеме
                                if (Method.ID != 1) // Если не выбрано "Простой"
                                {
                                    IError error = new RError("TEXT",
                                                              "При использовании относительных ставок для пониженной схемы в виде коэффициентов для ставок из основной схемы допустимо использовать только метод начисления: Простой!");
                                    errcoll.Add(error);
                                }
                            }
                        }
                        break;

                    case "AnnualSwitchInterestRate":
                        // Any positive switch rate combined with a non-zero BaseRateType gives an
                        // error.
                        if (AnnualSwitchInterestRate > 0 &&
                            BaseRateType != 0) //Если выбрано "Относительная ставка"
                        {
                            string message =
                                ID > 0 ? "В схеме " + ID : "В схеме";
                            message +=
                                " с относительными ставками можно использовать в качестве расчетного периода только \"Год\""
                                    ;
                            IError error0 = new RError("TEXT", message);
                            errcoll.Add(error0);
                        }
                        break;

                    //Проверка списка ставок
                    case "ListRates":
                        // With no live rates, a new individual scheme (or one with a negative ID)
                        // gets only a warning, since VirtSave will skip it, while any other scheme
                        // gets an error.
                        if(!(propValue is IListRatePercent && (propValue as IListRatePercent).Count(r => r.Deleted == false) > 0))
                        {
                            // Предупреждение представляется сразу после добавления схемы
                            if (IsIndividualSchema && (New || ID < 0))
                            {
                                IError error = new RWarning("Text",
                                                            @"Не задано ни одной процентной ставки. В случае сохранения индивидуальных схем, данная схема не будет сохранена!");
                                errcoll.Add(error);
                            }
                            else
                            {
                                string msg = ID > 0 ? "Схема "+ID : "Схема";
                                msg += " не имеет ставок";
                                var error = new RError("TEXT", msg);
                                errcoll.Add(error);
                            }
                        }
                        break;

                    case "BalanceTermUnitOfTimeMeasure":
                        {
                            // Here only null counts as missing; an empty string passes, unlike the
                            // checks below that use IsNullOrEmpty.
                            if (Method != null &&
                                Method.PeriodBalanceAccount &&
                                BalanceTermUnitOfTimeMeasure == null)
                            {
                                var error = new RError("Text",
                                                       @"Не указана календарная единица измерения минимального срока нахождения остатка на счёте!");
                                errcoll.Add(error);
                            }
                        }
                        break;

                    case "InterestPeriodShortBenchmark":
                        {
                            int resDays;
                            // A failed parse leaves resDays at 0, so null, "abc" and "0" are all
                            // treated as a missing start day.
                            int.TryParse(InterestPeriodShortBenchmark, out resDays);
                            if (Method != null)
                            {
                                // Threshold and fold periods are tested in an else-if chain, so at
                                // most one of the two errors is added.
                                if (Method.ThresholdInterestPeriod && resDays == 0)
                                {
                                    var error = new RError("TEXT",
                                                           @"Не указан день начала отсчёта для минимального периода начисления!");
                                    errcoll.Add(error);
                                }
                                else if (Method.FoldInterestPeriod && resDays == 0)
                                {
                                    var error = new RError("TEXT",
                                                           @"Не указан день начала отсчёта для минимального кратного периода начисления!");
                                    errcoll.Add(error);
                                }
                            }
                        }
                        break;

                    case "InterestPeriodUnitOfTimeMeasure":
                        if (Method != null &&
                            Method.ThresholdInterestPeriod &&
                            string.IsNullOrEmpty(InterestPeriodUnitOfTimeMeasure))
                        {
                            var error = new RError("TEXT",
                                                   @"Не указана календарная единица измерения минимального периода начисления!");
                            errcoll.Add(error);
                        }
                        else if (Method != null && Method.FoldInterestPeriod && string.IsNullOrEmpty(
                            InterestPeriodUnitOfTimeMeasure))
                        {
                            var error = new RError("TEXT",
                                                   @"Не указана календарная единица измерения минимального кратного периода начисления!");
                            errcoll.Add(error);
                        }
                        break;

                    //Проверка календарной единицы измерения полного периода
                    case "ShortInterestPeriodUnitOfTimeMeasure":
                        // The unit is required for a threshold-period method only when its
                        // InterestPeriod is 2 or 3; the second branch reads Method.CompSum, which
                        // must not be null when the first branch does not match.
                        if (Method != null && Method.ThresholdInterestPeriod && string.IsNullOrEmpty(
                            ShortInterestPeriodUnitOfTimeMeasure)
                            && (Method.InterestPeriod == 2 || Method.InterestPeriod == 3))
                        {
                            var error = new RError("TEXT",
                                                   @"Не указана календарная единица измерения полного периода!");
                            errcoll.Add(error);
                        }
                        else if ( Method != null &&
                                  Method.CompSum.Contains( "FIXED_SUM" ) && 
                                    string.IsNullOrEmpty( ShortInterestPeriodUnitOfTimeMeasure ) )
                        {
                            IError error = new RError( "TEXT", @"Не указан тип фиксированной суммы для расчёта тарифа!" );
                            errcoll.Add( error );
                        }
                        break;

                    case "BankingAccomodationCategory":
                        {
                            // Zero and negative categories both count as not set.
                            if (BankingAccomodationCategory <= 0)
                            {
                                string message =
                                    ID > 0 ? "В схеме " + ID : "В схеме";
                                message += " не задана категория банковских продуктов";
                                IError error0 = new RError("Text", message);
                                errcoll.Add(error0);
                            }
                        }
                        break;
                }
            }
            else if (propName.Equals("ListRates"))
            {
                // A non-saveable individual scheme gets the same warning as in the ListRates case
                // above, and no other property is checked.
                var error = new RWarning("Text",
                        @"Не задано ни одной процентной ставки. В случае сохранения индивидуальных схем, данная схема не будет сохранена!");
                errcoll.Add(error);
            }
            
            return errcoll;
        }

        /// <summary>
        /// Called from VirtValidateBeforeSaving; it adds errors for a missing rate set and
        /// duplicate conditions, and a warning for a date gap.
        /// </summary>
        protected virtual void ValidateRates(IErrorCollection errcoll)
        {
           

            //проверка наличия процентных ставок в схеме, с учетом что удаляться так же могут ставки
            if (ListRates.Count(r => r.Deleted == false) == 0)
            {
                // Проверка не является ли схема индивидуальной
                if (AgreementID == 0 || // - Схема не является индивидуальной
                    ( AgreementID > 0 && !New )) // - Инд. схема не является новой
                {
                    // Missing rates are an error for a common scheme or a stored individual one; a
                    // new individual scheme is tolerated because it will not be saved.
                    string message =
                        ID > 0 ? "В схеме " + ID : "В схеме";
                    message += " отсутствуют процентные ставки";
                    IError error0 = new RError("TEXT", message);
                    errcoll.Add(error0);
                }
            }
                
            //проверка вводимых ставок в схему. Они не должны иметь одинаковые условия
            string errRate = string.Empty;

            // A deferred query: it is re-enumerated by each loop and IndexOf call, always over
            // live rates only.
            var listRates = ListRates.Where( r => !r.Deleted );
            List<decimal> errRates = new List<decimal>();

            // Both loops cast to RRatePercent, so a rate of another IRatePercent type throws
            // InvalidCastException here.
            foreach (RRatePercent rate in listRates)
            {
                bool bErr = false;
                foreach (RRatePercent checkRate in listRates)
                {
                    // errRates stops a pair being reported twice; with rows 1, 2 and 3 sharing one
                    // Key, the outer pass for row 1 reports "1 и 2" and "1 и 3", and later passes
                    // find both partners already listed.
                    if (checkRate.Key.Equals(rate.Key) &&
                        checkRate.RateId != rate.RateId && 
                        !errRates.Contains(checkRate.RateId))
                    {
                        bErr = true;

                        errRates.Add(checkRate.RateId);

                        // Row numbers are 1-based positions within the live rates, not RateId
                        // values.
                        errRate +=
                           "Ставки имеют одинаковые условия в строках " + ( listRates.IndexOf(rate) + 1 ) +
                           " и " + ( listRates.IndexOf(checkRate) + 1 ) + ";\n";
                    }
                }
                // The outer rate is recorded after its inner loop, so later rows do not report it
                // again as a partner.
                if (bErr) errRates.Add(rate.RateId);
            }

            if (!string.IsNullOrEmpty(errRate))
            {
                string message = ID > 0 ? "В схеме " + ID : "В схеме";
                message += " ставки не должны повторяться:\n" + errRate;
                var error = new RError("TEXT", message);
                errcoll.Add(error);
            }
            
            {
                // maxDate is the latest end date among closed rates, or MaxValue when none is
                // closed; minBeginDate is one day before the earliest start of an open-ended rate,
                // or MinValue when none is open.
                DateTime maxDate = ListRates.Any( r => !r.Deleted && r.EndDate.HasValue ) ? 
                    ListRates.Where( r => !r.Deleted && r.EndDate.HasValue )
                    .Max( r => r.EndDate.Value ) : DateTime.MaxValue;

                DateTime minBeginDate = ListRates.Any( r => !r.Deleted && !r.EndDate.HasValue ) ?
                    ListRates.Where( r => !r.Deleted && !r.EndDate.HasValue )
                    .Min( r => r.StartDate ).AddDays( -1 ) : DateTime.MinValue ;
                // Проверка на наличие дыры 
                if (maxDate < minBeginDate)
                {
                    // По покрытию для периода, за который не покрыты ставки 
                    var warning = new RWarning("TEXT", @"Нет действующих ставок для периода " +
                                                 maxDate.ToShortDateString() + " - " +
                                                 minBeginDate.ToShortDateString() + "! Для этого периода будет использована ставка 0%");

                    // A gap exists when maxDate is earlier than minBeginDate; with closed rates
                    // ending on day D and an open rate starting on D+5 the warning covers D to
                    // D+4, while a start on D+1 gives no warning.
                    errcoll.Add(warning);
                }
            }

        }

        /// <summary>
        /// With no live tariffs a single error is added and the duplicate scan is skipped.
        /// </summary>
        protected virtual void ValidateTariffs(IErrorCollection errcoll)
        {
            if (ListTariffs.Count(t => !t.Deleted) == 0)
            {
                string message = ID > 0 ? "Схема " + ID : "Схема";
                message += " не имеет привязанных тарифов по счетам";
                var error = new RError("Text", message);
                errcoll.Add(error);
                return;
            }
            string errTariff = string.Empty;
            foreach (ITariffSchema tariff in ListTariffs)
            {
                // The count includes !tariff.Deleted, so a deleted outer tariff counts 0 and is
                // never reported; two live tariffs with the same purpose code each produce their
                // own line.
                int count = ListTariffs.Count(t => t.TariffShemaPurposeCode == tariff.TariffShemaPurposeCode && !t.Deleted && !tariff.Deleted);
                if (count > 1)
                {
                    errTariff += "Тариф " + tariff.TariffName + " (" + tariff.TariffShemaPurposeCode + ") содержит повторения;\n";
                }
            }
            if (!string.IsNullOrEmpty(errTariff))
            {
                string message = ID > 0 ? "В схеме " + ID : "В схеме";
                message += " привязанны повторяющиеся тарифы по счетам:\n" + errTariff;
                var error = new RError("Text", message);
                errcoll.Add(error);
            }
        }

        /// <summary>
        /// Uses the same gate as VirtSave, so a new individual scheme without live rates skips the
        /// rate, tariff and name checks.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            var errcoll = base.VirtValidateBeforeSaving(provider);
            if (!IsIndividualSchema ||
                (IsIndividualSchema && (!New || (New && CanSaveNewIndividualSchema))))
            {
                ValidateRates(errcoll);
                
                ValidateTariffs(errcoll);

                // The name is checked again at save time, since the Name property check in
                // VirtCheckValue may not have run for the current value.
                RExistNameSchema exist = new RExistNameSchema(this.Name);
                    exist.Execute();
                if (exist.Exist > 0)
                {
                    if (exist.Exist != this.ID || this.New)
                    {
                        IError err = new RError("TEXT", "Схема с таким названием уже существует");
                        errcoll.Add(err);
                    }
                }
            }
            return errcoll;
        }

        /// <summary>
        /// Only a change to true is pushed to the children, which may load both lists; switching
        /// New to false leaves the tariffs and rates as they are.
        /// </summary>
        protected override void OnNewChanged()
        {
            base.OnNewChanged();
            if (New)
            {
                foreach (ITariffSchema tariff in ListTariffs)
                {
                    tariff.New = New;
                }
                foreach (var rate in ListRates)
                {
                    rate.New = New;
                }
            }
            NotifyPropertyChanged(() => CanSaveNewIndividualSchema);
        }

        /// <summary>
        /// Метод, вызывающийся при сохранении с неверными данными.
        /// Служит для восстановления первоначальных полей объекта
        /// </summary>
        protected override void VirtOnRollback()
        {
            base.VirtOnRollback();
            // Only individual schemes are restored, and only when the ID returned by the failed
            // save differs from the snapshot of a scheme that was new.
            if (IsIndividualSchema)
            {
                if (OrigID != null && OrigNew != null)
                {
                    if (ID != OrigID.Value)
                    {
                        if (OrigNew.Value)
                        {
                            New = OrigNew.Value;
                            // A missing DisableAutoLoad snapshot restores as false; rates are then
                            // re-pointed at this scheme object.
                            DisableAutoLoad = OrigDisableAutoLoad ?? false;
                            foreach (var rate in ListRates)
                            {
                                rate.Schema = this;
                            }
                        }
                    }
                }
            }
            
        }

        #region Установка и загрузка оригинального состояния свойств
        /// <summary>
        /// Records ID, New and DisableAutoLoad for VirtOnRollback; VirtSave calls it just before
        /// the base save.
        /// </summary>
        private void SaveOriginalState()
        {
            OrigID = ID;
            OrigNew = New;
            OrigDisableAutoLoad = DisableAutoLoad;
        }
        #endregion
    }
}
