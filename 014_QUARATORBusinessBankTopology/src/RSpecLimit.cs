/*
 * Models one special limit row of table B56, keyed by firm code and pay system, with an optional
 * amount, currency and merchant category. VirtLoad reads B56 left-joined to C70 so the category's
 * object ID arrives with the limit, while VirtSave and VirtDelete call the DIVISION.SaveSpecLimit
 * and DIVISION.DeleteSpecLimit services through the nested adapters. Amount and CurCode are the
 * stored values. Limit wraps them in an RSum for a grid and keeps both sides in sync, and IsLimit
 * switches them between null and remembered values. Setting Category can also seed the amount and
 * currency from the category's standard floor limit.
 */
using System;

using QUARATOR.Common;
using System.Data;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

using QUARATOR.Business.Money;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Специальные лимиты в бд, таблица FLOOR_LIMIT
    /// </summary>
    public class RSpecLimit : Common.RObject
    {
        private decimal _firmCode;
        private string _paySystem;
        private RSum _limit;
        private decimal? _amount;		//Сумма лимита	FLLA	NUMBER (13,2)
        protected decimal? _сurCode;		//Код валюты лимита	FLLC	NUMBER (13)
        private bool _isLimit;				//Лимитировано или нет
        /// <summary>
        /// _lastAmount and _lastCurCode hold what IsLimit restores. They start at 0 and the
        /// resident currency ID, and are overwritten when IsLimit is switched off or when a
        /// category with a standard limit is set on an unlimited entry.
        /// </summary>
        private decimal _lastAmount;		//последнее значение суммы лимита, чтобы не менялось при переключении
        private decimal _lastCurCode = RCurrency.ResidentCurrency.ID;	//последнее значение кода валюты, чтобы не менялось при переключении
        /// <summary>
        /// Cached category object; _categoryId is the stored value, and the Category getter
        /// rebuilds this cache when the two disagree.
        /// </summary>
        private RFirmCategory _category;	//код категории торговой сети	P026	NUMBER(18)
        private decimal? _categoryId;

        public RSpecLimit(decimal firmCode, string paySys)
        {
            FirmCode = firmCode;
            PaySystem = paySys;
        }

        /// <summary>
        /// FirmCode Код фирмы AKA Код организации/филиала
        /// </summary>
        [RValidateProperty]
        [RSavedProperty("B56MRBR")]
        public decimal FirmCode
        {
            get
            {
                CheckLoad();
                return _firmCode;
            }
            set
            {
                if (_firmCode != value)
                {
                    _firmCode = value;
                    NotifyPropertyChanged(() => FirmCode);
                }
            }
        }

        /// <summary>
        /// PaySystem код ПС
        /// </summary>
        [RSavedProperty("B56PSFL")]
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
        /// Для датагрида
        /// </summary>
        public RSum Limit
        {
            get
            {
                // A missing amount becomes 0 and a missing currency becomes RCurrency.Empty, so
                // the grid always receives an RSum, never null.
                decimal am = Amount == null ? 0 : (decimal)Amount;
                ICurrency cur = CurCode == null ? RCurrency.Empty : RCurrency.GetCurrency(CurCode.Value);

                // After the first read the same RSum instance is reused, so a grid bound to it
                // keeps its reference and only the values are refreshed.
                if (_limit == null)
                    _limit = new RSum(cur, am);
                else
                {
                    // The handler is detached while values are copied in, so the RSum's own change
                    // events do not feed back into Amount and CurCode. It is attached again once
                    // below; detaching first also keeps it from being subscribed twice on repeated
                    // reads.
                    _limit.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_limit_PropertyChanged);
                    //обновляем значения
                    if (_limit.AmountInMinimalUnit != am || _limit.AmountInMinimalUnit == null)
                        _limit.AmountInMinimalUnit = am;
                    // The currency is replaced only when its ID differs or the current one is null
                    // or Empty; when CurCode is null it is forced to Empty.
                    if (CurCode != null)
                    {
                        // если значение валюты пустое, то тоже обовляем
                        if (_limit.Currency != null && _limit.Currency != RCurrency.Empty)
                        {
                            if (_limit.Currency.ID != CurCode.Value)
                                _limit.Currency = cur;
                        }
                        else
                            _limit.Currency = cur;
                    }
                    else
                        _limit.Currency = RCurrency.Empty;
                }
                _limit.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_limit_PropertyChanged);
                return _limit;
            }
            set
            {
                // Assigning another RSum moves the handler from the old instance to the new one
                // and copies its values into Amount and CurCode; assigning null clears both.
                if (_limit != value)
                {
                    if (_limit != null)
                        _limit.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_limit_PropertyChanged);
                    _limit = value;
                    if (_limit != null)
                        _limit.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_limit_PropertyChanged);

                    if (_limit == null)
                    {
                        Amount = null;
                        CurCode = null;
                    }
                    else
                    {
                        Amount = _limit.AmountInMinimalUnit;
                        // A null or Empty currency is stored as a null CurCode, mirroring how the
                        // getter turns a null CurCode into RCurrency.Empty.
                        if (_limit.Currency != null && _limit.Currency != RCurrency.Empty)
                            CurCode = _limit.Currency.ID;
                        else
                            CurCode = null;
                    }

                }
            }
        }
        /// <summary>
        /// Pushes edits made on the RSum, such as in a grid cell, back into the stored Amount and
        /// CurCode; other property names are ignored.
        /// </summary>
        private void _limit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RSum sender_ = sender as RSum;
            if (sender_ == null) return;
            switch (e.PropertyName)
            {
                case "Currency":
                    if (sender_.Currency != null && sender_.Currency != RCurrency.Empty)
                        CurCode = sender_.Currency.ID;
                    else
                        CurCode = null;
                    break;
                case "Amount":
                    // The Amount event is answered by reading AmountInMinimalUnit, the same value
                    // the Limit getter writes into the RSum from Amount.
                    Amount = sender_.AmountInMinimalUnit;
                    break;
            }
        }
        /// <summary>
        /// FLLA Сумма лимита
        /// </summary>
        [RSavedProperty("B56FLLA")]
        protected decimal? Amount
        {
            get
            {
                CheckLoad();
                return _amount;
            }
            set
            {
                // Changing Amount, like CurCode, also notifies Limit, so a bound grid re-reads it
                // and the getter copies the new values into the RSum.
                if (_amount != value)
                {
                    _amount = value;
                    NotifyPropertyChanged(() => Amount);
                    NotifyPropertyChanged(() => Limit);
                }
            }
        }

        /// <summary>
        /// FLLC Код валюты лимита
        /// </summary>
        [RSavedProperty("B56FLLC")]
        protected decimal? CurCode
        {
            get
            {
                CheckLoad();
                return _сurCode;
            }
            set
            {
                if (_сurCode != value)
                {
                    _сurCode = value;
                    NotifyPropertyChanged(() => CurCode);
                    NotifyPropertyChanged(() => Limit);
                }
            }
        }
        /// <summary>
        ///Признак лимитированности
        /// </summary>
        public bool IsLimit
        {
            get
            {
                // The getter ignores the stored flag and recomputes it: a limit counts as set only
                // when both Amount and CurCode are non-null, and the field is refreshed to that
                // result.
                _isLimit = Amount != null && CurCode != null;
                return _isLimit;
            }
            set
            {
                // Example: with Amount 500 and a currency set, setting false stores 500 and that
                // currency in the _last fields and clears both. Setting true later restores 500
                // and the same currency; without an earlier switch-off it restores 0 and the
                // resident currency.
                if (_isLimit != value)
                {
                    _isLimit = value;
                    if (_isLimit)
                    {
                        Amount = _lastAmount;
                        CurCode = _lastCurCode;
                    }
                    else
                    {
                        if (Amount != null)
                            _lastAmount = (decimal)Amount;
                        if (CurCode != null)
                            _lastCurCode = (decimal)CurCode;
                        Amount = null;
                        CurCode = null;
                    }
                    NotifyPropertyChanged(() => IsLimit);
                }
            }
        }

        /// <summary>
        /// код категории торговой сети
        /// </summary>
        [RValidateProperty]
        public RFirmCategory Category
        {
            get
            {
                // The category is resolved from _categoryId through CallFactory only when nothing
                // is cached or the cached ID differs; a null ID drops the cache.
                if (_categoryId != null)
                {
                    if (_category == null || _category.ID != (decimal)_categoryId)
                        _category = CallFactory(_categoryId.Value, 0L, typeof(RFirmCategory)) as RFirmCategory;
                }
                else
                    _category = null;

                return _category;
            }
            set
            {
                if (_category != value)
                {
                    _category = value;
                    if (_category == null)
                        CategoryID = null;
                    else
                    {
                        // CategoryID receives the category's object ID, whereas VirtSave later
                        // sends the category's Code; VirtLoad links the two through the C70 join.
                        CategoryID = _category.ID;
                        //стандартный лимит для категории торговой сети при выставлении значения и не ограничен
                        if (_category.FloorLimitGroup != null)
                            if (_category.FloorLimitGroup.StandartLimit != null)
                                if (IsLimit)
                                {
                                    Amount = _category.FloorLimitGroup.StandartLimit.AmountInMinimalUnit;
                                    CurCode = _category.FloorLimitGroup.StandartLimit.Currency.ID;
                                }
                                else
                                {
                                    _lastAmount = _category.FloorLimitGroup.StandartLimit.AmountInMinimalUnit == null
                                        ? 0
                                        : (decimal)_category.FloorLimitGroup.StandartLimit.AmountInMinimalUnit;
                                    _lastCurCode = _category.FloorLimitGroup.StandartLimit.Currency.ID;
                                }
                    }
                }
            }
        }

        /// <summary>
        /// Holds the C70 object ID rather than the P026 code; VirtLoad fills it from C70OBID of the
        /// joined row.
        /// </summary>
        [RSavedProperty("B56P026")]
        protected decimal? CategoryID
        {
            get
            {
                CheckLoad();
                return _categoryId;
            }
            set
            {
                if (_categoryId != value)
                {
                    _categoryId = value;
                    NotifyPropertyChanged(() => CategoryID);
                    NotifyPropertyChanged(() => Category);
                }
            }
        }

        #region /*---IRObject_Members---*/

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // The object must already carry FirmCode and PaySystem, because they form the query
            // key.
            decimal nMrbr = FirmCode;
            string sPsfl = PaySystem;

            // The left join on pay system and P026 brings the matching C70 row along, so C70OBID
            // yields the category ID. A limit whose code has no C70 row loads with a null
            // category.
            string sSql = "select B56.*, C70.* from B56 left join c70 on B56PSFL=c70psfl and B56P026=c70P026 " +
						  "WHERE B56MRBR = :nMRBR AND " +
						  "B56PSFL= :sPSFL";

            RBaseCommand cmd = new RBaseCommand(sSql);
            cmd.Parameters.Add("nMRBR", nMrbr);
            cmd.Parameters.Add("sPSFL", sPsfl);

            using (IRDataReader reader = pConnection.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                // Only the first row is read; with no row the object's values stay unchanged.
                if (reader.Read())
                {
                    Load(reader);
                }
            }
        }

        /// <summary>
        /// Fills the stored properties from one joined row through their setters, so each change
        /// raises notifications.
        /// </summary>
        protected override void VirtLoad(IDataRecord rec)
        {
            //nMRBR Код филиала
            FirmCode = Convert.ToDecimal(rec["B56MRBR"]);

            //sPSFL Код ПС
            PaySystem = Convert.ToString(rec["B56PSFL"]);

            //nFLLA		NUMBER (13,2)	0		0				Сумма лимита
            Amount = _getDecimalNullable(rec["B56FLLA"]);

            //nFLLC		NUMBER (13)		0		0				Код валюты лимита
            CurCode = _getDecimalNullable(rec["B56FLLC"]);

            //nP026         Код стандарта
            //изменил на тип decimal
            CategoryID = _getDecimalNullable(rec["C70OBID"]);

            SavedPropColl.SetDinProp(this);
        }

        /// <summary>
        /// Returns null for null or for any value Convert.ToDecimal rejects. A database NULL
        /// (DBNull) throws InvalidCastException there and so also ends as null; for example 12.5
        /// gives 12.5m and DBNull gives null.
        /// </summary>
        private decimal? _getDecimalNullable(object val)
        {
            decimal? res = null;
            if (val != null)
            {
                try
                {
                    res = Convert.ToDecimal(val);
                }
                catch (System.Exception)
                {
                    res = null;
                }
            }
            return res;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {            
			// Only new or changed limits reach the service; otherwise nothing is written.
			if (New || Changed)
			{
                // The service receives the category's P026 Code rather than CategoryID, along with
                // the New flag as p_bNew.
                RSaveSpecLimit service = new RSaveSpecLimit(FirmCode, PaySystem, Amount, CurCode, Category.Code, New);
			    //сохранили, aка передали сейву, чтобы он сохранил
			    service.Execute(pConnection);
				
			    SavedPropColl.SetDinProp(this);
			}
        }


        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Deletion uses only the key pair of firm code and pay system.
            RDeleteSpecLimit service = new RDeleteSpecLimit(FirmCode, PaySystem);
            service.Execute(provider);
        }

        public override bool Equals(object obj)
        {
            bool equals = false;

            if (obj != null && this.GetType() == obj.GetType())
            {
                RSpecLimit inObj = obj as RSpecLimit;
                // Two limits are equal when they have the same runtime type, FirmCode and
                // PaySystem; the object ID plays no part.
                if (this.FirmCode.Equals(inObj.FirmCode) && this.PaySystem.Equals(inObj.PaySystem))
                    equals = true;
                else
                    equals = false;
            }
            return equals;
        }

        /// <summary>
        /// Проверка значений при установке
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        /// <returns></returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Base checks run first; this override only adds the rule that Category must not be
            // null, reported as an error on the MCC field.
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "Category":
                    if (propValue == null)
                    {
                        RError err = new RError("TEXT", "Поле 'MCC' обязательно к заполнению!");
                        errors.Add(err);
                    }
                    break;

                default:
                    break;
            }
            return errors;
        }
		#endregion

        /// <summary>
        /// Специальный сервис для заведения детализированного лимита
        /// </summary>
        [RServiceName("DIVISION.SaveSpecLimit", AutoAddErrorParam = true)]
        private class RSaveSpecLimit : RExecServiceAdapter
        {
            /// <summary>
            /// Copies this limit's values onto properties whose RServiceProperty names are the
            /// procedure parameters; CACG carries the firm code as p_nMRBR.
            /// </summary>
            public RSaveSpecLimit(decimal FirmCode, string PaySystem, decimal? Amount, decimal? CurCode, int? CategoryCode, bool New)
            {
                CACG = FirmCode;
                PSFL = PaySystem;
                FLLA = Amount;
                FLLC = CurCode;
                P026 = CategoryCode;
                this.New = New;
            }

            /// <summary>
            /// FirmCode Код фирмы
            /// </summary>
            [RServiceProperty("p_nMRBR")]
            public decimal CACG { get; set; }

            /// <summary>
            /// PaySystem код ПС
            /// </summary>
            [RServiceProperty("p_sPSFL")]
            public string PSFL { get; set; }

            /// <summary>
            /// Сумма лимита
            /// </summary>
            [RServiceProperty("p_nFLLA")]
            public decimal? FLLA { get; set; }

            /// <summary>
            /// Код валюты лимита
            /// </summary>
            [RServiceProperty("p_nFLLC")]
            public decimal? FLLC { get; set; }

            /// <summary>
            /// код категории торговой сети
            /// </summary>
            [RServiceProperty("p_nP026")]
            public int? P026 { get; set; }

            /// <summary>
            /// Новый объект
            /// </summary>
            [RServiceProperty("p_bNew")]
            public bool New { get; set; }
        }

        /// <summary>
        /// Adapter for DIVISION.DeleteSpecLimit; it sends only the firm code as p_nMRBR and the pay
        /// system as p_sPSFL.
        /// </summary>
        [RServiceName("DIVISION.DeleteSpecLimit", AutoAddErrorParam = true)]
        private class RDeleteSpecLimit : RExecServiceAdapter
        {
            public RDeleteSpecLimit(decimal FirmCode, string PaySystem)
            {
                CACG = FirmCode;
                PSFL = PaySystem;
            }

            /// <summary>
            /// FirmCode Код фирмы
            /// </summary>
            [RServiceProperty("p_nMRBR")]
            public decimal CACG { get; set; }

            /// <summary>
            /// PaySystem код ПС
            /// </summary>
            [RServiceProperty("p_sPSFL")]
            public string PSFL { get; set; }
        }
    }
}
