/*
 * A natural-person client that loads its dependent data on first access: identity documents,
 * contacts, addresses, schedules, PodFT markers and stoplist matches. Parts that are never read
 * stay null, and NeedToSave and VirtSave skip them. A cached SNILS document is kept in step with
 * the IdentDocs collection through collection and property change handlers, so it joins the
 * collection only once it has a number. Validation collects errors rather than stopping at the
 * first one, and the four IsValidate flags gate its checks. Saving writes the base record first,
 * then each loaded part that changed, then stoplist history for new clients.
 */
#region using

using System;
using System.Collections.Generic;
using System.Xml.Linq;

using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Business.Core;

using QUARATOR.Business.Address;
using QUARATOR.Business.Client.Services;
using ServiceLocator=QUARATOR.Unity.Core.ServiceLocator;
using QUARATOR.Business.Schedule;
using QUARATOR.FinancialMonitoring;
using System.Linq.Expressions;
using QUARATOR.Collection;
using QUARATOR.Business.Core.AdditionalInfo;

#endregion using

namespace QUARATOR.Business.Client
{
    /// <summary>
    /// The ID travels as p_nCLID. It is input when loading and input-output when saving, so a newly
    /// stored client gets its ID back before the dependent collections are saved. Delete uses the
    /// same name.
    /// </summary>
    [RContextParameter(RContextParameter.OPID, "", "p_nOPID")]
    [RContextParameter(RContextParameter.SEID, "", "p_nSEID")]
    [RContextParameter(RContextParameter.PHID, "", "p_nPHID")]
    [RDeleteProcedure("PERSON.Delete_Person_", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedClassProperty("p_nCLID", "ID", LoadOraType = DbParameterType.BigInt, LoadDirection = ParameterDirection.Input,
        SavedOraType = DbParameterType.BigInt, SavedDirection = ParameterDirection.InputOutput, DeleteName = "p_nCLID")]
    public class RClient : RBaseClient, INatural, IClient, IClientInStoplist, ICanChangeModifyDate
    {
        #region Members

        // объекты коллекций, которые загружаются по требованию
        private new RClientIdentDocCollection objIdentDocList;
        /// <summary>
        /// Each of these holds the filtered copy that its getter built most recently. The getters
        /// overwrite them on every read.
        /// </summary>
        private RClientIdentDocCollection objActiveIdentDocList;
        private RClientIdentDocCollection objActiveForClientIdentDocList;
        private RClientIdentDocCollection objActiveForMakeAgreeIdentDocList;

        /// Контактная информация клиента
        private RContactInfoCollection objContactInfoCollection;

        /// Адреса клиента
        private RAddressCollection objAddresses;
        /// <summary>
        /// Built from the client ID on first access rather than loaded like the other collections;
        /// VirtSave refreshes its ClientID before saving.
        /// </summary>
        private ClientNotificationDeliveryAddresses objSpecialNotificationAddresses;

        /// <summary>
        /// A null m_StoplistMatches means the matches are loaded again on the next StoplistMatches
        /// read. m_ClientStoplistInfo is kept so RefreshStoplists can ask it to re-read.
        /// </summary>
        private IClientStoplistInfo m_ClientStoplistInfo;
        private IClientStoplistInfoManager m_ClientStoplistInfoManager;
        private IStoplistMatchesList m_StoplistMatches;

        /// <summary>
        /// Cached SNILS document. It may be a blank document that is not yet in IdentDocs, and the
        /// handlers below keep it in step with that collection.
        /// </summary>
        private RSnilsIdentDoc m_SnilsDocument;

        /// Расписания работы
        private RObjectScheduleCollection objScheduleCollection;

        RPodFT objPodFT;

        /// <summary>
        /// Находятся ли реквизиты в доке на контроле (false - не обязательно вводить всю информацию)
        /// </summary>
        private bool _IsValidateIdentDoc = true;
        /// <summary>
        /// These four flags default to true and gate the matching checks in
        /// VirtValidateBeforeSaving. RBailiffClient, for example, turns off the identity-document
        /// and address checks.
        /// </summary>
        public bool IsValidateIdentDoc
        {
            get { return _IsValidateIdentDoc; }
            set { _IsValidateIdentDoc = value; }
        }

        /// <summary>
        /// Находятся ли контакты на контроле (false - не обязательно вводить всю информацию)
        /// </summary>
        private bool _IsValidateContactInfo = true;
        public bool IsValidateContactInfo
        {
            get { return _IsValidateContactInfo; }
            set { _IsValidateContactInfo = value; }
        }

        /// <summary>
        /// Находятся ли адреса на контроле (false - не обязательно вводить всю информацию)
        /// </summary>
        private bool _IsValidateAddresses = true;
        public bool IsValidateAddresses
        {
            get { return _IsValidateAddresses; }
            set { _IsValidateAddresses = value; }
        }

        /// <summary>
        /// Находятся ли расписания на контроле (false - не обязательно вводить всю информацию)
        /// </summary>
        private bool _IsValidateSchedulies = true;
        public bool IsValidateSchedulies
        {
            get { return _IsValidateSchedulies; }
            set { _IsValidateSchedulies = value; }
        }
        #endregion Members

        #region Properties

        /// <summary>
        /// Документ для СНИЛС
        /// </summary>
        public RSnilsIdentDoc SnilsDocument
        {
            get
            {
                // A document created here gets the handler that adds or removes it on Number
                // changes. A document already in IdentDocs gets only the shared handler. The cache
                // is never reset here, so a different SNILS document can replace it only through
                // IdentDocs_CollectionChanged or after the cached one is marked deleted.
                if (m_SnilsDocument == null)
                {
                    // ищем документ клиента на СНИЛС
                    RClientIdentDoc objDoc =
                        IdentDocs.Where(doc => doc.Type.ID == (decimal)WellKnownClientIdentDocTypes.Snils && doc.IsActive && !doc.Deleted)
                            .FirstOrDefault();
                    // если документа нет - создаем
                    if (objDoc == null)
                    {
                        // The new document is not added to IdentDocs here.
                        // m_SnilsDocument_PropertyChanged adds it once a non-empty Number is set,
                        // so reading this property alone leaves the collection unchanged.
                        m_SnilsDocument = RClientIdentDocTypeManager.CreateIdentDoc(WellKnownClientIdentDocTypes.Snils, true, this) as RSnilsIdentDoc;
                        m_SnilsDocument.PropertyChanged += m_SnilsDocument_PropertyChanged;
                    }
                    else
                    {
                        m_SnilsDocument = objDoc as RSnilsIdentDoc;
                        // Removing before adding keeps exactly one subscription, even if the
                        // document already has this handler.
                        m_SnilsDocument.PropertyChanged -= IdentDoc_PropertyChanged;
                        m_SnilsDocument.PropertyChanged += IdentDoc_PropertyChanged;
                    }
                }
                return m_SnilsDocument;
            }
        }

        /// <summary>
        /// Значение СНИЛСа
        /// </summary>
        public string Snils
        {
            // Reading Snils may create a blank cached document. Writing goes through the document,
            // so its Number change handler decides whether the document joins or leaves IdentDocs.
            get { return SnilsDocument.Number; }
            set { SnilsDocument.Number = value; }
        }

        #region Реквизиты

        private IClientStoplistInfoManager ClientStoplistInfoManager
        {
            get
            {
                if (m_ClientStoplistInfoManager == null)
                {
                    // Resolved once per client instance and reused for every stoplist load and
                    // history save.
                    m_ClientStoplistInfoManager = ServiceLocator.Instance.Resolve<IClientStoplistInfoManager>();
                }
                return m_ClientStoplistInfoManager;
            }
        }

        /// <summary>
        /// Список всех удостоверений личности
        /// </summary>
        public virtual RClientIdentDocCollection IdentDocs
        {
            get
            {
                CheckLoad();
                if (objIdentDocList == null)
                {
                    objIdentDocList = new RClientIdentDocCollection(this);
                    objIdentDocList.Load();
                    // Subscribing after Load means documents read from storage never pass through
                    // IdentDocs_CollectionChanged, so they get no IdentDoc_PropertyChanged
                    // handler. Only the SNILS document picks one up, in SnilsDocument.
                    objIdentDocList.CollectionChanged += IdentDocs_CollectionChanged;
                }

                return objIdentDocList;
            }
        }

        /// <summary>
        /// Список всех действительных удостоверений личности
        /// </summary>
        public RClientIdentDocCollection ActiveIdentDocs
        {
            get
            {
                // Rebuilt from IdentDocs on every read, keeping active, non-deleted documents
                // whose type is not an internal service document. The copy shares the owner of
                // IdentDocs.
                var objList = from entry in IdentDocs
                              where entry.IsActive && !entry.Deleted && !entry.Type.IsInternalServiceDocument
                              select entry;

                objActiveIdentDocList = new RClientIdentDocCollection(objList, IdentDocs.Owner);
                return objActiveIdentDocList;
            }
        }

        /// <summary>
        /// Коллекция действительных документов, которые можно использовать для идентификации
        /// </summary>
        public RClientIdentDocCollection ClientIdentifyActiveIdentDocs
        {
            get
            {
                // Builds on ActiveIdentDocs, so an active ForClientIdent document of an
                // internal-service type is still left out.
                var objList = from entry in ActiveIdentDocs
                              where entry.Type.ForClientIdent
                              select entry;

                objActiveForClientIdentDocList = new RClientIdentDocCollection(objList, IdentDocs.Owner);
                return objActiveForClientIdentDocList;
            }
        }

        /// <summary>
        /// Список всех действительных удостоверений личности для анкеты
        /// </summary>
        public RClientIdentDocCollection MakeAgreeActiveIdentDocs
        {
            get
            {
                // Same base filter as ClientIdentifyActiveIdentDocs, but it selects on the type's
                // ForMakeAgree instead.
                var objList = from entry in ActiveIdentDocs
                              where entry.Type.ForMakeAgree
                              select entry;

                objActiveForMakeAgreeIdentDocList = new RClientIdentDocCollection(objList, IdentDocs.Owner);
                return objActiveForMakeAgreeIdentDocList;
            }
        }

        /// <summary>
        /// Контактная информация
        /// </summary>
        public virtual RContactInfoCollection ContactInfoCollection
        {
            get
            {
                CheckLoad();
                if (objContactInfoCollection == null)
                {
                    objContactInfoCollection = new RContactInfoCollection(this, false);
                    objContactInfoCollection.Load();
                }
                return objContactInfoCollection;
            }
            // An assigned collection bypasses CheckLoad and Load. NeedToSave and VirtSave then use
            // its Changed flag.
            set { objContactInfoCollection = value; }
        }

        /// <summary>
        /// Adds the property handler to each incoming document and removes it from each outgoing
        /// one. An incoming SNILS document that is not the cached one replaces the cache, moves the
        /// Number handler to it and announces the change, so the most recently added SNILS document
        /// becomes SnilsDocument.
        /// </summary>
        private void IdentDocs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // подписываемся на event изменения свойств у новых элементов коллекции
            if (e.NewItems != null)
            {
                foreach (var doc in e.NewItems.OfType<RClientIdentDoc>())
                {
                    doc.PropertyChanged += IdentDoc_PropertyChanged;
                    // When the cached document itself is added (from
                    // m_SnilsDocument_PropertyChanged), it equals m_SnilsDocument and only gets
                    // IdentDoc_PropertyChanged.
                    if (doc is RSnilsIdentDoc && doc != m_SnilsDocument)
                    {
                        if (m_SnilsDocument != null)
                            m_SnilsDocument.PropertyChanged -= m_SnilsDocument_PropertyChanged;
                        m_SnilsDocument = doc as RSnilsIdentDoc;
                        m_SnilsDocument.PropertyChanged += m_SnilsDocument_PropertyChanged;
                        RaisePropertyChanged(() => SnilsDocument);
                    }
                        
                }
            }
            // отписываемся от event в удаленных элементах коллекции
            if (e.OldItems != null)
            {
                foreach (var doc in e.OldItems.OfType<RClientIdentDoc>())
                {
                    doc.PropertyChanged -= IdentDoc_PropertyChanged;
                }
            }
            // сбрасываем фильтрованные вьюхи
            objActiveIdentDocList = null;

            RaisePropertyChanged(() => ActiveIdentDocs);
            RaisePropertyChanged(() => ClientIdentifyActiveIdentDocs);
        }

        private void IdentDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the Deleted flag matters here. Any document's deletion refreshes
            // the filtered views, because their filters exclude deleted entries.
            if (e.PropertyName == "Deleted")
            {
                var objDoc = sender as RSnilsIdentDoc;
                if (objDoc != null && objDoc.Deleted)
                {
                    // Number is cleared on whatever SnilsDocument returns at this point: the
                    // cached document, or, when the cache is empty, a looked-up or newly created
                    // one.
                    SnilsDocument.Number = string.Empty;
                    // Dropping the cache makes the next SnilsDocument read search IdentDocs again
                    // for an active, non-deleted SNILS document, or create a blank one.
                    if (objDoc == m_SnilsDocument)
                    {
                        m_SnilsDocument.PropertyChanged -= m_SnilsDocument_PropertyChanged;
                        m_SnilsDocument = null;
                    }
                }
                // сбрасываем фильтрованные вьюхи
                objActiveIdentDocList = null;
                RaisePropertyChanged(() => ActiveIdentDocs);
                RaisePropertyChanged(() => ClientIdentifyActiveIdentDocs);
            }
        }

