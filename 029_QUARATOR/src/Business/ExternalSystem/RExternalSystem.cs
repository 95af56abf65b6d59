/*
 * Holds one external system record whose scalar values come through CheckLoad and are persisted by
 * the stored procedures named in the class attributes. Lookup values are kept as raw numeric or
 * string IDs in private saved properties. Public wrappers translate those IDs into items of shared
 * standard collections and raise change notifications for both names. Role flags live in one
 * character string, MBFL, where a '1' at a fixed index marks the flag as set. Four child lists are
 * created and loaded on first read, and VirtSave writes the object and then each list that exists,
 * collecting warnings and rethrowing other errors.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem.Internal.Service;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Common;
using QUARATOR.Interfaces;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Реализует модель работы с внешней системой.
    /// </summary>
    [RSavedClassProperty("t85mmbn", "p_sMMBN", "Name")]
    [RSavedClassProperty("T85MBID", "p_nMBID", "ID")]
    [RSavedClassProperty("t85lstc", "p_nLSTC", "ApplicationStateID")]
    [RBusinessFactoryCacheable]
    [RLoadProcedure("EXTERNAL_SYSTEM.ExternalSystem_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("EXTERNAL_SYSTEM.ExternalSystem_SaveCRS")]
	public class RExternalSystem : RBusinessObject, IExternalSystem
    {
        /// <summary>
        /// Process-wide caches shared by every instance. Each is filled on the first read of its
        /// static property and the same instance is returned on every later call.
        /// </summary>
        private static RTypicalExternalSystemProtocolList objProtocolsAll = null;
        private static RExternalSystemGatewayList objExternalSystemGateways = null;
        private static RStandardCollection objSubscribeObjectsAll = null;
        /// <summary>
        /// Все типы транспорта
        /// </summary>
        private static RUserCollection objTransportList = null;

        private static RStandardCollection objApplicationServers = null;

        /// <summary>
        /// Backing fields for the saved properties below. Each getter calls CheckLoad before
        /// reading its field, while setters write the field directly and raise change
        /// notifications.
        /// </summary>
        private Nullable<decimal> nArh;
        private Nullable<decimal> nEFTA;
        private Nullable<decimal> nEFTF;
        private Nullable<decimal> nJPID;
        /// <summary>
        /// Entity resolved from nJPID and cached here. The JPID setter clears it, so the next Legal
        /// read looks the entity up again for the new ID.
        /// </summary>
        private Business.Legal.ILegal m_objLegal;
        private Nullable<decimal> nASCI;
        private string sExternalName;
        private string sConstantName;
        private Nullable<decimal> nGYID;
        private Nullable<decimal> nGFIR;
        private string sMBFL;
        private string sLogLevelStringID;
        /// <summary>
        /// Child lists owned by this instance, null until their property is first read. VirtSave
        /// and NeedToSave only look at non-null lists, so a list that was never read is neither
        /// saved nor checked for changes.
        /// </summary>
        private RExternalSystemSubscribeObjectList objSubscribeObjectsSelected;
        private REventSubscriptionHandlerList objEventSubscriptionHandlerList;
        private RExternalSystemProtocolList objProtocolsSelected;
        private RMessageHandlerList objHandlers;

        public RExternalSystem() : base(false)
        { }

        protected override void Initialize()
        {
            // The base initialisation runs first and the type ID is set afterwards.
            base.Initialize();
            SetTypeID(RObjectStandardTypes.ExternalSystem);
        }

		#region Статические свойства

        /// <summary>
        /// Возвращает список типовых протоколов обмена.
        /// </summary>
        public static RTypicalExternalSystemProtocolList ProtocolsAll
        {
            get
            {
                // This is a one-time lazy load: the list is built and loaded on the first call,
                // and the same instance is returned afterwards.
                if (objProtocolsAll == null)
                {
                    objProtocolsAll = new RTypicalExternalSystemProtocolList();
                    objProtocolsAll.Load();
                }
                return objProtocolsAll;
            }
        }

        /// <summary>
        /// Возвращает список шлюзов внешних систем.
        /// </summary>
        public static RExternalSystemGatewayList ExternalSystemGateways
        {
            get
            {
                if (objExternalSystemGateways == null)
                {
                    objExternalSystemGateways = new RExternalSystemGatewayList();
                    objExternalSystemGateways.Load();
                }
                return objExternalSystemGateways;
            }
        }

        /// <summary>
        /// Возвращает список все подписываемые системой объектов.
        /// </summary>
        public static RStandardCollection SubscribeObjectsAll
        {
            get
            {
                if (objSubscribeObjectsAll == null)
                {
                    // Taken from RStandardCollectionPull rather than loaded here, then kept in the
                    // static field; ApplicationServers below follows the same pattern.
                    objSubscribeObjectsAll = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SubscribeObjectTypes);
                }
                return objSubscribeObjectsAll;
            }
        }

        /// <summary>
        /// Возвращает список каналов передачи
        /// </summary>
        public static RUserCollection TransportList
        {
            get
            {
                if (objTransportList == null)
                {
                    // Filled through RTransportListService. OutgoingTransport and
                    // IncomingTransport look up their items in this list by ID.
                    objTransportList = new RUserCollection(false);
                    RTransportListService objService = new RTransportListService();
                    objTransportList.Load(objService);
                }
                return objTransportList;
            }
        }

        public static RStandardCollection ApplicationServers
        {
            get
            {
                if (objApplicationServers == null)
                {
                    objApplicationServers = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ApplicationServer);
                }
                return objApplicationServers;
            }
        }

		#endregion

        #region Поля
        [RSavedProperty("t85_arh", "p_nArh")]
        private Nullable<decimal> Arh
        {
            get
            {
                CheckLoad();
                return this.nArh;
            }
            set
            {
                this.nArh = value;
                NotifyPropertyChanged("Arh");
            }
        }
        /// <summary>
        /// Политика обмена для авторизации
        /// </summary>
        [RSavedProperty("t85efta", "p_nEFTA")]
        private Nullable<decimal> EFTA
        {
            get
            {
                CheckLoad();
                return this.nEFTA;
            }
            set
            {
                this.nEFTA = value;
                this.NotifyPropertyChanged("EFTA");
                // Both the raw ID and the AuthorizationExchangeFormat wrapper are announced
                // because the wrapper is computed from this value on every read.
                this.NotifyPropertyChanged("AuthorizationExchangeFormat");
            }
        }
        /// <summary>
        /// Формат файла для авторизации
        /// </summary>
        public RStandardCollectionItem AuthorizationExchangeFormat
        {
            get
            {
                CheckLoad();
                // Maps the stored decimal ID to an item of the ExchangeFormatType collection, and
                // a null ID yields null. Convert.ToInt32 rounds a fractional value and throws
                // OverflowException outside the Int32 range.
                if (this.EFTA != null)
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExchangeFormatType).FindByID(Convert.ToInt32(this.EFTA.Value));
                else
                    return null;
            }
            protected set
            {
                // Goes through the EFTA setter, so the ID is stored and announced there. A null
                // item clears the stored ID.
                if(value != null)
                    EFTA = value.ID;
                else
                    EFTA = null;
                this.NotifyPropertyChanged("AuthorizationExchangeFormat");
                this.NotifyPropertyChanged("EFTA");
            }
        }
        /// <summary>
        /// Политика обмена для файлов
        /// </summary>
        [RSavedProperty("t85eftf", "p_nEFTF")]
        private Nullable<decimal> EFTF
        {
            get
            {
                CheckLoad();
                return this.nEFTF;
            }
            set
            {
                this.nEFTF = value;
                this.NotifyPropertyChanged("EFTF");
                this.NotifyPropertyChanged("ClearingExchangeFormat");
            }
        }
        /// <summary>
        /// Формат файла для клиринга
        /// </summary>
        public RStandardCollectionItem ClearingExchangeFormat
        {
            get
            {
                CheckLoad();
                // Same lookup as AuthorizationExchangeFormat but driven by EFTF, so both formats
                // resolve against the same ExchangeFormatType collection.
                if (this.EFTF != null)
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExchangeFormatType).FindByID(Convert.ToInt32(this.EFTF.Value));
                else
                    return null;
            }
            protected set
            {
                if(value != null)
                    EFTF = value.ID;
                else
                    EFTF = null;

                this.NotifyPropertyChanged("ClearingExchangeFormat");
                this.NotifyPropertyChanged("EFTF");
            }
        }
        [RSavedProperty("t85jpid", "p_nJPID")]
        private Nullable<decimal> JPID
        {
            get
            {
                CheckLoad();
                return this.nJPID;
            }
            set
            {
                this.nJPID = value;
                // Clearing the cache makes Legal resolve the new ID on its next read instead of
                // returning the entity for the old ID.
                this.m_objLegal = null;
                this.NotifyPropertyChanged(() => JPID);
                this.NotifyPropertyChanged(() => Legal);
            }
        }
        /// <summary>
        /// Юр. лицо которому принадлежит ВС.
        /// </summary>
        public Business.Legal.ILegal Legal
        {
            get
            {
                // A null or zero JPID skips the lookup. Otherwise the entity is fetched once
                // through RBusinessObjectFactory and cached in m_objLegal. When the ID is null or
                // zero, the getter returns whatever m_objLegal holds, which is null after the JPID
                // setter has run.
                if (this.JPID != null)
                    if ((Decimal)(this.JPID) != (Decimal)0)
                        if (this.m_objLegal == null)
                            m_objLegal = RBusinessObjectFactory.Current.GetObject<Business.Legal.ILegal>(this.JPID.Value);
                return this.m_objLegal;
            }
            protected set
            {
                // The object is stored first and nJPID is written directly, bypassing the JPID
                // setter, which would discard the cache just set. Legal.ID then reads the new
                // object, because m_objLegal is already non-null and no lookup happens.
                this.m_objLegal = value;

                if (this.m_objLegal != null)
                    nJPID = Legal.ID;
                else
                    nJPID = null;

                this.NotifyPropertyChanged(() => JPID);
                this.NotifyPropertyChanged(() => Legal);
            }
        }
        /// <summary>
        /// идентификатор СМК.
        /// </summary>
        [RSavedProperty("t85asci", "p_nASCI")]
        public Nullable<decimal> ASCI
        {
            get
            {
                CheckLoad();
                return this.nASCI;
            }
            protected set
            {
                this.nASCI = value;
                this.NotifyPropertyChanged("ASCI");
            }
        }
        /// <summary>
        /// Внетренне имя внешней системы.
        /// </summary>
        [RSavedProperty("t85synm", "p_sSYNM")]
        public string ExternalName
        {
            get
            {
                CheckLoad();
                // A null field is replaced by an empty string on read, as in SYSN, MBFL and
                // LogLevelStringID, so these getters never return null.
                if (this.sExternalName == null)
                    this.sExternalName = string.Empty;
                return this.sExternalName;
            }
            // An assigned null is stored as null but reads back as an empty string.
            set
            {
                this.sExternalName = value;
                this.NotifyPropertyChanged("ExternalName");
            }
        }

        [RSavedProperty("t85sysn", "p_sSYSN")]
        private string SYSN
        {
            get
            {
                CheckLoad();
                if (this.sConstantName == null)
                    this.sConstantName = string.Empty;
                return this.sConstantName;
            }
            set
            {
                this.sConstantName = value;
                this.NotifyPropertyChanged("SYSN");
                this.NotifyPropertyChanged("ConstantName");
            }
        }

        /// <summary>
        /// Имя внешней системы.
        /// </summary>
        public IStandardCollectionItem ConstantName
        {
            get
            {
                CheckLoad();
                // Unlike the format and transport lookups, which use numeric IDs, this searches
                // the ExternalSystemName collection by string ID.
                if (SYSN != null)
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemName).FindByID(SYSN);
                else
                    return null;
            }
            set
            {
                // A null item is stored as an empty string rather than null, which matches what
                // the SYSN getter returns for an unset value.
                if (value != null)
                    SYSN = value.StringID;
                else
                    SYSN = string.Empty;

                this.NotifyPropertyChanged("ConstantName");
                this.NotifyPropertyChanged("SYSN");
            }
        }

        /// <summary>
        /// Транспорт для исходящих пакетов
        /// </summary>
        [RSavedProperty("t85gyid", "p_nGYID")]
        private Nullable<decimal> GYID
        {
            get
            {
                CheckLoad();
                return this.nGYID;
            }
            set
            {
                this.nGYID = value;
                this.NotifyPropertyChanged("GYID");
                this.NotifyPropertyChanged("OutgoingTransport");
            }
        }

        /// <summary>
        /// Транспорт для исходящих пакетов
        /// </summary>
        public RStandardCollectionItem OutgoingTransport
        {
            get
            {
                CheckLoad();
                // With no stored GYID, the getter falls back to the TransportList item whose ID is
                // 1. A null in the record therefore still yields a transport item.
                if (this.GYID != null)
                    return TransportList.FindByID(Convert.ToInt32(this.GYID.Value));
                else
                    return TransportList.FindByID(1);
            }
            set
            {
                // A null item stores a null GYID, which the getter then reads back as the ID-1
                // fallback.
                if (value != null)
                    GYID = value.ID;
                else
                    GYID = null;

                this.NotifyPropertyChanged("GYID");
                this.NotifyPropertyChanged("OutgoingTransport");
            }
        }

        /// <summary>
        /// Транспорт для входящих пакетов
        /// </summary>
        [RSavedProperty("t85gfir", "p_nGFIR")]
        private Nullable<decimal> GFIR
        {
            get
            {
                CheckLoad();
                return this.nGFIR;
            }
            set
            {
                this.nGFIR = value;
                this.NotifyPropertyChanged("GFIR");
                this.NotifyPropertyChanged("IncomingTransport");
            }
        }
        /// <summary>
        /// Транспорт для входящих пакетов
        /// </summary>
        public RStandardCollectionItem IncomingTransport
        {
            get
            {
                CheckLoad();
                // Same fallback to the item with ID 1 as OutgoingTransport, applied to the GFIR
                // value.
                if (this.GFIR != null)
                    return TransportList.FindByID(Convert.ToInt32(this.GFIR.Value));
                else
                    return TransportList.FindByID(1);
            }
            set
            {
                if (value != null)
                    GFIR = value.ID;
                else
                    GFIR = null;

                this.NotifyPropertyChanged("GFIR");
                this.NotifyPropertyChanged("IncomingTransport");
            }
        }

        /// <summary>
        /// Флаг типа организации (можно присваивать несколько сразу с помощью логического "или"):
        /// бит[ 0]	- расчетная организация
        /// бит[ 1]	- является центром авторизации
        /// бит[ 2]	- является центром клиринга
        /// бит[ 3]	- является центром авторизации эмитента
        /// бит[ 4]	- является центром авторизации эквайера
        /// бит[ 5]	- является региональным центром авторизации
        /// бит[ 6]	- является Центром персонализации карт
        /// бит[ 7]	- поставщик
        /// бит[ 8]	- внешняя система
        /// бит[ 9]	- клиринговая организация
        /// бит[ 10]	- организация благотворитель
        /// бит[ 11]	- Процессор
        /// бит[ 12] - Операционная система кассира
        /// бит[ 13] - Межбанковская сеть ФКС
        /// </summary>
        [RSavedProperty("t85mbfl", "p_nMBFL")]
        private string MBFL
        {
            get
            {
                CheckLoad();
                if (this.sMBFL == null)
                    this.sMBFL = string.Empty;
                return this.sMBFL;
            }
            set
            {
                // Each Is… role property reads one character of this string, so every write
                // announces the whole set of them.
                this.sMBFL = value;
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsSettlementObject");
                this.NotifyPropertyChanged("IsCentreOfAuthorization");
                this.NotifyPropertyChanged("IsCentreOfClearing");
                this.NotifyPropertyChanged("IsIssuerAuthorizationCentre");
                this.NotifyPropertyChanged("IsAcquirerAuthorizationCentre");
                this.NotifyPropertyChanged("IsRegionalCentreOfAuthorization");
                this.NotifyPropertyChanged("IsPersonalizationCentre");
                this.NotifyPropertyChanged("IsExternalSystem");
                this.NotifyPropertyChanged("IsNeedClientSubscribe");
                this.NotifyPropertyChanged("IsNeedAgreeSubscribe");
                this.NotifyPropertyChanged("IsProvider");
                this.NotifyPropertyChanged("IsTellersSystem");
            }
        }
        /// <summary>
        /// Уровень журналирования
        /// </summary>
        [RSavedProperty("T85LOGL", "p_sLOGL")]
        public string LogLevelStringID
        {
            get
            {
                // Stored as a string ID. Like the other string properties, null reads back as an
                // empty string.
                CheckLoad();
                if (this.sLogLevelStringID == null)
                    this.sLogLevelStringID = string.Empty;
                return this.sLogLevelStringID;
            }
            set
            {
                this.sLogLevelStringID = value;
                this.NotifyPropertyChanged("LogLevelID");
            }
        }
        /// <summary>
        /// Установить значение в 1 если value = true
        /// </summary>
        private void SetByte(int pos, bool value)
        {
            // Setting true pads MBFL with spaces up to pos. Setting false on an index past the end
            // does nothing, because a missing index already reads as false. Example: with MBFL ""
            // and SetByte(2, true), the string is padded to three spaces and index 2 is replaced,
            // giving "  1". SetByte(5, false) then leaves that string unchanged.
            if (value || (MBFL.Length > pos))
            {
                // Each += goes through the MBFL setter, so padding raises the full set of
                // notifications once per added space.
                while (MBFL.Length <= pos)
                    MBFL += " ";
                string newValue = "0";
                if (value)
                    newValue = "1";
                string oldValue = MBFL.Substring(pos, 1);
                // The string is rebuilt only when the character actually changes, which avoids a
                // setter call and its notifications when nothing changes.
                if (newValue != oldValue)
                    MBFL = MBFL.Substring(0, pos) + newValue + MBFL.Substring(pos + 1);
            }
        }

        private bool GetByte(int pos)
        {
            // An index reads as set only when it holds '1'. A padding space, '0', any other
            // character, or an index past the end all read as false.
            if (MBFL.Length > pos)
            {
                if (MBFL.Substring(pos, 1).ToUpper() == "1")
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Является ли ВС участником межбанковской сети ФКС
        /// </summary>
        public bool IsInterBankingFCS
        {
            // Index 13 of MBFL. Notifications go through RaisePropertyChanged here, while the
            // other flags use NotifyPropertyChanged.
            get { return GetByte(13); }
            set
            {
                SetByte(13, value);
                this.RaisePropertyChanged(() => MBFL);
                this.RaisePropertyChanged(() => IsInterBankingFCS);
            }
        }
        /// <summary>
        /// Является ли ВС расчетной организацией
        /// </summary>
        public bool IsSettlementObject
        {
            get
            {
                // Each role property maps to one fixed MBFL index, following the bit list in the
                // MBFL summary: 0 here, then 1 to 6, 8, 11, 12 and 13. No property in this class
                // uses index 7, 9 or 10.
                return GetByte(0);
            }
            protected set
            {
                // The two notifications are raised even when SetByte leaves MBFL unchanged.
                SetByte(0, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsSettlementObject");
            }
        }
        /// <summary>
        /// Является ли ВС центром авторизации
        /// </summary>
        public bool IsCentreOfAuthorization
        {
            get
            {
                return GetByte(1);
            }
            protected set
            {
                SetByte(1, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsCentreOfAuthorization");
            }
        }
        /// <summary>
        /// Является ли ВС центром клиринга
        /// </summary>
        public bool IsCentreOfClearing
        {
            get
            {
                return GetByte(2);
            }
            protected set
            {
                SetByte(2, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsCentreOfClearing");
            }
        }
        /// <summary>
        /// Является ли ВС центром авторизации эмитента
        /// </summary>
        public bool IsIssuerAuthorizationCentre
        {
            get
            {
                return GetByte(3);
            }
            protected set
            {
                SetByte(3, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsIssuerAuthorizationCentre");
            }
        }
        /// <summary>
        /// Является ли ВС центром авторизации эквайера
        /// </summary>
        public bool IsAcquirerAuthorizationCentre
        {
            get
            {
                return GetByte(4);
            }
            protected set
            {
                SetByte(4, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsAcquirerAuthorizationCentre");
            }
        }
        /// <summary>
        /// Является ли ВС региональным центром авторизации
        /// </summary>
        public bool IsRegionalCentreOfAuthorization
        {
            get
            {
                return GetByte(5);
            }
            protected set
            {
                SetByte(5, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsRegionalCentreOfAuthorization");
            }
        }
        /// <summary>
        /// Является ли ВС центром персонализации карт
        /// </summary>
        public bool IsPersonalizationCentre
        {
            get
            {
                return GetByte(6);
            }
            protected set
            {
                SetByte(6, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsPersonalizationCentre");
            }
        }
        /// <summary>
        /// Является ли ВС внешней системой.
        /// </summary>
        public bool IsExternalSystem
        {
            get
            {
                return GetByte(8);
            }
            protected set
            {
                SetByte(8, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsExternalSystem");
            }
        }
        /// <summary>
        /// Является ли ВС процессором.
        /// </summary>
        public bool IsProvider
        {
            get
            {
                return GetByte(11);
            }
            // IsInterBankingFCS, IsProvider and IsTellersSystem have public setters, while the
            // other role flags have protected ones.
            set
            {
                SetByte(11, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsProvider");
            }
        }
        /// <summary>
        /// Является ли ВС системой кассира.
        /// </summary>
        public bool IsTellersSystem
        {
            get
            {
                return GetByte(12);
            }
            set
            {
                SetByte(12, value);
                this.NotifyPropertyChanged("MBFL");
                this.NotifyPropertyChanged("IsTellersSystem");
            }
        }

        /// <summary>
        /// Список выбранных подписываемых объектов.
        /// </summary>
        public RExternalSystemSubscribeObjectList SubscribeObjectsSelected
        {
            get
            {
                if (this.objSubscribeObjectsSelected == null)
                {
                    // Each child list here and below is constructed with this system as its first
                    // argument and loaded on first read. Once created it is kept, so VirtSave
                    // includes it.
                    this.objSubscribeObjectsSelected = new RExternalSystemSubscribeObjectList(this, null, null);
                    this.objSubscribeObjectsSelected.Load();
                }
                return this.objSubscribeObjectsSelected;
            }
        }

        /// <summary>
        /// Список выбранных обработчиков событий.
        /// </summary>
        public REventSubscriptionHandlerList EventSubscriptionHandlerList
        {
            get
            {
                if (this.objEventSubscriptionHandlerList == null)
                {
                    this.objEventSubscriptionHandlerList = new REventSubscriptionHandlerList(this, true);
                    this.objEventSubscriptionHandlerList.Load();
                }
                return this.objEventSubscriptionHandlerList;
            }
        }

        /// <summary>
        /// Список выбранных протоколов обмена.
        /// </summary>
        public RExternalSystemProtocolList ProtocolsSelected
        {
            get
            {
                if (this.objProtocolsSelected == null)
                {
                    this.objProtocolsSelected = new RExternalSystemProtocolList(this);
                    this.objProtocolsSelected.Load();
                }
                return this.objProtocolsSelected;
            }
        }

        /// <summary>
        /// Список обработчиков входящих сообщений
        /// </summary>
        public RMessageHandlerList Handlers
        {
            get
            {
                if (this.objHandlers == null)
                {
                    this.objHandlers = new RMessageHandlerList(this, true, null);
                    this.objHandlers.Load();
                }
                return this.objHandlers;
            }
        }

        #endregion

        #region Для работы с БД

        protected override void VirtLoad(IRSaveProvider provider)
        {
            // Reads the record for this.ID through RGetExternalSystemService, using only the first
            // row. If there is no row, InvalidOperationException is thrown with the ID in its
            // message. The using block disposes the reader even if Load throws.
            RGetExternalSystemService objService = new RGetExternalSystemService(this.ID);
            using (IRDataReader objReader = objService.GetDataReader(provider))
            {
                if (objReader.Read())
                    Load(objReader);
                else
                    throw new InvalidOperationException(String.Format("Не найдена внешняя система с идентификатором {0}", this.ID));
            }
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // Adds to the base errors rather than replacing them. An empty or null Name adds error
            // code EX001 with the ID as its parameter.
            var errors = base.VirtValidateBeforeSaving(provider);

            if (string.IsNullOrEmpty(this.Name))
                errors.Add(new RError("EX001", this.ID.ToString()));

            return errors;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Saves run in a fixed order on the same provider: the object itself, then protocols,
            // subscribed objects, event handlers and message handlers. An RGeneralException
            // holding only warnings is collected and the next step runs. Any other
            // RGeneralException is rethrown, and the remaining steps are skipped.
            var exceptionCollection = new RErrorCollection();
            try
            {
                base.VirtSave(pConnection);
            }
            catch (RGeneralException ex)
            {
                if (ex.ErrorCollection.ContainsOnlyWarnings)
                    exceptionCollection.AddRange(ex.ErrorCollection);
                else
                    throw ex;
            }

            if (this.objProtocolsSelected != null)
            {
                try
                {
                    this.objProtocolsSelected.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        exceptionCollection.AddRange(ex.ErrorCollection);
                    else
                        throw ex;
                }
            }
            if (this.objSubscribeObjectsSelected != null)
            {
                try
                {
                    this.objSubscribeObjectsSelected.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        exceptionCollection.AddRange(ex.ErrorCollection);
                    else
                        throw ex;
                }
            }
            if (this.objEventSubscriptionHandlerList != null)
            {
                try
                {
                    this.objEventSubscriptionHandlerList.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        exceptionCollection.AddRange(ex.ErrorCollection);
                    else
                        throw ex;
                }
            }
            if (this.objHandlers != null)
                try
                {
                    this.objHandlers.Save(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        exceptionCollection.AddRange(ex.ErrorCollection);
                    else
                        throw ex;
                }
            // Collected warnings are thrown together only after every part has been saved. A save
            // that produced only warnings therefore still ends in an RGeneralException that the
            // caller has to inspect.
            if (exceptionCollection.Count > 0)
                throw new RGeneralException(exceptionCollection);

        }

        public override bool NeedToSave
        {
            get
            {
                // True when the base object or any created child list reports Changed. Lists that
                // were never read are ignored, which mirrors the lists VirtSave writes.
                if (base.NeedToSave)
                    return true;
                if (this.objProtocolsSelected != null && this.objProtocolsSelected.Changed)
                    return true;
                if (this.objSubscribeObjectsSelected != null && this.objSubscribeObjectsSelected.Changed)
                    return true;
                if (this.objEventSubscriptionHandlerList != null && this.objEventSubscriptionHandlerList.Changed)
                    return true;
                if (this.objHandlers != null && this.objHandlers.Changed)
                    return true;
                return false;
            }
        }

        #endregion
    }
}
