/*
 * Represents one merchant network category row of table C70. It is loaded and saved through the
 * DIVISION stored procedures named in the class attributes, or loaded directly by pay system and
 * category code. Code, PaySystem, FloorLimitGroupCode and SpecCode are stored fields: their
 * getters call CheckLoad, and their setters raise change notifications only when the value really
 * changes. FloorLimitGroup is not stored. It is a cached RFloorLimitGroup rebuilt from
 * FloorLimitGroupCode and PaySystem, which is why changing either of those also notifies
 * FloorLimitGroup.
 */
using System;
using System.Data;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Категория торговой сети
    /// </summary>
    [RSavedProcedure("DIVISION.SaveFirmCategory", ThisOnly = true)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RLoadProcedure("DIVISION.GetFirmCategory", ThisOnly = true)]
    [RSavedClassProperty("C70CABN", "p_sCABN", "Name")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    public class RFirmCategory : RObject
    {
        public RFirmCategory()
            : base()
        {
        }

        public RFirmCategory(decimal id)
            : base(id)
        {
        }


        /// <summary>
        /// Инициализация класса - установка принадлежности к типу
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.SetTypeID(1163L);
        }

        private int? _code; //P026	NUMBER(06)	Код TCC (категории торговой сети)
        [RValidateProperty]
        [RSavedProperty("C70P026", "p_nP026")]
        public int? Code
        {
            get
            {
                CheckLoad();
                return _code;
            }
            set
            {
                if (_code != value)
                {
                    _code = value;
                    NotifyPropertyChanged(() => Code);
                }
            }
        }

        private RFloorLimitGroup _floorLimitGroup; //Группа флор лимитов
        private string _floorLimitGroupCode = string.Empty;
        [RSavedProperty("C70CACG", "p_sCACG")]
        [RValidateProperty]
        public string FloorLimitGroupCode
        {
            get
            {
                CheckLoad();
                return _floorLimitGroupCode;
            }
            set
            {
                if (_floorLimitGroupCode != value)
                {
                    // FloorLimitGroup is derived from this code, so anything watching it is told
                    // to re-read it; the getter then reloads because the cached group's GroupCode
                    // no longer matches.
                    _floorLimitGroupCode = value;
                    NotifyPropertyChanged(() => FloorLimitGroupCode);
                    NotifyPropertyChanged(() => FloorLimitGroup);
                }
            }
        }

        [RValidateProperty]
        public RFloorLimitGroup FloorLimitGroup
        {
            get
            {
                // With either part of the key empty there is nothing to look up, so the cached
                // group is dropped and null is returned.
                if (string.IsNullOrEmpty(FloorLimitGroupCode) || String.IsNullOrEmpty(PaySystem))
                {
                    _floorLimitGroup = null;
                }
                else
                {
                    // A reload happens only when nothing is cached or the cached group has another
                    // code or pay system. For example, if PaySystem changes while
                    // FloorLimitGroupCode stays the same, the PaySystem comparison fails and a new
                    // group is built and loaded.
                    bool needReload = _floorLimitGroup == null ||
                        !_floorLimitGroup.GroupCode.Equals(FloorLimitGroupCode) || !_floorLimitGroup.PaySystem.Equals(PaySystem);

                    if (needReload)
                    {
                        _floorLimitGroup = new RFloorLimitGroup(FloorLimitGroupCode, PaySystem);
                        try
                        {
                            _floorLimitGroup.Load();
                        }
                        catch (RFloorLimitGroupNotFoundException)
                        {
                            // A missing group yields null instead of an exception; because the
                            // cache stays null, the next read tries the load again.
                            _floorLimitGroup = null;
                        }
                    }
                    
                }

                return _floorLimitGroup;
            }
            set
            {
                // The setter copies only the group's GroupCode into FloorLimitGroupCode and leaves
                // PaySystem unchanged. If the assigned group carries another pay system, the next
                // get replaces it with the group loaded for the current PaySystem.
                if (_floorLimitGroup == null || !_floorLimitGroup.Equals(value))
                {
                    _floorLimitGroup = value;
                    if (_floorLimitGroup != null)
                    {
                        FloorLimitGroupCode = _floorLimitGroup.GroupCode;
                    }
                    else
                    {
                        FloorLimitGroupCode = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Невозможно отследить что минимальный и максимальный
        /// лимит по умолчанию для категории торговой сети поменялись
        /// поэтому будем релоадить при необходимости
        /// </summary>
        public void RefreshFloorLimitGroup()
        {
            // Clearing the cache makes the next FloorLimitGroup read build and load the group
            // again, so limit values changed elsewhere are picked up.
            _floorLimitGroup = null;
            NotifyPropertyChanged(() => FloorLimitGroup);
        }
        private string _paySystem = string.Empty;
        /// <summary>
        /// Код ПС
        /// </summary>
        [RSavedProperty("C70PSFL", "p_sPSFL")]
        [RValidateProperty]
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
                    // As with FloorLimitGroupCode, the pay system is part of the group's key, so
                    // FloorLimitGroup is notified as well.
                    NotifyPropertyChanged(() => FloorLimitGroup);
                }
            }
        }

        //Пока в списке не обнаружили таблицы справочника, в котором эти значения, поступило предложение FirmType делать decimal
        private decimal? _specCode;
        /// <summary>
        /// Пояснение "MCC - Merchant Category Code Код Стандарта ..." сомнительно, поэтому оставлено описание старую c70chtp
        /// </summary>
        [RSavedProperty("C70CHTP", "p_nCHTP")]
        public decimal? SpecCode
        {
            get
            {
                CheckLoad();
                return _specCode;
            }
            set
            {
                if (_specCode != value)
                {
                    _specCode = value;
                    NotifyPropertyChanged(() => SpecCode);
                }
            }
        }

        public override bool Equals(object obj)
        {
            bool equals = false;

            if (obj != null && this.GetType() == obj.GetType())
            {
                RFirmCategory inObj = obj as RFirmCategory;
                // Equality is by ID and holds only for saved objects: if either side is New the
                // result is false, so an unsaved category is not equal even to itself.
                if (this.ID.Equals(inObj.ID) && (!this.New && !inObj.New))
                    equals = true;
                else
                    equals = false;
            }
            return equals;
        }

        /// <summary>
        /// Загрузка по бизн ключу. Кинет RMerchantCategoryCodeNotFound если ничего нет
        /// </summary>
        public void Load(string paySystemCode, int merchantCategoryCode)
        {
            // Looks up by business key, the pay system code plus the P026 category code, not by
            // object ID.
            string sql = "select * from C70 where C70PSFL = :sPSFL and C70P026 = :nP026";
            RBaseCommand cmd = new RBaseCommand(sql);
            cmd.Parameters.Add("sPSFL", paySystemCode);
            cmd.Parameters.Add("nP026", merchantCategoryCode);

            using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IRDataReader reader = prov.ExecuteReader(cmd.SQL, cmd.Parameters))
                {
                    // The whole result is fetched into a DataTable; only its first row fills this
                    // object, through the record-based Load.
                    System.Data.DataTable dataTable = reader.FetchInDataTable(int.MaxValue);
                    using (DataTableReader inReader = new DataTableReader(dataTable))
                    {
                        if (inReader.Read())
                        {
                            Load(inReader);
                        }
                        else
                        {
                            // No matching row is reported as RMerchantCategoryCodeNotFound, and
                            // the object's fields are left as they were.
                            throw new RMerchantCategoryCodeNotFound(paySystemCode, merchantCategoryCode);
                        }
                    }
                    
                }
                
            }
        }
    }
}