        /// <summary>
        /// Коллекция адресов клиента
        /// </summary>
        public virtual RAddressCollection Addresses
        {
            get
            {
                CheckLoad();
                if (objAddresses == null)
                {
                    objAddresses = new RAddressCollection(this);
                    objAddresses.Load();
                }
                return objAddresses;
            }
            set { objAddresses = value; }
        }

        /// <summary>
        /// Коллекция адресов для информирования клиента о возможных рисках
        /// </summary>
        public ClientNotificationDeliveryAddresses SpecialNotificationAddresses
        {
            get
            {
                if (objSpecialNotificationAddresses == null)
                {
                    // Uses the ID as it stands now. For a new client that ID may change on save,
                    // which is why VirtSave copies ID again.
                    objSpecialNotificationAddresses = new ClientNotificationDeliveryAddresses(ID);
                }
                return objSpecialNotificationAddresses;
            }
        }

        public RCutOfHistory GetLastCutOfHistory()
        {
            return RCutOfHistory.GetObjectCutOfHistoryOnDate(this);
        }
        
        /// <summary>
        /// Коллекция расписаний клиента
        /// </summary>
        public RObjectScheduleCollection ScheduleCollection
        {
            get
            {
                if (objScheduleCollection == null)
                {
                    objScheduleCollection = new RObjectScheduleCollection(this);
                    objScheduleCollection.Load();
                }
                return objScheduleCollection;
            }
        }

