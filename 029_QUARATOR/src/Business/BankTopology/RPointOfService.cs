namespace QUARATOR.Business.BankTopology
{
    using QUARATOR.AddInfo;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.External_System;

    /// <summary>
    /// Объект бизнес-логики - Точка обслуживания.
    /// </summary>
    [RLoadProcedure("PROVIDER_SERVICES.Topology_GetPoint", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nOBID", null, "ID",
        LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.ntfLongInt)]
    [RSavedClassProperty("p_nOBTP", null, "TypeID",
        LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.ntfLongInt)]
    [RSavedClassProperty("j07name", null, "Name")]
    public class RPointOfService : RObject
    {
        /// <summary>
        /// Пустой объект.
        /// </summary>
        private static RPointOfService empty = null;

        /// <summary>
        /// Значение свойства <see cref="State" />.
        /// </summary>
        private EnumState enumState = EnumState.Undefined;

        /// <summary>
        /// Значение свойства <see cref="SequenceNumber" />.
        /// </summary>
        private decimal nSequenceNumber = 0;

        /// <summary>
        /// Значение свойства <see cref="MASK" />.
        /// </summary>
        private string sMASK = null;

        /// <summary>
        /// Значение свойства <see cref="Class" />.
        /// </summary>
        private EnumType enumType = EnumType.Undefined;

        /// <summary>
        /// Значение свойства <see cref="Code" />.
        /// </summary>
        private string sCode = null;

        /// <summary>
        /// Значение свойства <see cref="MBID" />.
        /// </summary>
        private decimal? nMBID;

        /// <summary>
        /// Значение свойства <see cref="MBST" />.
        /// </summary>
        private long? nMBST;

        /// <summary>
        /// Значение свойства <see cref="Owner" />.
        /// </summary>
        private RObject objOwner = null;

        /// <summary>
        /// Значение свойства <see cref="TopologyRootID" />.
        /// </summary>
        private decimal nROOT = 0;

        /// <summary>
        /// Значение свойства <see cref="TopologyRoot" />.
        /// </summary>
        private RPointOfService topologyRoot = null;

        /// <summary>
        /// Значение свойства <see cref="Addresses" />
        /// </summary>
        private QUARATOR.Business.Address.RAddressCollection objAddresses;
        
        /// <summary>
        /// Значение свойства <see cref="UnsortedAddress" />.
        /// </summary>
        private QUARATOR.Business.Address.RAddress objUnsortedAddress;
        
        /// <summary>
        /// Значение свойства <see cref="ProviderAddress" />.
        /// </summary>
        private QUARATOR.Business.Address.RAddress objProviderAddress;

        /// <summary>
        /// Значение свойства <see cref="KindOfPaymentList" />.
        /// </summary>
        private QUARATOR.Business.Payment.RKindOfLegalPaymentCollection objKindOfPaymentList;

        /// <summary>
        /// Значение свойства <see cref="ProviderExternalSystem" />.
        /// </summary>
        private QUARATOR.Business.ExternalSystem.RExternalSystem providerExternalSystem = null;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RPointOfService" />.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        public RPointOfService(decimal id)
            : base(id)
        {
            // Initialization sets TypeID, so an object built from an ID also gets the RequestSet
            // type before any load.
            Initialization();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RPointOfService" />.
        /// </summary>
        public RPointOfService()
        {
            Initialization();
        }

        /// <summary>
        /// Возвращает точку обслуживания по отделению и услуге провайдера.
        /// </summary>
        /// <param name="objDepartment">Отделение.</param>
        /// <param name="objProviderService">Услуга провайдера.</param>
        /// <returns>Точка обслуживания.</returns>
        public static RPointOfService GetPointOfService(IDepartment objDepartment, RAnyService objProviderService)
        {
            RPointOfService l_objResult = null;

            // The provider is taken from the pool and released by the using block, even if Execute
            // throws.
            using (IRSaveProvider lc_objSP = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Service.RGetPointOfServiceByDepartmentService lc_objService =
                    new Service.RGetPointOfServiceByDepartmentService(objDepartment, objProviderService);
                lc_objService.Execute(lc_objSP);
                // Null when the procedure returned no point ID.
                l_objResult = lc_objService.PointOfService;
            }

            return l_objResult;
        }

        /// <summary>
        /// Возвращает точку обслуживания по коду и системе.
        /// </summary>
        /// <param name="p_sCode">Код точки обслуживания.</param>
        /// <param name="p_objSystemName">Стандарт-значение системы.</param>
        /// <returns>Точка обслуживания.</returns>
        public static RPointOfService GetPointOfService(string p_sCode, RStandardCollectionItem p_objSystemName)
        {
            RPointOfService l_objResult = null;

            using (IRSaveProvider lc_objSP = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Service.RGetPointOfServiceByCodeAndSystemNameService lc_objService =
                    new Service.RGetPointOfServiceByCodeAndSystemNameService(p_sCode, p_objSystemName);
                lc_objService.Execute(lc_objSP);
                l_objResult = lc_objService.PointOfService;
            }

            return l_objResult;
        }

        /// <summary>
        /// Возвращает точку обслуживания по коду, системе и типу топологии.
        /// </summary>
        /// <param name="p_sCode">Код точки обслуживания.</param>
        /// <param name="p_objSystemName">Стандарт-значение системы.</param>
        /// <param name="p_objTopologyTypes">Тип топологии.</param>
        /// <returns>Точка обслуживания.</returns>
        public static RPointOfService GetPointOfService(string p_sCode, RStandardCollectionItem p_objSystemName, EnumTopologyType p_objTopologyTypes)
        {
            RPointOfService l_objResult = null;

            using (IRSaveProvider lc_objSP = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Service.RGetPointOfServiceByCodeSystemNameAndTopologyTypeService lc_objService =
                    new Service.RGetPointOfServiceByCodeSystemNameAndTopologyTypeService(p_sCode, p_objSystemName, p_objTopologyTypes);
                lc_objService.Execute(lc_objSP);
                l_objResult = lc_objService.PointOfService;
            }

            return l_objResult;
        }

        /// <summary>
        /// Возвращает агента по коду точки обслуживания и системе.
        /// </summary>
        /// <param name="p_sCode">Код точки обслуживания.</param>
        /// <param name="p_objSystemName">Стандарт-значение системы.</param>
        /// <returns>Агент.</returns>
        public static RPointOfService GetAgentByPointCode(string p_sCode, RStandardCollectionItem p_objSystemName)
        {
            RPointOfService l_objResult = null;

            using (IRSaveProvider lc_objSP = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Service.RGetAgentPointOfServiceByCodeAndSystemNameService lc_objService =
                    new Service.RGetAgentPointOfServiceByCodeAndSystemNameService(p_sCode, p_objSystemName);
                lc_objService.Execute(lc_objSP);
                // Uses the service's Agent result, not PointOfService.
                l_objResult = lc_objService.Agent;
            }

            return l_objResult;
        }

        /// <summary>
        /// Возвращает пустой объект.
        /// </summary>
        public static RPointOfService Empty
        {
            get
            {
                // Lazy and not thread-safe: two threads calling this at the same time can each
                // create an instance. All callers share the one instance, so changing it affects
                // every caller.
                if (empty == null)
                {
                    empty = new RPointOfService();
                    empty.ID = 0;
                    empty.Name = "<Нет>";
                }
                
                return empty;
            }
        }

        /// <summary>
        /// Состояние точки обслуживания.
        /// </summary>
        [RSavedProperty("j07stat", "STAT")]
        private int STAT
        {
            get
            {
                CheckLoad();
                return (int)this.State;
            }

            set
            {
                // Goes through State so that loading a value also raises the State notification.
                State = (EnumState)value;
            }
        }

        /// <summary>
        /// Состояние точки обслуживания.
        /// </summary>
        public EnumState State
        {
            get
            {
                return enumState;
            }

            set
            {
                enumState = value;
                this.NotifyPropertyChanged("State");
            }
        }

        /// <summary>
        /// Порядковый номер.
        /// </summary>
        [RSavedProperty("j07sbid", "SBID")]
        private decimal SequenceNumber
        {
            get
            {
                CheckLoad();
                return nSequenceNumber;
            }

            set
            {
                nSequenceNumber = value;
            }
        }

        /// <summary>
        /// Маска типа точки обслуживания.
        /// </summary>
        [RSavedProperty("j07flag", "FLAG")]
        private string MASK
        {
            get
            {
                CheckLoad();
                return sMASK;
            }

            set
            {
                sMASK = value;
            }
        }

        /// <summary>
        /// Маска хранения значений типов точки обслуживания.
        /// </summary>
        /// <param name="pos">Позиция.</param>
        /// <returns>Значение.</returns>
        private int? GetMask(int pos)
        {
            // A position past the end of the mask reads as null, not as an error. A null MASK
            // throws here.
            if (MASK.Length <= pos)
            {
                return null;
            }
            else
            {
                // Each position holds one decimal digit; for example, mask "1234" at position 1
                // gives 2. A character that is not a digit throws FormatException.
                return int.Parse(MASK.Substring(pos, 1));
            }
        }

        /// <summary>
        /// Задает значение типа точки обслуживания.
        /// </summary>
        /// <param name="p_nVal">Значение.</param>
        /// <param name="pos">Позиция.</param>
        private void SetMask(int p_nVal, int pos)
        {
           // Replaces exactly one character; for example, "1234" with value 7 at position 1
           // becomes "1734". A value with more than one digit lengthens the mask and shifts the
           // later positions. A mask not set yet, or shorter than pos, is first padded with zeros.
           MASK = (MASK ?? string.Empty).PadRight(pos + 1, '0');
           MASK = MASK.Substring(0, pos) + p_nVal + MASK.Substring(pos + 1);
        }

        /// <summary>
        /// Класс точки обслуживания.
        /// </summary>
        public EnumType Class
        {
            get
            {
                try
                {
                    // Position 1 holds the class. A short mask gives null, and .Value then throws,
                    // so the catch below maps a missing, null or invalid mask to Undefined.
                    this.enumType = (EnumType)GetMask(1).Value;
                }
                catch
                {
                    this.enumType = EnumType.Undefined;
                }

                return this.enumType;
            }

            set
            {
                SetMask((int)value, 1);
                this.NotifyPropertyChanged("Class");
            }
        }

        /// <summary>
        /// Код/идентификатор точки обслуживания.
        /// </summary>
        [RSavedProperty("j07code", "CODE")]
        public string Code
        {
            get
            {
                CheckLoad();
                return sCode;
            }

            set
            {
                sCode = value;
                NotifyPropertyChanged(() => Code);
            }
        }

        /// <summary>
        /// Идентификатор владельца точки обслуживания.
        /// </summary>
        [RSavedProperty("j07mbid", "MBID")]
        private decimal? MBID
        {
            get
            {
                CheckLoad();
                return nMBID;
            }

            set
            {
                nMBID = value;
                NotifyPropertyChanged(() => MBID);
            }
        }

        /// <summary>
        /// Тип владельца точки обслуживания.
        /// </summary>
        [RSavedProperty("j07mbst", "MBST")]
        private long? MBST
        {
            get
            {
                CheckLoad();
                return nMBST;
            }

            set
            {
                nMBST = value;
                NotifyPropertyChanged(() => MBST);
            }
        }

        /// <summary>
        /// Владелец точки обслуживания.
        /// </summary>
        public RObject Owner
        {
            get
            {
                CheckLoad();

                // When both MBID and MBST are set, a new RObject is built on every read, with an
                // empty name. Any owner assigned through the setter is then ignored.
                if ((this.MBID != null) && (this.MBST != null))
                {
                    this.objOwner = new RObject(this.MBID.Value, this.MBST.Value, string.Empty);
                }

                return this.objOwner;
            }

            set
            {
                this.objOwner = value;
                this.NotifyPropertyChanged(() => Owner);
            }
        }

        /// <summary>
        /// Идентификатор корня топологии.
        /// </summary>
        [RSavedProperty("j07root", "ROOT")]
        public decimal TopologyRootID
        {
            get
            {
                CheckLoad();
                return nROOT;
            }

            set
            {
                nROOT = value;
            }
        }

        /// <summary>
        /// Корень топологии.
        /// </summary>
        public RPointOfService TopologyRoot
        {
            get
            {
                if (topologyRoot == null)
                {
                    // Always created the first time, even when TopologyRootID is 0, so the null
                    // check in ProviderExternalSystem never fails on that path.
                    topologyRoot = new RPointOfService(TopologyRootID);
                }

                return topologyRoot;
            }
        }

        /// <summary>
        /// Адреса точка обслуживания
        /// </summary>
        private QUARATOR.Business.Address.RAddressCollection Addresses
        {
            get
            {
                if (objAddresses == null)
                {
                    objAddresses = new QUARATOR.Business.Address.RAddressCollection(this);
                    // Loaded once and cached; later changes in the database are not seen until
                    // Addresses is replaced.
                    objAddresses.Load();
                }

                return objAddresses;
            }

            set
            {
                objAddresses = value;
            }
        }

        /// <summary>
        /// Адрес точка обслуживания непрошедшей сортировку
        /// </summary>
        public QUARATOR.Business.Address.RAddress UnsortedAddress
        {
            get
            {
                if (objUnsortedAddress == null)
                {
                    // FindByAddressType is called with the address type ID as a decimal.
                    QUARATOR.Business.Address.RAddress l_objTmp = Addresses.FindByAddressType((decimal)EnumAddressTypes.UnsortedAddress);

                    if (l_objTmp == null)
                    {
                        // When no stored address exists, a blank address is returned with
                        // auto-load turned off, so reading it does not go to the database.
                        l_objTmp = new Address.RAddress();
                        l_objTmp.DisableAutoLoad = true;
                    }

                    objUnsortedAddress = l_objTmp;
                }

                return objUnsortedAddress;
            }

            set
            {
                objUnsortedAddress = value;
            }
        }

        /// <summary>
        /// Адрес точка обслуживания выполняющей процессинг 
        /// </summary>
        public QUARATOR.Business.Address.RAddress ProviderAddress
        {
            get
            {
                if (objProviderAddress == null)
                {
                    QUARATOR.Business.Address.RAddress l_objTmp = Addresses.FindByAddressType((decimal)EnumAddressTypes.ProviderAddress);
                    
                    if (l_objTmp == null)
                    {
                        l_objTmp = new Address.RAddress();
                        l_objTmp.DisableAutoLoad = true;
                    }

                    objProviderAddress = l_objTmp;
                }

                return objProviderAddress;
            }

            set
            {
                objProviderAddress = value;
            }
        }

        /// <summary>
        /// The country of the point, from its provider address, where the remittance screens keep its place in the
        /// provider's topology.
        /// </summary>
        public QUARATOR.Business.Address.RCountry Country
        {
            get { return ProviderAddress.Country; }
        }

        /// <summary>
        /// The region of the point, by name, from its provider address.
        /// </summary>
        public string Region
        {
            get { return ProviderAddress.Region.Name; }
        }

        /// <summary>
        /// The area of the point, by name, from its provider address.
        /// </summary>
        public string Area
        {
            get { return ProviderAddress.Area.Name; }
        }

        /// <summary>
        /// The city of the point, by name, from its provider address.
        /// </summary>
        public string City
        {
            get { return ProviderAddress.City.Name; }
        }

        /// <summary>
        /// The settlement of the point, by name, from its provider address.
        /// </summary>
        public string PopulationAggregate
        {
            get { return ProviderAddress.PopulationAggregate.Name; }
        }

        /// <summary>
        /// Список видов платежей действующих в точке обслуживания
        /// </summary>
        public QUARATOR.Business.Payment.RKindOfLegalPaymentCollection KindOfPaymentList
        {
            get
            {
                if (objKindOfPaymentList == null)
                {
                    objKindOfPaymentList = new Payment.RKindOfLegalPaymentCollection(this);
                    objKindOfPaymentList.Load();
                }

                return objKindOfPaymentList;
            }
            
            private set
            {
                objKindOfPaymentList = value;
            }
        }

        /// <summary>
        /// Возвращает Внешнюю систему провайдера подключенного к данной точке обслуживания.
        /// Если таковой нет, то возвращает Null.
        /// </summary>
        public QUARATOR.Business.ExternalSystem.RExternalSystem ProviderExternalSystem
        {
            get
            {
                // Applies only when the root's owner type is requestor. If none is found, the
                // lookup runs again on the next read because the result stays null.
                if (providerExternalSystem == null && TopologyRoot != null && TopologyRoot.Owner.TypeID == (long)EnumMBType.requestor)
                {
                    providerExternalSystem = RBusinessObjectFactory.Current.GetObject<QUARATOR.Business.ExternalSystem.RExternalSystem>(TopologyRoot.Owner.ID);
                }

                return providerExternalSystem;
            }
        }

        public RAddInfo GetHierarhyAddInfo(string categorySystemName, bool useHierarhy)
        {
            // A null category ID means the search is by constant name.
            return GetHierarhyAddInfo(null, categorySystemName, useHierarhy);            
        }

        public RAddInfo GetHierarhyAddInfo(decimal addinfoCategoryID, bool useHierarhy)
        {
            return GetHierarhyAddInfo(addinfoCategoryID, string.Empty, useHierarhy);
        }

        /// <summary>
        /// Looks in this point's own extra attributes first; with useHierarhy set, an empty or
        /// missing value falls back to the owner found by the hierarchy service.
        /// </summary>
        private RAddInfo GetHierarhyAddInfo(decimal? addinfoCategoryID, string categorySystemName, bool useHierarhy)
        {
            RAddInfo l_objResult = null;

            if (addinfoCategoryID == null)
            {
                l_objResult = this.AddInfo.FindByConstantName(categorySystemName);
            }
            else
            {
                l_objResult = this.AddInfo.Find(addinfoCategoryID.Value);
            }

            if (useHierarhy == true)
            {
                // A value whose text is empty is treated as missing, so an inherited value
                // replaces it.
                if (l_objResult == null || l_objResult.Value == null || string.IsNullOrEmpty(l_objResult.Value.ToString()) == true)
                {
                    BankTopology.Service.RGetHierarhyAddInfoOwnerService lc_objService = null;

                    if (addinfoCategoryID == null)
                    {
                        lc_objService = new BankTopology.Service.RGetHierarhyAddInfoOwnerService(this, categorySystemName);
                    }
                    else
                    {
                        lc_objService = new BankTopology.Service.RGetHierarhyAddInfoOwnerService(this, addinfoCategoryID.Value);
                    }

                    using (IRSaveProvider lc_objSP = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lc_objService.Execute(lc_objSP);
                    }
            
                    if (lc_objService.ResultOwnerID != null && lc_objService.ResultOwnerID != null 
                        && lc_objService.ResultOwnerID > 0)
                    {
                        // Uses this point's TypeID with the owner ID, so the owner found must be
                        // of the same type.
                        RAddInfo lc_objAddInfo = RAddInfo.GetAddInfo(lc_objService.ResultOwnerID.Value, this.TypeID);

                        if (lc_objAddInfo != null)
                        {
                            if (addinfoCategoryID == null)
                            {
                                l_objResult = lc_objAddInfo.FindByConstantName(categorySystemName);
                            }
                            else
                            {
                                l_objResult = lc_objAddInfo.Find(addinfoCategoryID.Value);
                            }
                        }
                    }
                }
            }

            return l_objResult;
        }        

        /// <summary>
        /// Выполняет инициализацию объекта.
        /// </summary>
        private void Initialization()
        {
            // Every new point starts as a RequestSet with an empty name and code, so Code is never
            // null before loading.
            TypeID = (long)EnumMBType.RequestSet;
            Name = string.Empty;
            Code = string.Empty;
        }
    }
}
