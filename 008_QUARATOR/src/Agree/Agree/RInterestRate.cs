#region Using

using System;
using System.ComponentModel;
using System.Data;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Core.SaldoMatrix;
using QUARATOR.Collection;
using QUARATOR.Core.Reflection;
using QUARATOR.Core.Collection;
using QUARATOR.BusinessFactory;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Access;
using QUARATOR.Business.LegalPayment;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
#endregion

namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Процент по вкладу
    /// </summary>
    /// <remarks>
    /// Бизнес объект должен присутствовать в ЦБ
    /// </remarks>
    //Для вызова процедуры, корорая заполнит объект после загрузки
    [RLoadProcedureAttribute(QUARATORProcedures.INTEREST_PAKG + "." + QUARATORProcedures.GET_RATE)]
    [RDeleteProcedureAttribute(QUARATORProcedures.INTEREST_PAKG + "." + QUARATORProcedures.DELETE_RATE, ThisOnly = true, AutoAddErrorParam = true)]
    [RSavedClassProperty("", "IsNew", "New")]
    [RSavedProcedure(QUARATORProcedures.INTEREST_PAKG + "." + QUARATORProcedures.SAVE_RATE, AutoAddErrorParam = true, ThisOnly = true)]

    public class RRatePercent : RBaseObject, IRatePercent
    {
        #region Constructor

        public RRatePercent()
        {
            SchemaCode = 0;
        }

        public RRatePercent(bool isNew)
            : base(isNew)
        {
            SchemaCode = 0;
        }

        /// <summary>
        /// A new rate bound to a schema by its ID only. The schema object is loaded lazily when
        /// first read.
        /// </summary>
        public RRatePercent(decimal SchemaId)
            : base(true)
        {
            SchemaCode = SchemaId;
        }

        /// <summary>
        /// Assigning through the Schema setter also sets SchemaCode from schema.ID. A null schema
        /// throws here.
        /// </summary>
        public RRatePercent(RShema schema)
            : base(true)
        {
            Schema = schema;
        }

        /// <summary>
        /// An existing rate identified by its schema and rate IDs. base(false) marks it as not new,
        /// so its fields load on first access through CheckLoad.
        /// </summary>
        public RRatePercent(decimal SchemaId, decimal RateId)
            : base(false)
        {
            SchemaCode = SchemaId;
            this.RateId = RateId;
        }

        public RRatePercent(RShema schema, decimal RateId)
            : base(false)
        {
            Schema = schema;
            this.RateId = RateId;
        }

        public RRatePercent(decimal SchemaId, decimal RateId, bool IsNew)
            : base(IsNew)
        {
            SchemaCode = SchemaId;
            this.RateId = RateId;
        }

        public RRatePercent(RShema schema, decimal RateId, bool IsNew)
            : base(IsNew)
        {
            Schema = schema;
            this.RateId = RateId;
        }

        #endregion

        private DateTime _startDate;

        /// <summary>
        /// Дата первой записи в справочнике. 
        /// </summary>
        [RSavedPropertyAttribute("T42INDT", "InitialDate")]
        public DateTime StartDate
        {
            get { this.CheckLoad(); return _startDate; }
            set
            {
                _startDate = value;
                NotifyPropertyChanged(() => StartDate);
                NotifyPropertyChanged(() => Key);
            }
        }

        private decimal _thresholdPeriod;
        /// <summary>
        /// 
        /// Пороговый срок действия вклада (в месяцах)
        /// <note category="implements">
        /// Пороговый срок — минимальный срок, после по истечении 
        /// которого по вкладу будет выплачиваться указанная процентная ставка. 
        /// В течение срока более короткого, чем 
        /// пороговый, будет действовать ставка срочного вклада 
        /// с минимальным сроком, этот минимальный срок в справочнике 
        /// не хранится, выше есть срок меньший, чем есть в справочнике.
        /// </note>
        ///
        /// </summary>
        [RSavedPropertyAttribute("T42THSP", "ThresholdPeriod")]
        public decimal ThresholdPeriod
        {
            get { this.CheckLoad(); return _thresholdPeriod; }
            set
            {
                _thresholdPeriod = value;
                NotifyPropertyChanged(() => ThresholdPeriod);
                NotifyPropertyChanged(() => Key);
            }
        }

        private decimal _constantSum;
        /// <summary>
        /// 
        /// Остаток по вкладу, при котором установление данной %-ной ставки допускается.
        /// 
        /// <note type="interface">
        /// Остаток по вкладу — сумма, находящаяся на вкладе в 
        /// указанной в строке валюте.
        /// </note>
        /// </summary>
        [RSavedPropertyAttribute("T42INCS", "InterestConstantSum")]
        public decimal ConstantSum
        {
            get { this.CheckLoad(); return _constantSum; }
            set
            {
                _constantSum = value;
                NotifyPropertyChanged(() => ConstantSum);
            }
        }

        /// <summary>
        /// Остаток по вкладу Сумма
        /// </summary>
        public ISum ConstantSumS
        {
            get
            {
                // Creates the wrapper once from the current currency and amount. After that, every
                // change on the wrapper writes its minimal-unit amount back into ConstantSum, and
                // a null amount is stored as 0.
                if (_constantSumS == null)
                {
                    _constantSumS = new RSum(this.Currency, this.ConstantSum);
                    _constantSumS.PropertyChanged += delegate(object sender, PropertyChangedEventArgs args)
                    {
                        // Reacts to any property change of the wrapper, not only to amount changes
                        // as MinSumAgrS does.
                        ConstantSum = _constantSumS.AmountInMinimalUnit ?? 0;
                    };
                }

                return _constantSumS;
            }
            set
            {
                this._constantSumS = value;
                // The given wrapper is stored without subscribing to its changes. Later edits on
                // it therefore do not reach ConstantSum, unlike a wrapper created by the getter. A
                // null value throws here.
                ConstantSum = value.AmountInMinimalUnit ?? 0;
                NotifyPropertyChanged(() => ConstantSumS);
            }
        }

        /// <summary>
        /// Остаток по вкладу Сумма (поле)
        /// </summary>
        private QUARATOR.Business.Money.ISum _constantSumS = null;

        private DateTime _alterationDate;

        /// <summary>
        /// Дата последней модификации процента
        /// По умолчанию, ставится открытьется для ручной корректировки
        /// </summary>
        [RSavedPropertyAttribute("T42ALDT", "AlterationDate")]
        public DateTime AlterationDate
        {
            get { this.CheckLoad(); return _alterationDate; }
            set
            {
                _alterationDate = value;
                NotifyPropertyChanged(() => AlterationDate);
                NotifyPropertyChanged(() => Key);
            }
        }

        private decimal _minDurationAgr;

        /// <summary>
        /// Минимальный срок действия договора (в днях), 
        /// как условие действия данной %-ной ставки
        /// </summary>
        [RSavedPropertyAttribute("T42AGMD", "AgreementMinDuration")]
        public decimal MinDurationAgr
        {
            get { this.CheckLoad(); return _minDurationAgr; }
            set
            {
                _minDurationAgr = value;
                NotifyPropertyChanged(() => MinDurationAgr);
                NotifyPropertyChanged(() => Key);
            }
        }

        private decimal _minSumAgr;

        /// <summary>
        /// 
        /// Минимальная сумма договора, действия данной %-ной ставки
        /// <note category="interface">
        /// Минимальная сумма договора — минимальная сумма, 
        /// которая должна быть помещена по договору
        /// (в минимальных единицах валюты договора)
        /// </note>
        /// </summary>
        [RSavedPropertyAttribute("T42ASMV", "AgreementSumMinValue")]
        public decimal MinSumAgr
        {
            get { this.CheckLoad(); return _minSumAgr; }
            set
            {
                _minSumAgr = value;
                NotifyPropertyChanged(() => MinSumAgr);
                NotifyPropertyChanged(() => Key);
            }
        }

        /// <summary>
        /// Минимальная сумма договора, действия данной %-ной ставки Сумма
        /// </summary>
        public ISum MinSumAgrS
        {
            get
            {
                if (_minSumAgrS == null)
                {
                    _minSumAgrS = new RSum(this.Currency, this.MinSumAgr);
                    _minSumAgrS.PropertyChanged += delegate(object sender, PropertyChangedEventArgs args)
                    {
                        // Copies the amount back only when the changed property's name contains
                        // "Amount". Other wrapper notifications leave MinSumAgr untouched. A null
                        // PropertyName would throw on Contains.
                        if (args.PropertyName.Contains("Amount"))
                            MinSumAgr = _minSumAgrS.AmountInMinimalUnit ?? 0;
                    };
                }

                return _minSumAgrS;
            }
            set
            {
                this._minSumAgrS = value;
                // The amount is copied once. The assigned wrapper is not subscribed, so later
                // edits on it are not copied back.
                MinSumAgr = value.AmountInMinimalUnit ?? 0;
                NotifyPropertyChanged(() => MinSumAgrS);
            }
        }

        /// <summary>
        /// Минимальная сумма договора, действия данной %-ной ставки Сумма (поле)
        /// </summary>
        private QUARATOR.Business.Money.ISum _minSumAgrS = null;

        private decimal _maxTime;

        /// <summary>
        /// 
        /// Максимальный срок срочного вклада, в месяцах
        /// <note type="interface">
        /// Срочный вклад — вклад, период действия которого 
        /// не менее трех месяцев
        /// </note>
        /// </summary>
        [RSavedPropertyAttribute("T42MAXT", "MaxTime")]
        public decimal MaxTime
        {
            get { this.CheckLoad(); return _maxTime; }
            set
            {
                _maxTime = value;
                NotifyPropertyChanged(() => MaxTime);
            }
        }

        private decimal _maxDays;

        /// <summary>
        /// 
        /// Максимальный срок срочного вклада, в днях
        /// </summary>
        [RSavedPropertyAttribute("T42MAXD", "MaxDays")]
        public decimal MaxDays
        {
            get { this.CheckLoad(); return _maxDays; }
            set
            {
                _maxDays = value;
                NotifyPropertyChanged(() => MaxDays);
                NotifyPropertyChanged(() => Key);
            }
        }

        private decimal _maxSum;
        /// <summary>
        /// 
        /// Максимальный остаток по вкладу, для недопущения установления
        /// данной %-ной ставки
        /// <note category="interface">
        /// Остаток по вкладу — сумма, находящаяся на вкладе в валюте
        /// вклада (в минимальных единицах валюты)
        /// </note>
        /// </summary>
        [RSavedPropertyAttribute("T42MAXS", "MaxSum")]
        public decimal MaxSum
        {
            get { this.CheckLoad(); return _maxSum; }
            set
            {
                _maxSum = value;
                NotifyPropertyChanged(() => MaxSum);
            }
        }

        /// <summary>
        /// Максимальный остаток по вкладу, для недопущения установления
        /// данной %-ной ставки Сумма
        /// </summary>
        public ISum MaxSumS
        {
            get
            {
                if (_maxSumS == null)
                {
                    _maxSumS = new RSum(this.Currency, this.MaxSum);
                    _maxSumS.PropertyChanged += delegate(object sender, PropertyChangedEventArgs args)
                    {
                        // Writes back on any wrapper change; a null amount becomes 0.
                        MaxSum = _maxSumS.AmountInMinimalUnit ?? 0;
                    };
                }

                return _maxSumS;
            }
            set
            {
                this._maxSumS = value;
                // The amount is copied once and the assigned wrapper is not subscribed.
                MaxSum = value.AmountInMinimalUnit ?? 0;
                NotifyPropertyChanged(() => MaxSumS);
            }
        }

        /// <summary>
        /// Максимальный остаток по вкладу, для недопущения установления
        /// данной %-ной ставки Сумма (поле)
        /// </summary>
        private QUARATOR.Business.Money.ISum _maxSumS = null;

        private decimal _maxRest;

        /// <summary>
        /// 
        /// Максимальная сумма, помещаемая по договору
        /// <note type="implements">
        /// Сумма, помещаемая по договору, определяется как сумма 
        /// открытого (центрбанковского — 22101) и закрытого 
        /// (внебаланса — 92205) кредитования 
        /// (привлечения размещения средств во внешней валюте) 
        /// за вычетом взносов
        /// </note>
        /// </summary>
        [RSavedPropertyAttribute("T42MAXR", "MaxRest")]
        public decimal MaxRest
        {
            get { this.CheckLoad(); return _maxRest; }
            set
            {
                _maxRest = value;
                NotifyPropertyChanged(() => MaxRest);
            }
        }

        /// <summary>
        /// Максимальная сумма, помещаемая по договору Сумма
        /// </summary>
        public ISum MaxRestS
        {
            get
            {
                if (_maxRestS == null)
                {
                    _maxRestS = new RSum(this.Currency, this.MaxRest);
                    _maxRestS.PropertyChanged += delegate(object sender, PropertyChangedEventArgs args)
                    {
                        // Writes back on any wrapper change; a null amount becomes 0.
                        MaxRest = _maxRestS.AmountInMinimalUnit??0;
                    };
                }

                return _maxRestS;
            }
            set
            {
                this._maxRestS = value;
                // The amount is copied once and the assigned wrapper is not subscribed.
                MaxRest = value.AmountInMinimalUnit ?? 0;
                NotifyPropertyChanged(() => MaxRestS);
            }
        }

        /// <summary>
        /// Максимальная сумма, помещаемая по договору Сумма (поле)
        /// </summary>
        private QUARATOR.Business.Money.ISum _maxRestS = null;

        private DateTime? _endDate;
        /// <summary>
        /// 
        /// Дата окончания срока действия ставки
        /// По умолчанию – неопределено, ставится вручную
        /// </summary>
        [RSavedPropertyAttribute("T42ENDT", "EndDate")]
        public DateTime? EndDate
        {
            get 
            { 
                this.CheckLoad();
                return _endDate; 
            }
            set
            {
                _endDate = value;
                NotifyPropertyChanged(() => EndDate);
            }
        }

        private decimal _employerID;

        /// <summary>
        /// 
        /// Идентификатор сотрудника, заполнившего процент
        /// </summary>
        [RSavedPropertyAttribute("T42EMID", "EmployerID")]
        public decimal EmployerID
        {
            get { this.CheckLoad(); return _employerID; }
            set
            {
                _employerID = value;
                NotifyPropertyChanged(() => EmployerID);
            }
        }

        private int _accountType;

        /// <summary>
        /// 
        /// Учет по вкладу (пассивный, активный , -1 = оба)
        /// </summary>
        [RSavedPropertyAttribute("T42ACTP", "AccountType")]
        public int AccountType
        {
            get { this.CheckLoad(); return _accountType; }
            set
            {
                _accountType = value;
                NotifyPropertyChanged(() => AccountType);
                NotifyPropertyChanged(() => Key);
            }
        }

        private string _comment;
        /// <summary>
        /// 
        /// Комментарий
        /// </summary>
        [RSavedPropertyAttribute("T42COMM", "Commentary")]
        public string Comment
        {
            get { this.CheckLoad(); return _comment; }
            set
            {
                _comment = value;
                NotifyPropertyChanged(() => Comment);
            }
        }

        private int _flagSum;

        /// <summary>
        /// 
        /// Флаг 
        /// int флаг, 
        /// битовая маска :
        /// 1. Если флаг установлен (=on), то в совокупный осток добавляется 
        /// остаток на графиках, если not=on, то это не учитывается; 
        /// на размер ставок не влияет;
        /// 2. Флаг устанавливается = on если параметры в T42COMM = $PSA$
        /// </summary>
        [RSavedPropertyAttribute("T42PSAF", "PrimarySaldoAddFlag")]
        public int FlagSum
        {
            get { this.CheckLoad(); return _flagSum; }
            set
            {
                _flagSum = value;
                NotifyPropertyChanged(() => FlagSum);
                NotifyPropertyChanged(() => Key);
            }
        }

        public RUniversalBitFlag FlagSumMask
        {
            // Exposes FlagSum as a bit mask. Setting the mask writes through FlagSum, which also
            // raises Key.
            get { return (RUniversalBitFlag)FlagSum; }
            set { FlagSum = (int)value; }
        }

        public bool FlagSumMask0
        {
            get { return BitUtility.BitGet(FlagSumMask, RUniversalBitFlag.fl0); }
            // Changes only bit fl0 and keeps the other bits of FlagSum.
            set { FlagSumMask = BitUtility.SetFlag(FlagSumMask, RUniversalBitFlag.fl0, value); NotifyPropertyChanged(() => FlagSumMask0); }
        }

        public bool FlagSumMask1
        {
            get { return BitUtility.BitGet(FlagSumMask, RUniversalBitFlag.fl1); }
            // Changes only bit fl1 and keeps the other bits of FlagSum.
            set { FlagSumMask = BitUtility.SetFlag(FlagSumMask, RUniversalBitFlag.fl1, value); NotifyPropertyChanged(() => FlagSumMask1); }
        }

        private decimal _minPeriodAccrual;

        /// <summary>
        /// В процент проставляется для ОсновногоСрока
        /// Длинный период начисления процентов по вкладу
        /// Мин. кол-во единиц периода (дней, месяцев, лет) между начислениями основных процентов
        /// </summary>
        [RSavedPropertyAttribute("T42IPUN", "InterestPeriodUnitNum")]
        public decimal MinPeriodAccrual
        {
            get { this.CheckLoad(); return _minPeriodAccrual; }
            set
            {
                _minPeriodAccrual = value;
                NotifyPropertyChanged(() => MinPeriodAccrual);
                NotifyPropertyChanged(() => Key);
            }
        }

        private decimal _minMultiplePeriodAccrual;

        /// <summary>
        /// 
        /// В процент проставляется для ОсновногоСрока
        /// Короткий период начисления процентов по вкладу
        /// Мин. кол-во единиц периода (дней, месяцев, лет) между начислениями процентов
        /// </summary>
        [RSavedPropertyAttribute("T42SPUN", "ShortInterestPeriodUnitNum")]
        public decimal MinMultiplePeriodAccrual
        {
            get { this.CheckLoad(); return _minMultiplePeriodAccrual; }
            set
            {
                _minMultiplePeriodAccrual = value;
                NotifyPropertyChanged(() => MinMultiplePeriodAccrual);
                NotifyPropertyChanged(() => Key);
            }
        }
        private decimal _rate;


        /// <summary>
        /// 
        /// Ставка вклада (если = 0, то ставка сбрасывается в 0)
        /// </summary>
        [RSavedPropertyAttribute("T42INRT", "InterestRate")]

        public decimal Rate
        {
            get { this.CheckLoad(); return _rate; }
            set
            {
                _rate = value;
                NotifyPropertyChanged(() => Rate);
            }
        }

        private decimal _addRate;

        /// <summary>
        /// 
        /// Дополнительная ставка (в сочетании с basicRATE)
        /// </summary>
        [RSavedPropertyAttribute("T42AINR", "AddInterestRate")]

        public decimal AddRate
        {
            get { this.CheckLoad(); return _addRate; }
            set
            {
                _addRate = value;
                NotifyPropertyChanged(() => AddRate);
            }
        }

        private decimal _rateId;

        /// <summary>
        /// Уникальный идентификатор (ключ) записи процента
        /// </summary>
        [RSavedPropertyAttribute("RateId", "InterestRateId", DeleteName = "InterestRateId", LoadOraType = DbParameterType.Int64, SavedOraType = DbParameterType.Int64, LoadDirection = ParameterDirection.InputOutput, SavedDirection = ParameterDirection.InputOutput)]
        [RSavedPropertyAttribute("T42INRI")]
        public decimal RateId
        {
            get { this.CheckLoad(); return _rateId; }
            set
            {
                _rateId = value;
                NotifyPropertyChanged(() => RateId);
            }
        }

        private decimal _thresholdSum;

        /// <summary>
        /// 
        /// Пороговая сумма
        /// <note type="interface">
        /// Пороговая сумма –– минимальная разрешенная к снятию со счета вклада
        /// </note>
        /// </summary>
        [RSavedPropertyAttribute("T42THSS", "ThresholdSum")]
        public decimal ThresholdSum
        {
            get { this.CheckLoad(); return _thresholdSum; }
            set
            {
                _thresholdSum = value;
                NotifyPropertyChanged(() => ThresholdSum);
                NotifyPropertyChanged(() => Key);
            }
        }

        /// <summary>
        /// Пороговая сумма Сумма
        /// </summary>
        public ISum ThresholdSumS
        {
            get
            {
                if (_thresholdSumS == null)
                {
                    _thresholdSumS = new RSum(this.Currency, this.ThresholdSum);
                    _thresholdSumS.PropertyChanged += delegate(object sender, PropertyChangedEventArgs args)
                    {
                        // Writes back on any wrapper change; a null amount becomes 0.
                        ThresholdSum = _thresholdSumS.AmountInMinimalUnit ?? 0;
                    };
                }

                return _thresholdSumS;
            }
            set
            {
                this._thresholdSumS = value;
                // The amount is copied once. ThresholdSum is part of Key, so Key is notified
                // through the ThresholdSum setter.
                ThresholdSum = value.AmountInMinimalUnit ?? 0;
                NotifyPropertyChanged(() => ThresholdSumS);
            }
        }
        
        /// <summary>
        /// Пороговая сумма Сумма (поле)
        /// </summary>
        private QUARATOR.Business.Money.ISum _thresholdSumS = null;

        private decimal _schemaCode;

        /// <summary>
        /// Passed as Int64 InputOutput to load and save and used as the delete key. It is also read
        /// from column T42INSC.
        /// </summary>
        [RSavedPropertyAttribute("SchemaId", "InterestShemaCode", DeleteName = "InterestShemaCode", LoadOraType = DbParameterType.Int64, SavedOraType = DbParameterType.Int64, LoadDirection = ParameterDirection.InputOutput, SavedDirection = ParameterDirection.InputOutput)]
        [RSavedPropertyAttribute("T42INSC")]
        public decimal SchemaCode
        {
            get { this.CheckLoad(); return _schemaCode; }
            set
            {
                _schemaCode = value;
                NotifyPropertyChanged(() => SchemaCode);
            }
        }

        private QUARATOR.Business.Agree.IShema _schema;

        public QUARATOR.Business.Agree.IShema Schema
        {
            get
            {
                // Loads the schema lazily, only when SchemaCode is positive. With a code of zero,
                // which the parameterless and isNew constructors set, this returns null.
                if (_schema == null && SchemaCode > 0)
                {
                    _schema = RBusinessObjectFactory.Current.GetObject<RShema>(SchemaCode);
                    _schema.Load();
                }
                return _schema;
            }
            set
            {
                _schema = value;
                // Keeps SchemaCode in step with the assigned schema. Assigning null throws here.
                // Currency is notified as well, because it is derived from the schema.
                SchemaCode = value.ID;
                NotifyPropertyChanged(() => Schema);
                NotifyPropertyChanged(() => Currency);
            }
        }

        /// <summary>
        /// Валюта
        /// Валюта который приписан в схеме процетов
        /// Это же валюта будет присовоена в поля, которые работают с деньгами (минимальной суммой и т.д.)
        /// Если схема не добавлена, валюта - резидентская по умолчанию 
        /// </summary>
        private ICurrency Currency
        { get {
            // Falls back to the resident currency when there is no schema, when the schema has no
            // currency, or when the currency ID is zero or negative. The Sum wrappers capture the
            // currency only when they are first created, so a later change of schema does not
            // reach a wrapper that already exists.
            return Schema == null || Schema.Currency == null || Schema.Currency.ID <= 0 ? RCurrency.ResidentCurrency : Schema.Currency;
        }
        }

        /// <summary>
        /// Builds the identity used by SimpleEquals by joining the condition fields without
        /// separators. Every setter of a field used here also raises a change for Key, so a new
        /// field added here needs that notification too. Rate, AddRate, MaxSum, MaxRest, MaxTime,
        /// ConstantSum, EndDate and Comment are not part of it, so two rows that differ only in
        /// rate values compare equal. Because nothing separates the parts, different values can
        /// join into the same text: MinDurationAgr 1 with MinSumAgr 23 gives the same text as 12
        /// with 3.
        /// </summary>
        public string Key { get { return StartDate.ToShortDateString() + MinDurationAgr.ToString() + MinSumAgr.ToString() + ThresholdSum.ToString() + ThresholdPeriod.ToString() + FlagSum.ToString() + MinPeriodAccrual.ToString() + MinMultiplePeriodAccrual.ToString() + MaxDays.ToString() + AccountType.ToString(); } }

        /// <summary>
        /// Two rates are equal when their types match exactly and their Key strings match. A null
        /// argument throws here, because GetType is called on it before any check.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool isEquals = false;
            if (this.GetType() == obj.GetType())
            {
                RRatePercent rate = obj as RRatePercent;
                isEquals = Key == rate.Key;
            }
            return isEquals;
        }

        /// <summary>
        /// Always reports a change, so a save is never skipped for lack of detected edits.
        /// </summary>
        protected override bool IsChanged()
        {
            return true;
        }

    }

    /// <summary>
    /// Список процентов по вкладу
    /// </summary>
    [RReadCollection(QUARATORProcedures.INTEREST_PAKG + "." + QUARATORProcedures.GetListRate, ThisOnly = true)]
    public class ListRatePercent : RBaseObjectCollection<IRatePercent>, IListRatePercent
    {
        public ListRatePercent(decimal schemaId)
        {
            SchemaId = schemaId;
        }

        /// <summary>
        /// Only the schema ID is kept. A null schema throws here.
        /// </summary>
        public ListRatePercent(RShema schema)
        {
            SchemaId = schema.ID;
        }

        /// <summary>
        /// Id схемы процентов
        /// <note type="service">
        /// Значение параметра INSC
        /// </note>
        /// </summary>
        [RServicePropertyAttribute("SchemaCode")]
        public decimal SchemaId
        {
            get;
            private set;
        }

        /// <summary>
        /// Changes the list's schema ID and moves every rate already in the list to that schema.
        /// </summary>
        internal void SetRatesID(decimal id)
        {
            SchemaId = id;
            foreach (var rate in this)
                rate.SchemaCode = id;
        }
    }

    /// <summary>
    /// Список процентов по вкладу (из истории процентов)
    /// </summary>
    [RReadCollection("H_INTEREST.GET_H_LISTRATE", ThisOnly = true)]
    public class ListHistoryRatePercent : RBaseObjectCollection<RRatePercent>
    {
        public ListHistoryRatePercent(decimal htid)
        {
            HTID = htid;
        }

        private decimal _htid;

        /// <summary>
        /// Passed to the history read procedure as HTID, which selects the history rows.
        /// </summary>
        [RServicePropertyAttribute("HTID")]
        public decimal HTID
        {
            get { return _htid; }
            set { _htid = value; }
        }
    }
    /// <summary>
    /// Адаптер для вызова сервиса.
    /// <note type="service">
    /// Очистка списка процентов по схеме с id, переданным
    /// в конструктор.
    /// </note>
    /// </summary>
    [RServiceName(QUARATORProcedures.INTEREST_PAKG + "." + QUARATORProcedures.ClearRatesSchema, AutoAddErrorParam = false)]
    public class RClearRatesAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Holds the schema ID that is sent as INSC. Clearing the rates happens when the adapter is
        /// executed, not when it is constructed.
        /// </summary>
        public RClearRatesAdapter(decimal insc) 
        {
            SchemaId = insc;
        }

        [RServicePropertyAttribute("INSC", Direction = ParameterDirection.Input, OutDbType=DbParameterType.Int64)]
        public decimal SchemaId
        {
            get;
            set;
        }
    }
}
