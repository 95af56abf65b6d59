/*
 * Represents one KLADR/FIAS address dictionary record and moves its data onto RAddress objects.
 * VirtLoad fills the private fields straight from a data record whose columns match those named in
 * the class and property attributes. Every public getter calls CheckLoad before returning its
 * field. GetByAddress and GetByCode run the search services from the Services namespace on a
 * provider taken from the shared pool. Those services return a record built from the found ID
 * alone, so reading its other properties goes through CheckLoad. GetAndSetForAddress joins a
 * search with SetForAddress, which copies region, area, city, settlement, street, postcode, OKATO
 * and KLADR code onto the address.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Address.KLADR.Services;
using QUARATOR.Collection;

namespace QUARATOR.Business.Address.KLADR
{
    ///<summary>Адрес по КЛАДР/ФИАС</summary>
    [RLoadProcedureAttribute("KLADR.GetByID_CRS", AutoAddErrorParam = false)]
    [RSavedClassPropertyAttribute("p_OBID", "ID",
    LoadOraType = DbParameterType.ptNumber, LoadDirection = ParameterDirection.Input,
    SavedOraType = DbParameterType.ptNumber, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassPropertyAttribute("FULL_NAME", "", "Name")]
    [RSavedClassPropertyAttribute("OBTP", "", "TypeID")]
    public class RAddressKLADR : RObject, IAddressDictionaryRecord
    {
        /// <summary>
        /// Each of the five address levels pairs a name with a type, matching the name and *_TYPE
        /// columns. VirtLoad replaces all five with new objects, while the setters accept any value
        /// as given.
        /// </summary>
        private RAddressField region = null;
        private RAddressField area = null;
        private RAddressField city = null;
        private RAddressField populationAggregate = null;
        private RAddressField street = null;
        /// <summary>
        /// For these string codes the getters turn null into an empty string and store it back, so
        /// the field stays non-null after its first read.
        /// </summary>
        private string houses = null;
        private string codeOKATO = null;
        private string postIndex = null;
        private string codeKLADR = null;
        /// <summary>
        /// Kept exactly as loaded. The ActualFlag getter maps blank values to "00", and Level
        /// parses LevelFlag as a number.
        /// </summary>
        private string actualFlag = null;
        private string levelFlag = null;
        private string codeIMNS = null;
        private string codeGroupIMNS = null;

        #region -- Конструктор --
        /// <summary>Создается экземпляр класса с заданным объектным идентификатором</summary>
        /// <param name="iD">Объектный идентификатор</param>
        public RAddressKLADR(decimal iD) : base(iD) { }
        /// <summary>Создается экземпляр класса</summary>
        public RAddressKLADR() { }
        #endregion

        #region -- Свойства --
        /// <summary>Регион</summary>
        [RSavedPropertyAttribute("REGION", "", "Name")]
        [RSavedPropertyAttribute("REGION_TYPE", "", "Type")]
        public RAddressField Region
        {
            get
            {
                // Each stored property calls CheckLoad before reading its backing field. The
                // setters skip it and raise PropertyChanged instead.
                CheckLoad();
                return region;
            }
            set
            {
                region = value;
                NotifyPropertyChanged("Region");
            }
        }

        /// <summary>Район</summary>
        [RSavedPropertyAttribute("AREA", "", "Name")]
        [RSavedPropertyAttribute("AREA_TYPE", "", "Type")]
        public RAddressField Area
        {
            get
            {
                CheckLoad();
                return area;
            }
            set
            {
                area = value;
                NotifyPropertyChanged("Area");
            }
        }

        /// <summary>Город</summary>
        [RSavedPropertyAttribute("CITY", "", "Name")]
        [RSavedPropertyAttribute("CITY_TYPE", "", "Type")]
        public RAddressField City
        {
            get
            {
                CheckLoad();
                return city;
            }
            set
            {
                city = value;
                NotifyPropertyChanged("City");
            }
        }

        /// <summary>Населенный пункт</summary>
        [RSavedPropertyAttribute("POINT", "", "Name")]
        [RSavedPropertyAttribute("POINT_TYPE", "", "Type")]
        public RAddressField PopulationAggregate
        {
            get
            {
                CheckLoad();
                return populationAggregate;
            }
            set
            {
                populationAggregate = value;
                NotifyPropertyChanged("PopulationAggregate");
            }
        }

        /// <summary>Улица</summary>
        [RSavedPropertyAttribute("STREET", "", "Name")]
        [RSavedPropertyAttribute("STREET_TYPE", "", "Type")]
        public RAddressField Street
        {
            get
            {
                CheckLoad();
                return street;
            }
            set
            {
                street = value;
                NotifyPropertyChanged("Street");
            }
        }

        /// <summary>Номера домов, разделенные запятыми</summary>
        [RSavedPropertyAttribute("HOUSE")]
        public string Houses
        {
            get
            {
                CheckLoad();
                // Null becomes an empty string and is written back, so this getter never returns
                // null.
                if (houses == null) { houses = String.Empty; }
                return houses;
            }
            set
            {
                houses = value;
                NotifyPropertyChanged("Houses");
            }
        }

        /// <summary>Код ОКАТО</summary>
        [RSavedPropertyAttribute("OKATO")]
        public string CodeOKATO
        {
            get
            {
                CheckLoad();
                if (codeOKATO == null) { codeOKATO = String.Empty; }
                return codeOKATO;
            }
            set
            {
                codeOKATO = value;
                NotifyPropertyChanged("CodeOKATO");
            }
        }

        /// <summary>Почтовый индекс</summary>
        [RSavedPropertyAttribute("POST")]
        public string PostIndex
        {
            get
            {
                CheckLoad();
                // SetForAddress copies this value, so the address receives an empty string rather
                // than null when the column had no value.
                if (postIndex == null) { postIndex = String.Empty; }
                return postIndex;
            }
            set
            {
                postIndex = value;
                NotifyPropertyChanged("PostIndex");
            }
        }

        /// <summary>Код КЛАДР</summary>
        [RSavedPropertyAttribute("CODE")]
        public string CodeKLADR
        {
            get
            {
                CheckLoad();
                if (codeKLADR == null) { codeKLADR = String.Empty; }
                return codeKLADR;
            }
            set
            {
                codeKLADR = value;
                NotifyPropertyChanged("CodeKLADR");
            }
        }

        /// <summary>Флаг актальности</summary>
        [RSavedPropertyAttribute("ACTUAL")]
        private string ActualFlag
        {
            get
            {
                CheckLoad();
                // Null, empty and a two-space value all count as "00", and the normalised value is
                // stored back. For example, a loaded "  " becomes "00" so IsActual returns true,
                // while "01" leaves IsActual false.
                if (actualFlag == null || actualFlag == String.Empty || actualFlag == "  ") { actualFlag = "00"; }
                return actualFlag;
            }
            set
            {
                actualFlag = value;
                NotifyPropertyChanged("ActualFlag");
                // IsActual is derived from this flag, so its change is announced as well.
                NotifyPropertyChanged("IsActual");
            }
        }

        /// <summary>Флаг актальности равен 00</summary>
        public bool IsActual
        {
            get
            {
                // Goes through the private ActualFlag getter, so CheckLoad and the blank-to-"00"
                // rule apply here too.
                return ActualFlag == "00";
            }
        }

        /// <summary>Флаг уровня записи</summary>
        [RSavedPropertyAttribute("LEVL")]
        private string LevelFlag
        {
            get
            {
                CheckLoad();

                return levelFlag;
            }
            set
            {
                levelFlag = value;
                NotifyPropertyChanged("LevelFlag");
                // Level is derived from this flag, so its change is announced alongside.
                NotifyPropertyChanged("Level");
            }
        }

        /// <summary>Уровень записи по КЛАДР/ФИАС</summary>
        public KLADRLevelTypes Level
        {
            get
            {
                // The flag text is parsed as a decimal and cast to the enum; for example, a loaded
                // "3" yields (KLADRLevelTypes)3. Unlike the other string getters, LevelFlag gets
                // no default value before parsing.
                return (KLADRLevelTypes)Decimal.Parse(LevelFlag);
            }
        }

        /// <summary>Код ИМНС</summary>
        [RSavedPropertyAttribute("TAX_INSPECTION_CODE")]
        public string CodeIMNS
        {
            get
            {
                CheckLoad();
                if (codeIMNS == null) { codeIMNS = String.Empty; }
                return codeIMNS;
            }
            set
            {
                codeIMNS = value;
                NotifyPropertyChanged("CodeIMNS");
            }
        }

        /// <summary>Код группы ИМНС</summary>
        [RSavedPropertyAttribute("IMNS_CODE")]
        private string CodeGroupIMNS
        {
            get
            {
                CheckLoad();
                if (codeGroupIMNS == null) { codeGroupIMNS = String.Empty; }
                return codeGroupIMNS;
            }
            set
            {
                codeGroupIMNS = value;
                NotifyPropertyChanged("CodeGroupIMNS");
            }
        }
        #endregion

        #region -- Процедуры сохранения и загрузки --
        /// <summary>Виртуальная функция загрузки</summary>
        /// <param name="rec">Загружаемая запись</param>
        protected override void VirtLoad(IDataRecord rec)
        {
            // OBID and OBTP become the object's ID and type ID. The address values below go
            // straight into backing fields, bypassing the setters, so loading them raises no
            // property-change notifications.
            SetID(Convert.ToUInt64(rec["OBID"]));
            SetTypeID(Convert.ToInt64(rec["OBTP"]));
            Name = Convert.ToString(rec["FULL_NAME"]);
            // Each level is rebuilt from its name column and its *_TYPE column, so after a load
            // none of the five level fields is null.
            region = new RAddressField(Convert.ToString(rec["REGION"]), Convert.ToString(rec["REGION_TYPE"]));
            area = new RAddressField(Convert.ToString(rec["AREA"]), Convert.ToString(rec["AREA_TYPE"]));
            city = new RAddressField(Convert.ToString(rec["CITY"]), Convert.ToString(rec["CITY_TYPE"]));
            populationAggregate = new RAddressField(Convert.ToString(rec["POINT"]), Convert.ToString(rec["POINT_TYPE"]));
            street = new RAddressField(Convert.ToString(rec["STREET"]), Convert.ToString(rec["STREET_TYPE"]));
            houses = Convert.ToString(rec["HOUSE"]);
            codeOKATO = Convert.ToString(rec["OKATO"]);
            postIndex = Convert.ToString(rec["POST"]);
            codeKLADR = Convert.ToString(rec["CODE"]);
            // Stored without normalisation; the ActualFlag getter applies its blank-to-"00" rule
            // when the value is read.
            actualFlag = Convert.ToString(rec["ACTUAL"]);
            levelFlag = Convert.ToString(rec["LEVL"]);
            codeIMNS = Convert.ToString(rec["TAX_INSPECTION_CODE"]);
            codeGroupIMNS = Convert.ToString(rec["IMNS_CODE"]);
        }

        /// <summary>Устанавливает по объекту адреса значения полям идентифицирующим его местоположение</summary>
        /// <param name="address">Объект адреса</param>
        public void SetForAddress(RAddress address)
        {
            // Each level object of the address is handed the matching property of this record
            // through its Clone method. Reading each property runs CheckLoad first.
            address.Region.Clone(Region);
            address.Area.Clone(Area);
            address.City.Clone(City);
            address.PopulationAggregate.Clone(PopulationAggregate);
            address.Street.Clone(Street);
            // Only postcode, OKATO and KLADR code are taken over as strings. House numbers, flags
            // and tax inspection codes are not copied to the address.
            address.PostCode = PostIndex;
            address.OKATO = CodeOKATO;
            address.CLADR = CodeKLADR;
        }

        /// <summary>Ищет соответствующая адресу запись в КЛАДР/ФИАС</summary>
        /// <param name="address">объект адреса</param>
        /// <returns>Запись в справочнике КЛАДР/ФИАС</returns>
        public static RAddressKLADR GetByAddress(RAddress address)
        {
            // The service reads region, area, city, settlement and street names and types from the
            // address, plus house, building and structure. With a null address it sends empty
            // strings.
            RGetKLADRByAddressParametersService service = new RGetKLADRByAddressParametersService(address);
            // The pooled provider is disposed by the using block right after Execute. FindResult
            // is still valid afterwards because the service's ID setter has already built the
            // result or set it to null.
            using (IRSaveProvider province = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                service.Execute(province);
            }
            // Null when the returned ID is missing or not above zero; otherwise a new record
            // holding only that ID.
            return service.FindResult;
        }

        ///<summary>Базовыми параметрами находит в справочнике по КЛАДР / ФИАС и устанавливает длы адреса значения всех необходимых полей</summary>
        /// <param name="address">Объект адреса</param>
        public static void GetAndSetForAddress(RAddress address)
        {
            RAddressKLADR finded = GetByAddress(address);
            if (finded != null)
            {
                finded.SetForAddress(address);
            }
            else
            {
                // On a miss only CLADR is cleared; the other address fields keep the values the
                // search was based on.
                address.CLADR = String.Empty;
            }
        }

        /// <summary>Ищет запись в справочнике по КЛАДР / ФИАС по ее коду</summary>
        /// <param name="code">Код КЛАДР / ФИАС</param>
        /// <returns>Найденная запись или null</returns>
        public static RAddressKLADR GetByCode(string code)
        {
            // Same pattern as GetByAddress, with the code sent as p_CODE. The service's Code
            // getter turns a null code into an empty string before sending.
            RGetKLADRByCodeService service = new RGetKLADRByCodeService(code);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                service.Execute(provider);
            }
            return service.FindResult;
        }
        #endregion

        #region -- Интерфейсные реализации --
        /// <summary>
        /// The explicit interface members forward to the public properties, so they share the same
        /// CheckLoad step and backing fields.
        /// </summary>
        IAddressField IAddressDictionaryRecord.Region
        {
            get
            {
                return this.Region;
            }
        }

        IAddressField IAddressDictionaryRecord.Area
        {
            get
            {
                return this.Area;
            }
        }

        IAddressField IAddressDictionaryRecord.City
        {
            get
            {
                return this.City;
            }
        }

        IAddressField IAddressDictionaryRecord.PopulationAggregate
        {
            get
            {
                return this.PopulationAggregate;
            }
        }

        /// <summary>
        /// This record has no planning-structure level, so Plan always returns null. Unlike the
        /// other interface members, it is public rather than explicit.
        /// </summary>
        public IAddressField Plan
        {
            get { return null; }
        }

        IAddressField IAddressDictionaryRecord.Street
        {
            get
            {
                return this.Street;
            }
        }

        /// <summary>
        /// The interface's Code maps to the KLADR code, so it inherits that getter's empty-string
        /// default for null.
        /// </summary>
        string IAddressDictionaryRecord.Code
        {
            get
            {
                return this.CodeKLADR;
            }
        }
        #endregion

    }

    /// <summary>Коллекция записей в справочнике адресов по КЛАДР / ФИАС</summary>
    [RReadCollectionAttribute("EMPTY", ColID = "OBID")]
    public class RAddressKLADRCollection : RObjectCollection<RAddressKLADR>
    {
        ///<summary>Создается экземпляр коллекции</summary>
        public RAddressKLADRCollection() { }
    }

}
