/*
 * Holds one set of common floor-limit parameters, keyed by account group code and payment system,
 * and keeps it in step with storage. Each of the two limits, system and standard, is exposed as an
 * RSum but saved as a nullable amount in minimal units plus a nullable currency code. Getters
 * rebuild the RSum from those stored values, and change events raised by the RSum write back into
 * them. VirtLoad queries one row by the key pair, and VirtSave and VirtDelete hand all stored
 * values to the same server service. VirtCheckValue rejects a group code that is empty or already
 * used in the owner collection.
 */
using System;
using System.Linq;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Metadata.Attributes;
using QUARATOR.Core.Metadata;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Общие параметры лимитов для групп счетов
    /// </summary>
    public class RFloorLimitGroup : RObject
    {
        #region Приватные переменные
        /// <summary>
        /// Together with _paySystem this is the key used by VirtLoad, Equals, duplicate validation
        /// and the save service.
        /// </summary>
        private string _groupCode;
        private string _paySystem;
        /// <summary>
        /// Cached RSum returned by SystemLimit; its amount and currency are resynced from
        /// _systemAmount and _systemCurCode on every get, so those two nullable fields carry the
        /// saved state.
        /// </summary>
        private RSum _systemLimit;
        private decimal? _systemAmount;
        protected decimal? _systemCurCode;
        private RSum _standartLimit;
        private decimal? _standartAmount;
        protected decimal? _standartCurCode;
        /// <summary>
        /// Not a saved property: it is set from the IsUse column computed by the load query, or by
        /// direct assignment.
        /// </summary>
        private bool _isUsed;
        /// <summary>
        /// Set and cleared by RFloorLimitGroupCollection as the item is added or removed;
        /// VirtCheckValue reads it to look for duplicate group codes.
        /// </summary>
        private RFloorLimitGroupCollection _ownerCollection;
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public RFloorLimitGroup(string groupCode, string paySys)
        {
            // Assigning through the properties raises change notifications; the key pair set here
            // is what VirtLoad(IRSaveProvider) queries by.
            this.GroupCode = groupCode;
            this.PaySystem = paySys;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Код группы счетов
        /// </summary>
        [RSavedProperty("C71CACG")]
        [RValidateProperty]
        public string GroupCode
        {
            get
            {
                // Each saved-property getter calls CheckLoad before reading its field; IsUsed and
                // OwnerCollection read their fields directly.
                CheckLoad();
                return _groupCode;
            }
            set
            {
                // Setters assign and notify only when the value differs, so assigning an equal
                // value raises no event.
                if (_groupCode != value)
                {
                    _groupCode = value;
                    NotifyPropertyChanged(() => GroupCode);
                }
            }
        }
        /// <summary>
        /// Платежная система
        /// </summary>
        [RSavedProperty("C71PSFL")]
        public string PaySystem
        {
            get
            {
                CheckLoad();
                return _paySystem;
            }
            set
            {
                if (_paySystem != value)
                {
                    _paySystem = value;
                    NotifyPropertyChanged(() => PaySystem);
                }
            }
        }
        /// <summary>
        /// Сумма лимита Системы
        /// </summary>
        public RSum SystemLimit
        {
            get
            {
                // On first access the sum is built from the stored values: with SystemCurCode null
                // and SystemAmount null the result is a zero sum in the resident currency; a
                // stored code N instead takes RCurrency.GetCurrency(N).
                if (_systemLimit == null)
                {
                    _systemLimit = new RSum(SystemCurCode != null ? RCurrency.GetCurrency(SystemCurCode.Value) : RCurrency.ResidentCurrency, SystemAmount ?? (decimal)0);
                }
                else
                {
                    // The handler is detached while the cached sum is overwritten from the stored
                    // values, so these writes do not echo back through
                    // _systemLimit_PropertyChanged into SystemAmount and SystemCurCode.
                    _systemLimit.PropertyChanged -= _systemLimit_PropertyChanged;

                    if (_systemLimit.AmountInMinimalUnit != (SystemAmount ?? (decimal)0))
                    {
                        _systemLimit.AmountInMinimalUnit = SystemAmount ?? (decimal)0;
                    }
                    if (SystemCurCode != null)
                    {
                        // A missing or RCurrency.Empty currency on the sum is replaced by the
                        // stored code; otherwise the currency is reassigned only when its ID
                        // differs, so an equal currency is left untouched.
                        if (_systemLimit.Currency != null && _systemLimit.Currency != RCurrency.Empty)
                        {
                            if (_systemLimit.Currency.ID != SystemCurCode)
                            {
                                _systemLimit.Currency =
                                    RCurrency.GetCurrency(SystemCurCode.Value);
                            }
                        }
                        else
                        {
                            _systemLimit.Currency = RCurrency.GetCurrency(SystemCurCode.Value);
                        }
                    }
                    else
                    {
                        // A null stored code maps to the resident currency, the same choice made
                        // when the sum is first built.
                        _systemLimit.Currency = RCurrency.ResidentCurrency;
                    }
                }
                // Reattaching here covers both branches; the else branch removed the handler
                // first, so the sum has a single subscription after each get.
                _systemLimit.PropertyChanged += _systemLimit_PropertyChanged;
                return _systemLimit;
            }
            set
            {
                // Replacing the sum moves the subscription from the old object to the new one,
                // then copies its amount and currency into the stored properties; a null sum
                // clears both, and a null or RCurrency.Empty currency is stored as a null code.
                if (_systemLimit != value)
                {
                    if (_systemLimit != null)
                    {
                        _systemLimit.PropertyChanged -= _systemLimit_PropertyChanged;
                    }
                    _systemLimit = value;
                    if (_systemLimit != null)
                    {
                        _systemLimit.PropertyChanged += _systemLimit_PropertyChanged;
                    }
                    if (_systemLimit == null)
                    {
                        SystemAmount = null;
                        SystemCurCode = null;
                    }
                    else
                    {
                        SystemAmount = _systemLimit.AmountInMinimalUnit;
                        if (_systemLimit.Currency != null && _systemLimit.Currency != RCurrency.Empty)
                            SystemCurCode = _systemLimit.Currency.ID;
                        else
                            SystemCurCode = null;
                    }
                }
            }
        }

        /// <summary>
        /// Writes edits made on the RSum returned by SystemLimit back into storage: a Currency
        /// change stores the new currency ID, or null when there is none, and an Amount change
        /// stores the minimal-unit amount. Any other property name is ignored.
        /// </summary>
        void _systemLimit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RSum sum = sender as RSum;
            if (sum == null)
                return;
            switch (e.PropertyName)
            {
                case "Currency":
                    if (sum.Currency == null)
                    {
                        SystemCurCode = null;
                    }
                    else
                    {
                        SystemCurCode = sum.Currency.ID;
                    }
                    break;
                case "Amount":
                    // The amount is kept in minimal units, the same unit the getter writes back
                    // into AmountInMinimalUnit.
                    SystemAmount = sum.AmountInMinimalUnit;
                    break;
            }
        }
        /// <summary>
        /// Сумма лимита Системы для сохранения и загрузки
        /// </summary>
        [RSavedProperty("C71SFLA")]
        protected decimal? SystemAmount
        {
            get
            {
                CheckLoad();
                return _systemAmount;
            }
            set
            {
                // SystemLimit is notified as well, because its getter derives the sum from this
                // field; the currency code setter does the same.
                if (_systemAmount != value)
                {
                    _systemAmount = value;
                    NotifyPropertyChanged(() => SystemAmount);
                    NotifyPropertyChanged(() => SystemLimit);
                }
            }
        }

        /// <summary>
        /// Код валюты лимита Системы для сохранения и загрузки
        /// </summary>
        [RSavedProperty("C71SFLC")]
        protected decimal? SystemCurCode
        {
            get
            {
                CheckLoad();
                return _systemCurCode;
            }
            set
            {
                if (_systemCurCode != value)
                {
                    _systemCurCode = value;
                    NotifyPropertyChanged(() => SystemCurCode);
                    NotifyPropertyChanged(() => SystemLimit);
                }
            }
        }
        /// <summary>
        /// Стандартный лимит
        /// </summary>
        public RSum StandartLimit
        {
            get
            {
                // Works like SystemLimit for the pair StandartAmount and StandartCurCode: the sum
                // is built once, then resynced with its handler detached on each get and
                // reattached afterwards.
                if (_standartLimit == null)
                {
                    _standartLimit = new RSum(
                        this.StandartCurCode != null ? RCurrency.GetCurrency(this.StandartCurCode.Value) : RCurrency.ResidentCurrency,
                        StandartAmount ?? (decimal)0);
                }
                else
                {
                    _standartLimit.PropertyChanged -= _standartLimit_PropertyChanged;

                    if (_standartLimit.AmountInMinimalUnit != (StandartAmount ?? (decimal)0))
                    {
                        _standartLimit.AmountInMinimalUnit = StandartAmount ?? (decimal)0;
                    }
                    if (StandartCurCode != null)
                    {
                        if (_standartLimit.Currency != null && _standartLimit.Currency!=RCurrency.Empty)
                        {
                            if (_standartLimit.Currency.ID != StandartCurCode)
                            {
                                _standartLimit.Currency =
                                    RCurrency.GetCurrency(StandartCurCode.Value);
                            }
                        }
                        else
                            _standartLimit.Currency = RCurrency.GetCurrency(StandartCurCode.Value);
                    }
                    else
                    {
                        _standartLimit.Currency = RCurrency.ResidentCurrency;
                    }
                }
                _standartLimit.PropertyChanged += _standartLimit_PropertyChanged;
                return _standartLimit;

            }
            set
            {
                // Moves the subscription to the new sum and copies its values into storage; a null
                // sum clears both. A null currency stores a null code, and any other currency,
                // RCurrency.Empty included, stores its ID.
                if (_standartLimit != value)
                {
                    if (_standartLimit != null)
                    {
                        _standartLimit.PropertyChanged -= _standartLimit_PropertyChanged;
                    }
                    _standartLimit = value;
                    if (_standartLimit != null)
                    {
                        _standartLimit.PropertyChanged += _standartLimit_PropertyChanged;
                    }
                    if (_standartLimit == null)
                    {
                        StandartAmount = null;
                        StandartCurCode = null;
                    }
                    else
                    {
                        StandartAmount = _standartLimit.AmountInMinimalUnit;
                        if (_standartLimit.Currency != null)
                            StandartCurCode = _standartLimit.Currency.ID;
                        else StandartCurCode = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same write-back as _systemLimit_PropertyChanged, aimed at StandartCurCode and
        /// StandartAmount.
        /// </summary>
        void _standartLimit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RSum sum = sender as RSum;
            if (sum == null)
                return;
            switch (e.PropertyName)
            {
                case "Currency":
                    if (sum.Currency == null)
                    {
                        StandartCurCode = null;
                    }
                    else
                    {
                        StandartCurCode = sum.Currency.ID;
                    }
                    break;
                case "Amount":
                    StandartAmount = sum.AmountInMinimalUnit;
                    break;
            }
        }
        /// <summary>
        /// Стандартный лимит для сохранения и загрузки
        /// </summary>
        [RSavedProperty("C71DFLA")]
        protected decimal? StandartAmount
        {
            get
            {
                CheckLoad();
                return _standartAmount;
            }
            set
            {
                if (_standartAmount != value)
                {
                    _standartAmount = value;
                    NotifyPropertyChanged(() => StandartAmount);
                    NotifyPropertyChanged(() => StandartLimit);
                }
            }
        }
        /// <summary>
        /// Код валюты стандартного лимита для сохранения и загрузки
        /// </summary>
        [RSavedProperty("C71DFLC")]
        protected decimal? StandartCurCode
        {
            get
            {
                CheckLoad();
                return _standartCurCode;
            }
            set
            {
                if (_standartCurCode != value)
                {
                    _standartCurCode = value;
                    NotifyPropertyChanged(() => StandartCurCode);
                    NotifyPropertyChanged(() => StandartLimit);
                }
            }
        }
        /// <summary>
        /// Признак использования группы в лимитистике счетов  
        /// </summary>
        public bool IsUsed
        {
            get
            {
                // There is no CheckLoad here; the value changes only through VirtLoad(IDataRecord)
                // or direct assignment.
                return _isUsed;
            }
            set
            {
                if (_isUsed != value)
                {
                    _isUsed = value;
                    NotifyPropertyChanged(() => IsUsed);
                }
            }
        }
        /// <summary>
        /// Владелец коллекции Общих параметров лимитов, если находится в ней.
        /// </summary>
        public RFloorLimitGroupCollection OwnerCollection
        {
            get { return _ownerCollection; }
            // Unlike the other setters, this one always notifies, even when the same collection is
            // assigned again.
            set
            {
                _ownerCollection = value;
                NotifyPropertyChanged(() => OwnerCollection);
            }
        }
        #endregion
        #region Переопределенные методы
        /// <summary>
        /// Reads the C71 row for this group code and payment system. The left join counts C70 rows
        /// per payment system and group pair; nvl turns a missing count into 0, so IsUse is 0 when
        /// no C70 row matches and 1 when at least one does. When there is no row,
        /// RFloorLimitGroupNotFoundException is thrown with both key values.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // The key values are read once into locals and bound as the :sCACG and :sPSFL
            // parameters rather than built into the SQL text.
            string GroupCode = this.GroupCode;
            string PaySystem = this.PaySystem;
            string SQL = "select C71.*, CASE nvl(a.cnt,0) WHEN 0 THEN 0 ELSE 1 END IsUse from c71 LEFT JOIN (SELECT COUNT(*) cnt, C70PSFL, C70CACG "
                + "FROM C70 GROUP BY C70PSFL,C70CACG) A ON C71PSFL = C70PSFL AND C71CACG = C70CACG WHERE C71CACG = :sCACG AND C71PSFL= :sPSFL";
            RBaseCommand bc = new RBaseCommand(SQL);
            bc.Parameters.Add("sCACG", GroupCode);
            bc.Parameters.Add("sPSFL", PaySystem);
            using (IRDataReader record = pConnection.ExecuteReader(bc.SQL, bc.Parameters))
            {
                // Only the first row returned is read.
                if (record.Read())
                {
                    this.Load(record);
                }
                else
                {
                    throw new RFloorLimitGroupNotFoundException(GroupCode,PaySystem);
                }
            }
        }

        protected override void VirtLoad(IDataRecord rec)
        {
            // Fills each saved property from the row by column name through its setter, so each
            // changed value raises its notifications. IsUsed comes from the computed IsUse column:
            // 1 gives true and 0 gives false.
            GroupCode = Convert.ToString(rec["C71CACG"]);
            PaySystem = Convert.ToString(rec["C71PSFL"]);
            // Nullable columns go through _getDecimalNullable, so a database null becomes a null
            // value rather than an exception.
            SystemAmount = _getDecimalNullable(rec["C71SFLA"]);
            SystemCurCode = _getDecimalNullable(rec["C71SFLC"]);
            StandartAmount = _getDecimalNullable(rec["C71DFLA"]);
            StandartCurCode = _getDecimalNullable(rec["C71DFLC"]);
            IsUsed = Convert.ToDecimal(rec["IsUse"]) > 0;

            SavedPropColl.SetDinProp(this);
        }

        /// <summary>
        /// Returns null for a null reference or for any value Convert.ToDecimal rejects; DBNull
        /// fails that conversion and so also yields null, as does a non-numeric string.
        /// </summary>
        private decimal? _getDecimalNullable(object val)
        {
            decimal? result = null;
            if (val != null)
            {
                try
                {
                    result = Convert.ToDecimal(val);
                }
                catch (Exception)
                {
                    result = null;
                }
            }
            return result;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Passes the key, both stored limit pairs and the New and Deleted flags to the
            // service. VirtDelete builds the identical call; this one also calls
            // SavedPropColl.SetDinProp after the service has run.
            RSaveGroupFloorLimit serv = new RSaveGroupFloorLimit(
                this.GroupCode, this.PaySystem,
                this.SystemAmount, this.SystemCurCode,
                this.StandartAmount, this.StandartCurCode,
                this.New, this.Deleted);
            serv.Execute(pConnection);
            SavedPropColl.SetDinProp(this);
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            RSaveGroupFloorLimit serv = new RSaveGroupFloorLimit(
                this.GroupCode, this.PaySystem,
                this.SystemAmount, this.SystemCurCode,
                this.StandartAmount, this.StandartCurCode,
                this.New, this.Deleted);
            serv.Execute(provider);
        }

        /// <summary>
        /// Реализация сохранения на сервере
        /// </summary>
        [RServiceName("DIVISION.SaveGroupFloorLimit", AutoAddErrorParam = true)]
        private class RSaveGroupFloorLimit : RExecServiceAdapter
        {
            /// <summary>
            /// Copies the key, the limit pairs and the flags into the service properties, whose
            /// RServiceProperty attributes give the parameter names; for example SystemAmount goes
            /// out as p_nSFLA and Del as p_bDel.
            /// </summary>
            public RSaveGroupFloorLimit(string GroupCode, string PaySystem,
                decimal? SystemAmount, decimal? SystemCurCode,
                decimal? StandartAmount, decimal? StandartCurCode,
                bool New, bool Del)
            {
                CACG = GroupCode;
                PSFL = PaySystem;

                SFLA = SystemAmount;
                SFLC = SystemCurCode;

                DFLA = StandartAmount;
                DFLC = StandartCurCode;

                this.New = New;
                this.Del = Del;

            }

            #region Параметры сервера
            [RServiceProperty("p_sCACG")]
            public string CACG { get; set; }
            [RServiceProperty("p_sPSFL")]
            public string PSFL { get; set; }
            [RServiceProperty("p_nSFLA")]
            public decimal? SFLA { get; set; }
            [RServiceProperty("p_nSFLC")]
            public decimal? SFLC { get; set; }
            [RServiceProperty("p_nDFLA")]
            public decimal? DFLA { get; set; }
            [RServiceProperty("p_nDFLC")]
            public decimal? DFLC { get; set; }
            [RServiceProperty("p_bNew")]
            public bool New { get; set; }
            [RServiceProperty("p_bDel")]
            public bool Del { get; set; }
            #endregion
        }
        /// <summary>
        /// Переопределение метода сравнения ссылок
        /// </summary>
        /// <param name="obj">Сравниваемый объект</param>
        /// <returns>Если возвращает True - ссылки равны, False-не равны</returns>
        public override bool Equals(object obj)
        {
            bool result = false;
            // Two objects are equal only when they have the same runtime type, the same GroupCode
            // and PaySystem, and neither is still New; an object marked New therefore compares
            // unequal to every object, itself included.
            if (obj != null && this.GetType() == obj.GetType())
            {
                RFloorLimitGroup floorLimit = obj as RFloorLimitGroup;

                if (GroupCode.Equals(floorLimit.GroupCode) && PaySystem.Equals(floorLimit.PaySystem)
                    && !this.New && !floorLimit.New)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Валидация вводимых данных
        /// </summary>
        /// <param name="propName">имя поля</param>
        /// <param name="propValue">значение поля</param>
        /// <returns>Коллекция ошибок</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Adds group code checks to the base class errors. An empty value gives a
            // required-field error. Otherwise, when the item is in a collection, any other item
            // there that is not deleted and has the same code gives a duplicate error. Example:
            // with items A and B in one collection, setting B's code to A's value reports the
            // duplicate, while B itself is skipped by the itm != this test.
            IErrorCollection result = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "GroupCode":
                    if (propValue == null || string.IsNullOrEmpty(propValue.ToString()))
                    {
                        RError errAdd = new RError("TEXT", "Поле 'Группа' обязательно к заполнению!");
                        result.Add(errAdd);
                    }
                    else if(this.OwnerCollection!=null)
                    {
                        // The test is exact string equality, so codes that differ in case or in
                        // trailing spaces do not count as duplicates.
                        if (this.OwnerCollection.Any(itm=> itm!=this && !itm.IsDeleted() && itm.GroupCode==propValue.ToString()))
                        {
                            RError errItm = new RError("TEXT", "Такая группа уже существует!");
                            result.Add(errItm);
                        }
                    }
                    break;
            }
            return result;
        }

        #endregion
    }
}
