using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Address.KLADR.Services
{
    #region -- Сервис выполняющий поиск записи в справочнике по КЛАДР / ФИАС по базовым и дополнительным параметрам --
    /// <summary>Сервис выполняющий поиск записи в справочнике по КЛАДР / ФИАС по базовым и дополнительным параметрам</summary>
    [RServiceNameAttribute("KLADR.GetByAddressParam", AutoAddErrorParam = false)]
    internal class RGetKLADRByAddressParametersService : RExecServiceAdapter
    {
        private RAddress address;
        private RAddressKLADR findResult;
        private Decimal? iD;

        #region -- Конструкторы --
        /// <summary>Создается объект сервиса</summary>
        public RGetKLADRByAddressParametersService() { }

        /// <summary>Создается объект сервиса с заданным объектом адреса</summary>
        /// <param name="address">Объект адреса</param>
        public RGetKLADRByAddressParametersService(RAddress address) : this() { Address = address; }
        #endregion

        #region -- Общественные Свойства --
        /// <summary>Объекта адреса</summary>
        [RNonServicePropertyAttribute]
        public RAddress Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        /// <summary>Результат поиска в справочнике по КЛАДР / ФИАС</summary>
        [RNonServicePropertyAttribute]
        public RAddressKLADR FindResult
        {
            get{ return this.findResult; }
            set{ this.findResult = value; }
        }
        #endregion

        #region -- Свойства сервиса --
        /// <summary>Название Региона</summary>
        [RServicePropertyAttribute("P_RGNM")]
        private string RegionName
        {
            get
            {
                // A null address sends an empty string, but a non-null address with a null Region
                // part throws here; the same holds for each part below.
                return Address != null ? Address.Region.Name : String.Empty;
            }
        }

        /// <summary>Тип Региона</summary>
        [RServicePropertyAttribute("P_TRNM")]
        private string RegionType
        {
            get
            {
                return Address != null ? Address.Region.Type : String.Empty;
            }
        }

        /// <summary>Название Района</summary>
        [RServicePropertyAttribute("P_AREA")]
        private string AreaName
        {
            get
            {
                return Address != null ? Address.Area.Name : String.Empty;
            }
        }

        /// <summary>Тип Района</summary>
        [RServicePropertyAttribute("P_TARE")]
        private string AreaType
        {
            get
            {
                return Address != null ? Address.Area.Type : String.Empty;
            }
        }

        /// <summary>Название Города</summary>
        [RServicePropertyAttribute("P_CITY")]
        private string CityName
        {
            get
            {
                return Address != null ? Address.City.Name : String.Empty;
            }
        }

        /// <summary>Тип Города</summary>
        [RServicePropertyAttribute("P_TCIT")]
        private string CityType
        {
            get
            {
                return Address != null ? Address.City.Type : String.Empty;
            }
        }

        /// <summary>Название Населенного Пункта</summary>
        [RServicePropertyAttribute("P_PNNM")]
        private string PopulationAggregateName
        {
            get
            {
                return Address != null ? Address.PopulationAggregate.Name : String.Empty;
            }
        }

        /// <summary>Тип Населенного Пункта</summary>
        [RServicePropertyAttribute("P_PNTP")]
        private string PopulationAggregateType
        {
            get
            {
                return Address != null ? Address.PopulationAggregate.Type : String.Empty;
            }
        }

        /// <summary>Название Улицы</summary>
        [RServicePropertyAttribute("P_STNM")]
        private string StreetName
        {
            get
            {
                return Address != null ? Address.Street.Name : String.Empty;
            }
        }

        /// <summary>Тип Улицы</summary>
        [RServicePropertyAttribute("P_STTP")]
        private string StreetType
        {
            get
            {
                return Address != null ? Address.Street.Type : String.Empty;
            }
        }

        /// <summary>Номер Дома</summary>
        [RServicePropertyAttribute("P_HOUS")]
        private string House
        {
            get
            {
                return Address != null ? Address.House : String.Empty;
            }
        }

        /// <summary>Номер Корпуса</summary>
        [RServicePropertyAttribute("p_BLDN")]
        private string Building
        {
            get
            {
                return Address != null ? Address.Building : String.Empty;
            }
        }

        /// <summary>Номер Строения</summary>
        [RServicePropertyAttribute("p_COMP")]
        private string Structure
        {
            get
            {
                return Address != null ? Address.Structure : String.Empty;
            }
        }

        /// <summary>Объектный идентификатор записи в справочнике по КЛАДР / ФИАС</summary>
        [RServicePropertyAttribute("p_OBID", Direction=ParameterDirection.Output, OutDbType=DbParameterType.ptNumber)]
        public Decimal? ID
        {
            // The stored procedure writes the found identifier into this output parameter, and the
            // setter turns it into the result.
            get
            {
                return iD;
            }
            set
            {
                iD = value;
                // Only a positive identifier counts as found; null, zero or a negative value
                // clears the result.
                if (iD.HasValue && iD > 0)
                {
                    // The result is made only from the identifier; its fields load lazily on first
                    // property access.
                    findResult = new RAddressKLADR(iD.Value);
                }
                else
                {
                    findResult = null;
                }
            }
        }
        #endregion
    }
    #endregion

    #region -- Сервис выполняющий поиск записи в справочнике по КЛАДР / ФИАС по коду записи --
    /// <summary>Сервис выполняющий поиск записи в справочнике по КЛАДР / ФИАС по коду записи</summary>
    [RServiceNameAttribute("KLADR.GetIDByCode", AutoAddErrorParam = false)]
    internal class RGetKLADRByCodeService : RExecServiceAdapter
    {
        private string code;
        private Decimal? iD;
        private RAddressKLADR findResult;

        #region -- Конструкторы --
        /// <summary>Создается объект сервиса</summary>
        public RGetKLADRByCodeService() { }

        /// <summary>Создается объект сервиса с заданным кодом</summary>
        /// <param name="code">Код записи</param>
        public RGetKLADRByCodeService(string code) { Code = code; }
        #endregion

        #region -- Свойства сервиса --
        /// <summary>Код записи</summary>
        [RServicePropertyAttribute("p_CODE")]
        public string Code
        {
            get
            {
                // A null code is sent as an empty string, never as a database null.
                if (code == null) { code = String.Empty; }
                return code;
            }
            set
            {
                code = value;
            }
        }

        /// <summary>Объектный идентификатор записи в справочнике по КЛАДР / ФИАС</summary>
        [RServicePropertyAttribute("p_OBID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.ptNumber)]
        public Decimal? ID
        {
            get
            {
                return iD;
            }
            set
            {
                iD = value;
                // Same rule as the address search: only an identifier above zero gives a result.
                if (iD.HasValue && iD > 0)
                {
                    findResult = new RAddressKLADR(iD.Value);
                }
                else
                {
                    findResult = null;
                }
            }
        }
        #endregion

        #region -- Общественные Свойства --
        /// <summary>Результат поиска в справочнике по КЛАДР / ФИАС</summary>
        [RNonServicePropertyAttribute]
        public RAddressKLADR FindResult
        {
            get { return this.findResult; }
            set { this.findResult = value; }
        }
        #endregion
    }
    #endregion

    #region -- Адаптер выполняющий поиск записей в справочнике по КЛАДР/ФИАС на заданном уровне --
    /// <summary>
    /// Reads register entries of one level filtered by parent codes; the parameter names below must
    /// match the procedure.
    /// </summary>
    [RReadCollectionAttribute("KLADR.GetListByLevel_CRS")]
    public class RAddressKLADRServiceAdapter : RCollectionServiceAdapter
    {
        private string regionCode;
        private string areaCode;
        private string cityCode;
        private string pointCode;
        private string streetCode;
        private bool actualFlag;
        private KLADRLevelTypes levelFlag;

        #region -- Конструкторы --
        /// <summary>Создается объект сервиса</summary>
        public RAddressKLADRServiceAdapter() { }

        ///<summary>Создается объект сервиса</summary>
        /// <param name="regionCode">"0" или код КЛАДР / ФИАС региона для фильтрации входящих в регион</param>
        /// <param name="areaCode">"0" или код КЛАДР / ФИАС района для фильтрации входящих в район</param>
        /// <param name="cityCode">"0" или код КЛАДР / ФИАС города для фильтрации входящих в город</param>
        /// <param name="pointCode">"0" или код КЛАДР / ФИАС насленного пункта для фильтрации входящих в него</param>
        /// <param name="streetCode">"0" или код КЛАДР / ФИАС улицы для фильтрации входящих на нее</param>
        /// <param name="ActualFlag">Признак включения неактуальных записей</param>
        /// <param name="LevelFlag">Уровень для фильтрации записей в справочнике КЛАДР /ФИАС - Регион, Район, Город...</param>
        public RAddressKLADRServiceAdapter(string regionCode, string areaCode, string cityCode, string pointCode,
            string streetCode, bool ActualFlag, KLADRLevelTypes LevelFlag) : this()
        {
            RegionCode = regionCode;
            AreaCode = areaCode;
            CityCode = cityCode;
            PointCode = pointCode;
            StreetCode = streetCode;
            this.ActualFlag = ActualFlag;
            this.LevelFlag = LevelFlag;
        }
        #endregion

        #region -- Свойства сервиса --
        /// <summary>"0" или код КЛАДР / ФИАС региона для фильтрации входящих в регион</summary>
        [RServicePropertyAttribute("RegionCode")]
        public string RegionCode
        {
            get
            {
                // An empty or null parent code is sent as "0", which the adapter's own comments
                // describe as no filter on that level.
                if (String.IsNullOrEmpty(regionCode))
                {
                    regionCode = "0";
                }
                return regionCode;
            }
            set
            {
                regionCode = value;
            }
        }

        /// <summary>"0" или код КЛАДР / ФИАС района для фильтрации входящих в регион</summary>
        [RServicePropertyAttribute("AreaCode")]
        public string AreaCode
        {
            get
            {
                if (String.IsNullOrEmpty(areaCode))
                {
                    areaCode = "0";
                }
                return areaCode;
            }
            set
            {
                areaCode = value;
            }
        }

        /// <summary>"0" или код КЛАДР / ФИАС города для фильтрации входящих в город</summary>
        [RServicePropertyAttribute("CityCode")]
        public string CityCode
        {
            get
            {
                if (String.IsNullOrEmpty(cityCode))
                {
                    cityCode = "0";
                }
                return cityCode;
            }
            set
            {
                cityCode = value;
            }
        }

        /// <summary>"0" или код КЛАДР / ФИАС насленного пункта для фильтрации входящих в него</summary>
        [RServicePropertyAttribute("PointCode")]
        public string PointCode
        {
            get
            {
                if (String.IsNullOrEmpty(pointCode))
                {
                    pointCode = "0";
                }
                return pointCode;
            }
            set
            {
                pointCode = value;
            }
        }

        /// <summary>"0" или код КЛАДР / ФИАС улицы для фильтрации входящих на нее</summary>
        [RServicePropertyAttribute("StreetCode")]
        public string StreetCode
        {
            get
            {
                if (String.IsNullOrEmpty(streetCode))
                {
                    streetCode = "0";
                }
                return streetCode;
            }
            set
            {
                streetCode = value;
            }
        }

        /// <summary>Признак включения неактуальных записей</summary>
        [RNonServicePropertyAttribute]
        public bool ActualFlag
        {
            get
            {
                return this.actualFlag;
            }
            set
            {
                this.actualFlag = value;
            }
        }
        /// <summary>
        /// Sent as 1 or 0 because the procedure takes a number for this flag, not a bool.
        /// </summary>
        [RServicePropertyAttribute("OnlyActual")]
        private Int32 FinalActualFlag
        {
            get
            {
                return ActualFlag ? 1 : 0;
            }
        }

        /// <summary>Уровень для фильтрации записей в справочнике КЛАДР /ФИАС - Регион, Район, Город...</summary>
        [RNonServicePropertyAttribute]
        public KLADRLevelTypes LevelFlag
        {
            get
            {
                return this.levelFlag;
            }
            set
            {
                this.levelFlag = value;
            }
        }
        /// <summary>
        /// The level is sent as the enum's integer in text form, for example the value 3 is sent as
        /// "3".
        /// </summary>
        [RServicePropertyAttribute("Levl")]
        private String FinalLevelFlag
        {
            get
            {
                String result = Convert.ToString((int)LevelFlag);
                // Converting an int always gives digits, so this empty check never changes the
                // result.
                if (String.IsNullOrEmpty(result))
                {
                    result = String.Empty;
                }
                return result;
            }
        }
        #endregion
    }
    #endregion
}