        /// <summary>
        /// Признаки "Физлицо является ПДЛ, ФТ"
        /// </summary>
        public virtual RPodFT PodFT
        {
            get
            {
                CheckLoad();
                if (objPodFT == null)
                {
                    objPodFT = new RPodFT(this);
                    objPodFT.Load();
                }
                return objPodFT;
            }
        }
        #endregion Реквизиты

        #region Стоп-листы

        /// <summary>
        /// Совпадения клиента со стоп-листами
        /// </summary>
        public IStoplistMatchesList StoplistMatches
        {
            get
            {
                if (m_StoplistMatches == null)
                {
                    // The entries must be loaded before GetClientStoplistInfo is asked for the
                    // info whose current entries become the cached matches.
                    ClientStoplistInfoManager.LoadClientStoplistEntries(this);
                    m_ClientStoplistInfo = ClientStoplistInfoManager.GetClientStoplistInfo();
                    m_StoplistMatches = m_ClientStoplistInfo.CurrentStoplistEntries;
                }
                return m_StoplistMatches;
            }
        }

        /// <summary>
        /// Стоп-листы, в которых найден клиент
        /// </summary>
        public IList<IStoplist> Stoplists
        {
            get { return StoplistMatches.Stoplists; }
        }

        /// <summary>
        /// Записи стоп-листов, совпавшие с клиентом
        /// </summary>
        public IList<IStoplistEntry> StoplistEntries
        {
            // Builds a new list from the matches on every read; the first read of any stoplist
            // property triggers the load.
            get { return StoplistMatches.Select(match => match.StoplistEntry).ToList(); }
        }

        #endregion Стоп-листы

        /// <summary>
        /// Надо ли сохранять свойства объекта
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                // Returns true as soon as one part reports changes. Collections that were never
                // loaded are null and count as unchanged. PodFT is asked through NeedToSave, the
                // others through Changed.
                if (base.NeedToSave)
                    return true;
                if (objAddresses != null && objAddresses.Changed)
                    return true;
                if (objIdentDocList != null && objIdentDocList.Changed)
                    return true;
                if (objContactInfoCollection != null && objContactInfoCollection.Changed)
                    return true;
                if (objSpecialNotificationAddresses != null && objSpecialNotificationAddresses.Changed)
                    return true;
                if (objScheduleCollection != null && objScheduleCollection.Changed)
                    return true;
                if (objPodFT != null && objPodFT.NeedToSave)
                    return true;

                return false;
            }
        }

        #endregion Properties

        #region Интерфейсные свойства

        ICollection<IAddress> IObjectWithAddresses.Addresses
        {
            // These interface members return new lists, so adding to or removing from them leaves
            // the client's collections untouched. Use AddNewIdentDoc to add a document.
            get { return new List<IAddress>(Addresses); }
        }

        ICollection<INaturalIdentDoc> INatural.IdentDocs
        {
            get { return new List<INaturalIdentDoc>(IdentDocs); }
        }

        ICollection<INaturalIdentDoc> INatural.ActiveIdentDocs
        {
            get { return new List<INaturalIdentDoc>(ActiveIdentDocs); }
        }

        ICollection<INaturalIdentDoc> INatural.ClientIdentifyActiveIdentDocs
        {
            get { return new List<INaturalIdentDoc>(ClientIdentifyActiveIdentDocs); }
        }

        ICollection<INaturalIdentDoc> INatural.MakeAgreeActiveIdentDocs
        {
            get { return new List<INaturalIdentDoc>(MakeAgreeActiveIdentDocs); }
        }

        IContactInfoCollection IObjectWithContactInfo.ContactInfoCollection
        {
            get { return ContactInfoCollection; }
        }

        ICountry INatural.Citizenship { get { return Citizenship; } }

        INaturalIdentDoc INatural.AddNewIdentDoc(INaturalIdentDocType p_objTypicalIdentDoc, bool p_bIsActive)
        {
            // Adding to IdentDocs raises CollectionChanged. A SNILS document added this way
            // therefore becomes the cached SnilsDocument.
            INaturalIdentDoc objIdentDoc = RClientIdentDocTypeManager.CreateIdentDoc(p_objTypicalIdentDoc, p_bIsActive, this);
            IdentDocs.Add(objIdentDoc as RClientIdentDoc);
            return objIdentDoc;
        }

        IObjectScheduleCollection IObjectWithSchedulies.ScheduleCollection
        {
            get { return ScheduleCollection; }
        }
        #endregion Интерфейсные свойства

        #region Constructors

        public RClient()
        {
            // Each constructor calls the virtual Initialization, so an override such as
            // RBailiffClient's runs before the derived constructor body.
            Initialization();
        }

        public RClient(bool bNew) : base(bNew)
        {
            Initialization();
        }

        public RClient(decimal p_nID, long p_nTypeID)
            : base(p_nID, p_nTypeID)
        {
            Initialization();
        }

        #endregion Constructors

        public void Create()
        {
            // Marks the object as new and records the current environment's department as the
            // creator.
            New = true;
            CreatorDepartment = REnvironment.Current.Department;
        }

        #region Validate

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // Errors accumulate: the base checks come first, then every check below that applies,
            // without stopping at the first failure.
            IErrorCollection objErrors = base.VirtValidateBeforeSaving(provider);

            // проверяем на смешение языковых раскладок
            if (NAMF.IsDifferentKeyboardLayouts())
                objErrors.Add(new RError("TEXT", "Фамилия задана символами различных клавиатурных раскладок"));
            if (NAMI.IsDifferentKeyboardLayouts())
                objErrors.Add(new RError("TEXT", "Имя задано символами различных клавиатурных раскладок"));
            if (NAMO.IsDifferentKeyboardLayouts())
                objErrors.Add(new RError("TEXT", "Отчество задано символами различных клавиатурных раскладок"));

            // Counts only documents usable for identification. For example, a client whose only
            // active document has a type without ForClientIdent still gets this error.
            if (IsValidateIdentDoc && ClientIdentifyActiveIdentDocs.Count() == 0)
                objErrors.Add(new RError("TEXT", "Не задано ни одно действительное удостоверение личности"));

            if (IsValidateContactInfo)
                objErrors.AddRange(ContactInfoCollection.ValidateContacts());

            if (IsValidateAddresses)
                objErrors.AddRange(Addresses.ValidateAddresses());

            if (IsValidateSchedulies)
                objErrors.AddRange(ScheduleCollection.ValidateSchedulies());

            return objErrors;
        }
        
        protected override IErrorCollection VirtValidateAfterSaving(IRSaveProvider provider)
        {
            // Runs after the record is stored. The tree check receives the bank operation from the
            // provider's script state, and its errors are appended before those of the
            // identity-document check.
            var objErrors= base.VirtValidateAfterSaving(provider);

            var objValidationTreeService = new ClientTreeValidationService(this, provider.ScriptState.BankOperation);
            objValidationTreeService.Execute(provider);
            objErrors.AddRange(objValidationTreeService.ValidationErrors);

            var objIdentdocValidationService = new ClientIdentdocValidationService(this);
            objIdentdocValidationService.Execute(provider);
            objErrors.AddRange(objIdentdocValidationService.ValidationErrors);

            return objErrors;
        }

        public IErrorCollection FullValidate(IRSaveProvider provider)
        {
            // Appends the after-saving checks to the result of Validate, using the given provider.
            var errors = Validate();
            errors.AddRange(VirtValidateAfterSaving(provider));
            return errors;
        }
        #endregion Validate

        public void FixDeathFact(IRSaveProvider p_objConnection, IScriptState p_objScriptState)
        {
            RFixClientDeathFact objFix = new RFixClientDeathFact(this, p_objScriptState);
            objFix.Execute(p_objConnection);
        }

        /// <summary>
        /// Перечитать список стоп-листов
        /// </summary>
        public void RefreshStoplists()
        {
            if (m_ClientStoplistInfo != null)
                m_ClientStoplistInfo.ReReadCurrentMatches();
            // Clearing the cache makes the next StoplistMatches read load entries again and
            // replace m_ClientStoplistInfo. If matches were never loaded, only this reset happens.
            m_StoplistMatches = null;
        }

        /// <summary>
        /// Обновляет дату изменения клиента
        /// </summary>
        public void UpdateModifyDate(IRSaveProvider pConnection, DateTime modifyDate)
        {
            // The in-memory date is set first, and the service then writes it through the given
            // connection.
            ModifyDate = modifyDate;
            var service = new ClientSetPersonChangeDateService(this);
            service.Execute(pConnection);
        }

        /// <summary>
        /// Загружает объект из истории
        /// </summary>
        /// <param name="htid">Id записи в истории</param>
        /// <returns>Объект, загруженный из истории</returns>
        public static RClient LoadFromHistory(decimal htid)
        {
            RClient objClient = null;

            // The history snapshot class is itself an RClient; it is loaded by history record ID
            // rather than client ID.
            var objCutOfHistory = new RClientCutOfHistory(htid);
            objCutOfHistory.Load();
            objClient = objCutOfHistory;

            return objClient;
        }

        /// <summary>
        /// Hides the inherited static method with the same signature; deletion is delegated to the
        /// FATCA document service.
        /// </summary>
        public new static void DeleteFatcaDocument(RBaseClient client, IRSaveProvider pConnection)
        {
            var service = new ClientFatcaDocumentDeleteService(client);
            service.Execute(pConnection);
        }

        #region RSavedObject
        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);
            // The type ID comes from the stored row after the base load, so it replaces the value
            // Initialization set. For example, RBailiffClient's 639 gives way to the stored
            // N31TPID.
            SetTypeID(Convert.ToInt64(rec["N31TPID"]));
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Name trimming and the modification time are applied before base.VirtSave, so the
            // stored record carries them.
            TrimFio();

            ModifyDate = DateTime.Now;   // перед записью обновляем информацию об изменении

            base.VirtSave(pConnection);

            // Dependent collections are saved after base.VirtSave. For a new client, the ID
            // returned through p_nCLID is therefore already set.
            if (objAddresses != null && objAddresses.Changed)
            {
                objAddresses.Save(pConnection);
            }
            if (objContactInfoCollection != null && objContactInfoCollection.Changed)
            {
                objContactInfoCollection.Save(pConnection);
            }
            if (objIdentDocList != null && objIdentDocList.Changed)
            {
                objIdentDocList.Save(pConnection);
            }
            // Goes through the property, not the field, so it creates the object now if it was
            // never read. That object starts from the ID assigned by base.VirtSave, and it is
            // saved only when its NeedToSave is true.
            if (SpecialNotificationAddresses != null && SpecialNotificationAddresses.NeedToSave)
            {
                SpecialNotificationAddresses.ClientID = ID;
                SpecialNotificationAddresses.Save(pConnection);
            }
            if (objScheduleCollection != null && objScheduleCollection.Changed)
            {
                objScheduleCollection.Save(pConnection);
            }
            // PodFT is saved whenever it has been loaded, whether or not NeedToSave reports
            // changes.
            if (objPodFT != null)
            {
                objPodFT.Save(pConnection);
            }

            // Stoplist history is written at save time only for a client being stored for the
            // first time.
            if (New)
            {
                ClientStoplistInfoManager.SaveClientStoplistHistory(pConnection, this);
            }
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // сохранить информацию о том, чтобы добавить строчки в историю со статусом 0
            ClientStoplistInfoManager.SaveClientStoplistHistory(provider, this);
            DeleteFatcaDocument(this, provider);
            base.VirtDelete(provider);
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var objErrors = base.VirtCheckValue(propName, propValue);

            // A null AccessTag is rejected; other values pass to whatever the base check decided.
            if (propName == "AccessTag" && propValue == null)
                objErrors.Add(new RError("TEXT", "Не задан тип доступа к клиенту"));
            return objErrors;
        }
        #endregion RSavedObject

        #region Event handlers

        private void m_SnilsDocument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a document that is not yet stored is moved in or out of IdentDocs. For a stored
            // SNILS document, changing Number just edits it in place.
            if (m_SnilsDocument.New)
            {
                if (e.PropertyName == "Number")
                {
                    // Example: typing a number into the blank document adds it to IdentDocs.
                    // Clearing the number again removes it, so an empty SNILS document never stays
                    // in the collection.
                    if (string.IsNullOrEmpty(m_SnilsDocument.Number))
                    {
                        // если документ создан но значение не присвоено - удаляем его из коллекции IdentDocs
                        IdentDocs.Remove(m_SnilsDocument);
                    }
                    else if (IdentDocs.Exist(m_SnilsDocument) == false)
                    {
                        // если присвоено значение но документ отсутствует в коллекции - добавлям
                        m_SnilsDocument.Deleted = false;
                        // Deleted is reset first so that a document marked deleted earlier
                        // re-enters the collection as live; the Add then raises CollectionChanged.
                        IdentDocs.Add(m_SnilsDocument);
                    }
                }
            }
        }
        #endregion
    }
}
