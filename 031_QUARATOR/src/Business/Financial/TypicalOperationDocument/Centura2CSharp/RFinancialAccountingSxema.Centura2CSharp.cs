/*
 * Holds the scheme attached to a typical operation document, along with nine child collections
 * that describe it. Each collection is read lazily from the database through a load service keyed
 * by BalanceBaseID. The scheme shares its ID with its document, and the balance flag carried in
 * TypeID decides whether child rows are looked up by that ID or by its negation. Collections
 * register in a shared list on first access, which pre-save validation walks after forcing all of
 * them to load. Saving first purges deleted children, then saves the loaded collections, runs a
 * server-side scheme validation and raises a save event for the document. The class also gives
 * condition editors their functions and variables, reports and remaps referenced accounts and
 * documents, and detects conflicts with one aggregated SQL query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using JetBrains.Annotations;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial.FinOperationsMemoOrder;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.TypeManager.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.BANK_TOPOLOGY;
using QUARATOR.BankTopology;
using QUARATOR.Collection;
using QUARATOR.Money;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// A scheme has no identity of its own: its ID is that of the typical operation document, and
    /// TypeID separates the balance variant from the non-balance one. Child collections stay null
    /// until first read, so NeedToSave, VirtDelete and VirtSave, which only inspect loaded state,
    /// never trigger database access.
    /// </summary>
    [RSavedClassProperty("ID", "ID")]
    
    class RFinancialAccountingSxema : RTypicalObject,
         IConditionBuilderDataProvider
    {
        #region Fields

        /// <summary>
        /// Cached owning document. The TypicalOperationDocument getter fills it on demand, while
        /// VirtGetName reads the field directly so that naming never forces a load.
        /// </summary>
        private RTypicalOperationDocument m_TypicalOperationDocument;
        /// <summary>
        /// Each collection field below is null until its property is first read. A null field means
        /// nothing was loaded, and the save, delete and change checks skip it.
        /// </summary>
        private RAccountDefinitionCollection m_AccountDefinitionCollection;
        private RFinSummCollectionOld m_SummCollection;
        private RTypicalWireCollection m_TypicalWireCollection;
        private RCardDetailTemplateCollection m_CardDetailTemplateCollection;
        private RTypicalDocumentValidationRuleCollection m_TypicalDocumentValidationRuleCollection;
        private RCourseRateCriteriaDefinitionCollection m_CourseRateCriteriaDefinitionCollection;
        private RCurrencyReestrTemplateCollection m_CurrencyReestrTemplateCollection;
        private RTypicalAnalyticalSignCollection m_TypicalAnalyticalSignCollection;
        private RTaxAccountingDetailTemplateCollection m_TaxAccountingDetailTemplateCollection;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the document with the same ID as the scheme, creating it in EditSave mode on
        /// first use. Any failure while constructing it is rethrown as a new Exception whose
        /// message carries the scheme ID.
        /// </summary>
        public RTypicalOperationDocument TypicalOperationDocument
        {
            get
            {
                if (m_TypicalOperationDocument == null)
                {
                    try
                    {
                        m_TypicalOperationDocument = new RTypicalOperationDocument(ID, ObjectUsingMode.EditSave);

                        // A scheme read from XML sets the document's _IsLoad flag, so the
                        // document's loaded state matches the scheme's.
                        if (IsLoadedFromXmlInternal)
                        {
                            m_TypicalOperationDocument._IsLoad = true;
                        }
                    }
                    catch
                    {
                        throw new Exception("Oшибка загрузки типового операционного документа ID=" + ID +
                                            " на который ссылается схема разложения ");
                    }
                }
                return m_TypicalOperationDocument;
            }
            // Lets internal callers inject an existing document so the lazy creation in the getter
            // is skipped.
            internal set
            {
                m_TypicalOperationDocument = value;
            }
        }
        
        #endregion

        #region Overrides
        
        /// <summary>
        /// Set to true the first time reading the document name throws, so later VirtGetName calls
        /// go straight to the fallback text and do not retry.
        /// </summary>
        private bool _nameErr;

        /// <summary>
        /// Builds the display name from the cached document's name when possible. Example: with no
        /// cached document and ID 42, the result is the fixed prefix followed by
        /// TypicalOperationDocumentID=42. With ID 0 or below it falls back to base.GetName().
        /// </summary>
        protected override string VirtGetName()
        {
            string res = null;

            // Reads the field, not the property, so that naming a scheme whose document was never
            // created does not create one.
            if (m_TypicalOperationDocument != null && !_nameErr)
            {
                try
                {
                    res = "Схема разложения " + m_TypicalOperationDocument.Name;
                }
                catch
                {
                    _nameErr = true;
                }
            }
            
            if (res == null)
            {
                if (ID > 0)
                {
                    res = "Схема разложения TypicalOperationDocumentID=" + ID;
                }
                else
                {
                    res = base.GetName();
                }
            }
            return res;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Collections in the order of their first access. Each lazy property adds its collection
        /// here once, and VirtValidateBeforeSaving iterates this list.
        /// </summary>
        private List<System.Collections.IList> _chaildCollections = new List<System.Collections.IList>();
        internal RFinancialAccountingSxema()
        {
        }

        /// <summary>
        /// Builds a scheme for an existing document. The scheme takes over the document's ID, is
        /// flagged as loaded, and gets the balance or non-balance type according to isBalance,
        /// which IsBalance later reads back from TypeID.
        /// </summary>
        internal RFinancialAccountingSxema(RTypicalOperationDocument typicalOperationDocument, ObjectUsingMode usingMode, bool isBalance)
            : base(usingMode)
        {
            SetID(typicalOperationDocument.ID);
            _IsLoad = true;

            m_TypicalOperationDocument = typicalOperationDocument;
            if (isBalance)
                SetTypeID(RObjectStandardTypes.FinancialAccountingSxema);
            else
                SetTypeID(RObjectStandardTypes.FinancialAccountingSxemaNoBalanse);
        }

        public bool IsBalance { get{return TypeID == (long)RObjectStandardTypes.FinancialAccountingSxema;} }

        /// <summary>
        /// Key passed to every child load service and to the scheme validation service. It is the
        /// document ID for balance schemes and its negation otherwise, so for document 42 a
        /// non-balance scheme uses -42. Reading it goes through the TypicalOperationDocument
        /// property and may therefore create the document.
        /// </summary>
        internal long BalanceBaseID
        {
            get
            {
                
                long id = (long) TypicalOperationDocument.ID;
                if (!IsBalance)
                {
                    return -id;
                }
                
                return id;
            }
        }

        /// <summary>
        /// Reports a pending save if the base object changed or any already loaded collection
        /// reports Changed. Checks stop at the first true, and collections that were never read are
        /// skipped rather than loaded.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool res = base.NeedToSave;
                if (!res && m_TypicalAnalyticalSignCollection != null)
                    res = m_TypicalAnalyticalSignCollection.Changed;
                if (!res && m_AccountDefinitionCollection != null)
                    res = m_AccountDefinitionCollection.Changed;
                if (!res && m_SummCollection != null)
                    res = m_SummCollection.Changed;
                if (!res && m_TypicalWireCollection != null)
                    res = m_TypicalWireCollection.Changed;
                if (!res && m_CardDetailTemplateCollection != null)
                    res = m_CardDetailTemplateCollection.Changed;
                if (!res && m_TypicalDocumentValidationRuleCollection != null)
                    res = m_TypicalDocumentValidationRuleCollection.Changed;
                if (!res && m_CourseRateCriteriaDefinitionCollection != null)
                    res = m_CourseRateCriteriaDefinitionCollection.Changed;
                if (!res && m_CurrencyReestrTemplateCollection != null)
                    res = m_CurrencyReestrTemplateCollection.Changed;
                if (!res && m_TaxAccountingDetailTemplateCollection != null)
                    res = m_TaxAccountingDetailTemplateCollection.Changed;

                return res;
            }
        }

        #endregion

      

        #region Загрузка коллекции методов разложения

        /// <summary>
        /// Double-checked lazy load. The unlocked read handles the common case, and the second read
        /// inside the lock on SyncObject keeps two threads from both loading and registering the
        /// collection.
        /// </summary>
        [LoadedCollection(new object[]{"$this"}, ItemType = typeof(RAccountDefinition))]
        public RAccountDefinitionCollection AccountDefinitionCollection
        {
            get
            {
                RAccountDefinitionCollection tmp = m_AccountDefinitionCollection;
                if (tmp == null)
                {
                    lock (SyncObject)
                    {
                        tmp = m_AccountDefinitionCollection;
                        if (tmp == null)
                        {
                            tmp = GetAccountDefinitionCollection();
                            m_AccountDefinitionCollection = tmp;
                            // Registration happens only on the thread that performed the load, so
                            // each collection enters _chaildCollections exactly once.
                            _chaildCollections.Add(m_AccountDefinitionCollection);
                        }
                    }
                }
                return tmp;
            }
        }

        /// <summary>
        /// For a New scheme, returns an empty collection without touching the database. Otherwise,
        /// one RAccountDefinition owned by this scheme is created and filled from the reader for
        /// each row returned for BalanceBaseID. The provider and reader are disposed even if a row
        /// fails to load, and the exception then propagates out of the property getter.
        /// </summary>
        private RAccountDefinitionCollection GetAccountDefinitionCollection()
        {

                var res = new RAccountDefinitionCollection();
                if (!New)
                {
                    using (IRSaveProvider con = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        // The service receives BalanceBaseID, so a non-balance scheme reads rows
                        // stored under the negated document ID.
                        var service = new RTypicalAccountsLoadService(BalanceBaseID);
                        using (IRDataReader reader = service.GetDataReader(con))
                            while (reader.Read())
                            {
                                RAccountDefinition item = null;
                                    item = new RAccountDefinition(this);
                                    item.Load(reader);

                                    res.Add(item);

                            }
                    }
                }

                return res;



            }

        #endregion

        #region Загрузка коллекции  транспортных проводок

        /// <summary>
        /// Locked, lazily loaded and registered in the same way as AccountDefinitionCollection.
        /// </summary>
        [LoadedCollection(new object[]{"$this"}, ItemType = typeof(RTypicalWire))]
        public RTypicalWireCollection TypicalWireCollection
        {
            get
            {
                RTypicalWireCollection tmp = m_TypicalWireCollection;
                if (tmp == null)
                {
                    lock (SyncObject)
                    {
                        tmp = m_TypicalWireCollection;
                        if (tmp == null)
                        {
                            tmp = GetTypicalWireCollection();
                            m_TypicalWireCollection = tmp;
                            _chaildCollections.Add(m_TypicalWireCollection);
                        }
                    }
                }
                return tmp;
            }
        }
        
        /// <summary>
        /// Same pattern as GetAccountDefinitionCollection, reading wire rows through
        /// RTypicalWiresLoadService with the same BalanceBaseID key.
        /// </summary>
        private RTypicalWireCollection GetTypicalWireCollection()
        {
            var res = new RTypicalWireCollection();
            if (!New)
            {
                using (IRSaveProvider con = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    var service = new RTypicalWiresLoadService(BalanceBaseID);
                    using (IRDataReader reader = service.GetDataReader(con))
                        while (reader.Read())
                        {
                            var item = new RTypicalWire(this);
                            item.Load(reader);
                            res.Add(item);
                        }
                }
            }

            return res;
        }
        #endregion

        #region Загрузка коллекции аналитики

        /// <summary>
        /// The attribute names CreateRTypicalAnalyticalSignFromXML as the item factory because the
        /// item class depends on the sign type and cannot come from one constructor.
        /// </summary>
        [LoadedCollection(ItemConstructorMetodName = "CreateRTypicalAnalyticalSignFromXML")]
        public RTypicalAnalyticalSignCollection AnalyticalSignCollection
        {
            get
            {
                RTypicalAnalyticalSignCollection tmp = m_TypicalAnalyticalSignCollection;
                if (tmp == null)
                {
                    lock (SyncObject)
                    {
                        tmp = m_TypicalAnalyticalSignCollection;
                        if (tmp == null)
                        {
                            tmp = GetTypicalAnalyticalSignCollection();
                            m_TypicalAnalyticalSignCollection = tmp;
                            _chaildCollections.Add(m_TypicalAnalyticalSignCollection);
                        }
                    }
                }
                return tmp;
            }
        }

        /// <summary>
        /// Reads the node's SignType value and maps it to the matching subclass through
        /// CreateRTypicalAnalyticalSign. Enum.TryParse accepts a member name or a numeric string;
        /// anything else, including null or empty text, fails to parse and throws with the
        /// offending value in the message.
        /// </summary>
        public RTypicalAnalyticalSign CreateRTypicalAnalyticalSignFromXML(XmlNode node)
        {
            RTypicalAnalyticalSignType result;
            var signType = XMLHelper.GetValueSafety(node, "SignType");
            if (Enum.TryParse(signType, out result))
            {
                return CreateRTypicalAnalyticalSign(result);
            }
            throw new Exception("Невозможно распарсить значение тега \"SignType\"="+signType);
        }


        /// <summary>
        /// Each row's N07TYPE column is read as an integer and cast to the sign type before the
        /// item is created, because the subclass must be chosen before Load can fill it. The cast
        /// does not check the value, so an unknown number still yields an expression sign.
        /// </summary>
        private RTypicalAnalyticalSignCollection GetTypicalAnalyticalSignCollection()
        {
            var res = new RTypicalAnalyticalSignCollection();
            if (!New)
            {
                using (IRSaveProvider con = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    var service = new RTypicalAnalyticalSignCollectionLoadService(BalanceBaseID);
                    using (IRDataReader reader = service.GetDataReader(con))
                        while (reader.Read())
                        {
                            var t = (RTypicalAnalyticalSignType)(Convert.ToInt32(reader["N07TYPE"]));
                            var item = CreateRTypicalAnalyticalSign(t);
                            // Load runs before the filter below because the name is only known
                            // afterwards. Rows whose name begins with FF. are then dropped, so
                            // this scheme's save and delete never see them.
                            item.Load(reader);
                            // фильтр чтобы не подклеивать группы комиссионных ставок 
                            if (!item.Name.StartsWith("FF."))
                            {
                                res.Add(item);
                            }
                            
                        }
                }
            }

            return res;
        }

        /// <summary>
        /// Only ADD_INFO maps to the additional-info subclass; every other sign type, known or not,
        /// becomes an expression sign. VirtDelete relies on this split and marks only the
        /// additional-info kind as deleted.
        /// </summary>
        private RTypicalAnalyticalSign CreateRTypicalAnalyticalSign(RTypicalAnalyticalSignType type)
        {
            RTypicalAnalyticalSign item;
            if (type == RTypicalAnalyticalSignType.ADD_INFO)
            {
                item = new RTypicalAnalyticalSignAsDopInfo(this);
            }
            else
            {
                item = new RTypicalAnalyticalSignAsExpression(this);
            }
            return item;
        }

        #endregion
        #region Загрузка коллекций подотчетных сумм
        /// <summary>
        /// Unlike the other collections, there is no New check or reader loop here. The collection
        /// gets this scheme as its owner and is built only by its own constructor.
        /// </summary>
        private RFinSummCollectionOld GetSummCollection()
        {
            var res = new RFinSummCollectionOld(this);


            return res;
        }

        /// <summary>
        /// Locked, lazily loaded and registered like the other child collections. Its items also
        /// serve as variables for the condition editor.
        /// </summary>
        [LoadedCollection(new object[] { "$this" })]
        public RFinSummCollectionOld SummCollection
        {
            get
            {
                RFinSummCollectionOld tmp = m_SummCollection;
                if (tmp == null)
                {
                    lock (SyncObject)
                    {
                        tmp = m_SummCollection;
                        if (tmp == null)
                        {
                            tmp = GetSummCollection();
                            m_SummCollection = tmp;
                            _chaildCollections.Add(m_SummCollection);
                        }
                    }
                }
                return tmp;
            }
        }

        #endregion

      
        #region Загрузка коллекции  шаблонов деталировок карточек счетов

        /// <summary>
        /// Same double-checked load and registration as the other collection properties.
        /// </summary>
        [LoadedCollection(new object[]{"$this"})]
        public RCardDetailTemplateCollection CardDetailTemplateCollection
        {
            get
            {
                RCardDetailTemplateCollection tmp = m_CardDetailTemplateCollection;
                if (tmp == null)
                {
                    lock (SyncObject)
                    {
                        tmp = m_CardDetailTemplateCollection;
                        if (tmp == null)
                        {
                            tmp = GetCardDetailTemplateCollection();
                            m_CardDetailTemplateCollection = tmp;
                            _chaildCollections.Add(m_CardDetailTemplateCollection);
                        }
                    }
                }
                return tmp;
            }
        }
        
        /// <summary>
        /// Reads card detail templates for BalanceBaseID. A New scheme gets an empty collection and
        /// no database call.
        /// </summary>
        private RCardDetailTemplateCollection GetCardDetailTemplateCollection()
        {
            var res = new RCardDetailTemplateCollection();
            if (!New)
            {
                using (IRSaveProvider con = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    var service = new RCardDetailTemplatesLoadService(BalanceBaseID);
                    using (IRDataReader reader = service.GetDataReader(con))
                        while (reader.Read())
                        {
                            var item = new RCardDetailTemplate(this);
                            item.Load(reader);
                            res.Add(item);
                        }
                }
            }

            return res;
        }
        #endregion

        #region Загрузка коллекции правил контроля состава данных документа
        
        /// <summary>
        /// Same double-checked load and registration as the other collection properties.
        /// </summary>
        [LoadedCollection(new object[] { "$this" })]
        public RTypicalDocumentValidationRuleCollection ValidationRulesCollection
        {
            get
            {
                RTypicalDocumentValidationRuleCollection tmp = m_TypicalDocumentValidationRuleCollection;
                if (tmp == null)
                {
                    lock (SyncObject)
                    {
                        tmp = m_TypicalDocumentValidationRuleCollection;
                        if (tmp == null)
                        {
                            tmp = GetTypicalDocumentValidationRuleCollection();
                            m_TypicalDocumentValidationRuleCollection = tmp;
                            _chaildCollections.Add(m_TypicalDocumentValidationRuleCollection);
                        }
                    }
                }
                return tmp;
            }
        }
        /// <summary>
        /// Reads validation rules through RTypicalDocumentCheckersLoadService for BalanceBaseID,
        /// each owned by this scheme. A New scheme gets an empty collection.
        /// </summary>
        private RTypicalDocumentValidationRuleCollection GetTypicalDocumentValidationRuleCollection()
        {
            var res = new RTypicalDocumentValidationRuleCollection();
            if (!New)
            {
                using (var con = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    var service = new RTypicalDocumentCheckersLoadService(BalanceBaseID);
                    using (IRDataReader reader = service.GetDataReader(con))
                        while (reader.Read())
                        {
                            var item = new RTypicalDocumentValidationRule(this);
                            item.Load(reader);
                            res.Add(item);
                        }
                }
            }

            return res;
        }

        #endregion

        #region Загрузка коллекции критериев, по которым определяетсо курс и количество валюты комиссии

        [LoadedCollection(new object[]{"$this"})]
        public RCourseRateCriteriaDefinitionCollection CourseRateCriteriaDefinitionCollection
        {
            get
            {
                RCourseRateCriteriaDefinitionCollection tmp = m_CourseRateCriteriaDefinitionCollection;
                if (tmp == null)
                {
                    lock (SyncObject)
                    {
                        tmp = m_CourseRateCriteriaDefinitionCollection;
                        if (tmp == null)
                        {
                            tmp = GetCourseRateCriteriaDefinitionCollection();
                            m_CourseRateCriteriaDefinitionCollection = tmp;
                            _chaildCollections.Add(m_CourseRateCriteriaDefinitionCollection);
                        }
                    }
                }
                return tmp;
            }
        }
        /// <summary>
        /// Reads course rate criteria for BalanceBaseID in the same reader loop as the other
        /// collections; a New scheme skips the database.
        /// </summary>
        private RCourseRateCriteriaDefinitionCollection GetCourseRateCriteriaDefinitionCollection()
        {
            var res = new RCourseRateCriteriaDefinitionCollection();
            if (!New)
            {
                using (IRSaveProvider con = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    var service = new RCourseRateCriteriaDefinitionsLoadService(BalanceBaseID);
                    using (IRDataReader reader = service.GetDataReader(con))
                        while (reader.Read())
                        {
                            var item = new RCourseRateCriteriaDefinition(this);
                            item.Load(reader);
                            res.Add(item);
                        }
                }
            }

            return res;
        }

        #endregion

        #region Загрузка коллекции шаблонов записи в регистр учета 902

        /// <summary>
        /// Reads currency register templates for BalanceBaseID; a New scheme gets an empty
        /// collection.
        /// </summary>
        private RCurrencyReestrTemplateCollection GetCurrencyReestrTemplateCollection()
        {
            var res = new RCurrencyReestrTemplateCollection();
            if (!New)
            {
                using (IRSaveProvider con = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    var service = new RCurrencyReestrTemplatesLoadService(BalanceBaseID);
                    using (IRDataReader reader = service.GetDataReader(con))
                        while (reader.Read())
                        {
                            var item = new RCurrencyReestrTemplate(this);
                            item.Load(reader);
                            res.Add(item);
                        }
                }
            }

            return res;
        }

        [LoadedCollection(new object[] { "$this" })]
        public RCurrencyReestrTemplateCollection CurrencyReestrTemplateCollection
        {
            get
            {
                RCurrencyReestrTemplateCollection tmp = m_CurrencyReestrTemplateCollection;
                if (tmp == null)
                {
                    lock (SyncObject)
                    {
                        tmp = m_CurrencyReestrTemplateCollection;
                        if (tmp == null)
                        {
                            tmp = GetCurrencyReestrTemplateCollection();
                            m_CurrencyReestrTemplateCollection = tmp;
                            _chaildCollections.Add(m_CurrencyReestrTemplateCollection);
                        }
                    }
                }
                return tmp;
            }
        }

        #endregion
        #region Загрузка коллекции  шаблонов детаилизаций бух.проводок.
        /// <summary>
        /// Reads detail templates through RTaxAccountingDetailTemplatesLoadService for
        /// BalanceBaseID; a New scheme gets an empty collection.
        /// </summary>
        private RTaxAccountingDetailTemplateCollection GetTaxAccountingDetailTemplateCollection()
        {
            var res = new RTaxAccountingDetailTemplateCollection();
            if (!New)
            {
                using (IRSaveProvider con = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    var service = new RTaxAccountingDetailTemplatesLoadService(BalanceBaseID);
                    using (IRDataReader reader = service.GetDataReader(con))
                        while (reader.Read())
                        {
                            var item = new RTaxAccountingDetailTemplate(this);
                            item.Load(reader);
                            res.Add(item);
                        }
                }
            }

            return res;
        }

        /// <summary>
        /// Same double-checked load and registration as the other collection properties.
        /// </summary>
        [LoadedCollection(new object[] { "$this" })]
        public RTaxAccountingDetailTemplateCollection TaxAccountingDetailTemplateCollection
        {
            get
            {
                RTaxAccountingDetailTemplateCollection tmp = m_TaxAccountingDetailTemplateCollection;
                if (tmp == null)
                {
                    lock (SyncObject)
                    {
                        tmp = m_TaxAccountingDetailTemplateCollection;
                        if (tmp == null)
                        {
                            tmp = GetTaxAccountingDetailTemplateCollection();
                            m_TaxAccountingDetailTemplateCollection = tmp;
                            _chaildCollections.Add(m_TaxAccountingDetailTemplateCollection);
                        }
                    }
                }
                return tmp;
            }
        }
        #endregion
        
        #region IConditionBuilderDataProvider Members

        /// <summary>
        /// The scheme offers no selectable objects. AvailableObjects returns a new empty collection
        /// on every call, and the minimum count of 0 lets conditions work without any.
        /// </summary>
        int IConditionBuilderDataProvider.MinObjectCount { get { return 0; } }

        int? IConditionBuilderDataProvider.MaxObjectCount { get { return null; } }

        ICollection<IBDObjectReference> IConditionBuilderDataProvider.AvailableObjects
        {
            get 
            {
                var collection =
                    new ObservableCollection<IBDObjectReference>();

                return collection;
            }
        }


        /// <summary>
        /// Названия функции доступные пользователю при создании формул условий
        /// </summary>
        private ICollection<IFunctionDescription> _availableFunctions;
        /// <summary>
        /// The filter runs only on the first access, and the cached result is returned after that.
        /// </summary>
        ICollection<IFunctionDescription> IConditionBuilderDataProvider.AvailableFunctions
        {
            get
            {
                if (_availableFunctions == null)
                {
                    // A function is offered only if its tags include Financial.
                    _availableFunctions = RBaseFunction.FunctionList.FindAll(x => (x.Tags & FunctionTags.Financial) > 0);
                }
                return _availableFunctions;
            }
        }

        /// <summary>
        /// Builds a new list on each call, taking analytic signs first, then summs, then account
        /// definitions, and leaving out items marked Deleted. Example: 3 signs with 1 deleted, 2
        /// summs and 4 definitions give 8 variables. Reading it forces all three collections to
        /// load.
        /// </summary>
        ICollection<IVariableDescription> IConditionBuilderDataProvider.AvailableVariables
        {
            get
            {
                List<IVariableDescription> list = new List<IVariableDescription>();
                foreach (RTypicalAnalyticalSign typicalAnalyticalSign in AnalyticalSignCollection)
                {
                    if (!typicalAnalyticalSign.Deleted)
                        list.Add(typicalAnalyticalSign);
                }

                foreach (RFinSummOld finSummOld in SummCollection)
                {
                    if (!finSummOld.Deleted)
                        list.Add(finSummOld);
                }

                foreach (RAccountDefinition accountDefinition in AccountDefinitionCollection)
                {
                    if (!accountDefinition.Deleted)
                        list.Add(accountDefinition);
                }
                return list;
            }
        }

        IConditionTree IConditionBuilderDataProvider.ConditionTree
        {
            get 
            {
                return null;
            }
        }

        #endregion


        #region Database I/O

        /// <summary>
        /// Marks the scheme and every item of each loaded collection as deleted, then persists
        /// through VirtSave, whose DeleteDeleted calls remove the marked rows. Collections that
        /// were never read are not loaded here, so their rows are not marked.
        /// </summary>
        protected override void VirtDelete([NotNull] IRSaveProvider provider)
        {
            Deleted = true;
            
            if (m_CourseRateCriteriaDefinitionCollection != null)
            {
                foreach (RCourseRateCriteriaDefinition item in m_CourseRateCriteriaDefinitionCollection)
                {
                    item.Deleted = true;
                }
            }

            if (m_TypicalDocumentValidationRuleCollection != null)
            {
                foreach (RTypicalDocumentValidationRule item in m_TypicalDocumentValidationRuleCollection)
                {
                    item.Deleted = true;
                }
            }

            if (m_CardDetailTemplateCollection != null)
            {
                foreach (RCardDetailTemplate item in m_CardDetailTemplateCollection)
                {
                    item.Deleted = true;
                }
            }

            if (m_CurrencyReestrTemplateCollection != null)
            {
                foreach (RCurrencyReestrTemplate item in m_CurrencyReestrTemplateCollection)
                {
                    item.Deleted = true;
                }
            }

            if (m_TypicalWireCollection != null)
            {
                foreach (RTypicalWire item in m_TypicalWireCollection)
                {
                    item.Deleted = true;
                }
            }

            if (m_SummCollection != null)
            {
                foreach (RFinSummOld item in m_SummCollection)
                {
                    item.Deleted = true;
                }
            }
            // Only additional-info signs are marked; expression signs are left as they are when
            // the scheme is deleted.
            if (m_TypicalAnalyticalSignCollection != null)
            {
                foreach (RTypicalAnalyticalSign item in m_TypicalAnalyticalSignCollection)
                {
                    if (item is RTypicalAnalyticalSignAsDopInfo)
                    {
                        item.Deleted = true;
                    }
                }
            }
            if (m_AccountDefinitionCollection != null)
            {
                foreach (RAccountDefinition item in m_AccountDefinitionCollection)
                {
                    item.Deleted = true;
                }
            }


            if (m_TaxAccountingDetailTemplateCollection != null)
            {
                foreach (RTaxAccountingDetailTemplate item in m_TaxAccountingDetailTemplateCollection)
                {
                    item.Deleted = true;
                }
            }

            //что бы не запустился процесс валидации.
            //По сути он не нужен. Удаляются объекты, которые мы зачитали. Что бы проверить объект,
            //надо его сначала прочитать. (Причина: валидация удаленного именно)
            VirtSave(provider);
        }

        /// <summary>
        /// Persists the scheme in a fixed order: realign the document ID, delete marked children,
        /// save the loaded collections, then run server-side validation and raise a save event. All
        /// deletions run before any save.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            // If the document and the scheme disagree on the ID, the scheme's ID wins. The
            // document's New flag is set to true around the assignment and restored afterwards,
            // and each sum is re-pointed at this scheme.
            if (TypicalOperationDocument.ID != ID)
            {
                bool isNew = TypicalOperationDocument.New;
                TypicalOperationDocument.New = true;
                TypicalOperationDocument.ID = ID;
                TypicalOperationDocument.New = isNew;

                if (m_SummCollection != null)
                {
                    foreach (RFinSummOld finSum in m_SummCollection)
                    {
                        finSum.FinancialAccountingSxema = this;
                    }
                }
            }

            if (m_CourseRateCriteriaDefinitionCollection != null)
            {
                m_CourseRateCriteriaDefinitionCollection.DeleteDeleted(provider);
            }

            if (m_TypicalDocumentValidationRuleCollection != null)
            {
                m_TypicalDocumentValidationRuleCollection.DeleteDeleted(provider);
            }

            if (m_CardDetailTemplateCollection != null)
            {
                m_CardDetailTemplateCollection.DeleteDeleted(provider);
            }

            if (m_CurrencyReestrTemplateCollection != null)
            {
                m_CurrencyReestrTemplateCollection.DeleteDeleted(provider);
            }

            if (m_TypicalWireCollection != null)
            {
                m_TypicalWireCollection.DeleteDeleted(provider);
            }

            if (m_SummCollection != null)
            {
                m_SummCollection.DeleteDeleted(provider);
            }

            if (m_TypicalAnalyticalSignCollection != null)
            {
                m_TypicalAnalyticalSignCollection.DeleteDeleted(provider);
            }

            if (m_AccountDefinitionCollection != null)
            {
                m_AccountDefinitionCollection.DeleteDeleted(provider);
            }

            if (m_TaxAccountingDetailTemplateCollection != null)
            {
                m_TaxAccountingDetailTemplateCollection.DeleteDeleted(provider);
            }

            // The save order differs from the deletion order above. Analytic signs and account
            // definitions are saved first, and the rule and template collections last.
            if (m_TypicalAnalyticalSignCollection != null)
            {
                m_TypicalAnalyticalSignCollection.Save(provider);
            }

            if (m_AccountDefinitionCollection != null)
            {
                m_AccountDefinitionCollection.Save(provider);
            }

            if (m_SummCollection != null)
            {
                m_SummCollection.Save(provider);
            }

            if (m_TypicalWireCollection != null)
            {
                m_TypicalWireCollection.Save(provider);
            }

            if (m_CourseRateCriteriaDefinitionCollection != null)
            {
                m_CourseRateCriteriaDefinitionCollection.Save(provider);
            }

            if (m_TypicalDocumentValidationRuleCollection != null)
            {
                m_TypicalDocumentValidationRuleCollection.Save(provider);
            }

            if (m_CardDetailTemplateCollection != null)
            {
                m_CardDetailTemplateCollection.Save(provider);
            }

            if (m_CurrencyReestrTemplateCollection != null)
            {
                m_CurrencyReestrTemplateCollection.Save(provider);
            }
            

            if (m_TaxAccountingDetailTemplateCollection != null)
            {
                m_TaxAccountingDetailTemplateCollection.Save(provider);
            }


            {
                // Runs only after all children are written, using the same BalanceBaseID key as
                // the load services. The save event is raised with the document's ID and TypeID,
                // not the scheme's.
                var service = new RSxemaValidationService(BalanceBaseID);
                service.Execute(provider);

                SetEvent(provider, REventType.OBJECT_SAVE_EVENT_TYPE, TypicalOperationDocument.ID, TypicalOperationDocument.TypeID, 0);
            }
        }

        /// <summary>
        /// Loading only rebuilds the document reference, this time in ObjectUsingMode.None,
        /// replacing any cached one; child collections are left to their lazy getters. A scheme
        /// without a positive ID cannot be loaded and throws InvalidOperationException.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            if (ID > 0)
            {
                {
                    m_TypicalOperationDocument = new RTypicalOperationDocument(ID, ObjectUsingMode.None);
                }
                return;
            }

            throw new InvalidOperationException();
        }

        #endregion

        #region Xml IO

        /// <summary>
        /// XML output and input add nothing beyond the base class.
        /// </summary>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            return base.VirtAppendToXML(parent);
        }

        protected override void VirtLoadFromXML(XmlNode parent)
        {
            base.VirtLoadFromXML(parent);
        }

        #endregion

        #region Referentce, GoTo, Recovery, Conflicts

        /// <summary>
        /// Adds one reference for each distinct nonzero plan account named by any account
        /// definition, including its default method. It also adds one reference for each distinct
        /// operation document named by the wires. Account names are parsed with Convert.ToInt32, so
        /// a non-numeric name throws and a null name counts as 0 and is skipped. Example: names
        /// "12", "12" and "0" yield a single reference to account 12.
        /// </summary>
        public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
        {
            var res = base.GetReferencesOnUsedObjects();

            var usedTypicalAccounts = new List<int>();

            foreach (RAccountDefinition defenition in AccountDefinitionCollection)
            {
                usedTypicalAccounts.Add(Convert.ToInt32(defenition.DefaultAccountDefinitionMethod.TypicalAccountName));
                foreach (RAccountDefinitionMethod method in defenition.AccountDefinitionMethodCollection)
                {

                    usedTypicalAccounts.Add(Convert.ToInt32(method.TypicalAccountName));
                }
            }

            foreach (var account in usedTypicalAccounts.Distinct())
            {
                if (account != 0)
                {
                    res.Add(new CutObject(account,
                                           (long)
                                           RObjectStandardTypes.RAccointingPlanAccount));
                }
            }


            // Wires pointing at the same document yield one reference, checked against addedDocIds
            // by linear search. Example: wires with document IDs 5, 5 and 7 add two references.
            var addedDocIds = new List<CutObject>();

            foreach (RTypicalWire wire in TypicalWireCollection)
            {
                if (!addedDocIds.Exists(x => x.ID == wire.AccountngDocumentID))
                {
                    var co = new CutObject(wire.AccountngDocumentID,
                        (long)RObjectStandardTypes.OperationDocument);
                    addedDocIds.Add(co);
                    res.Add(co);
                }
            }
            return res;
        }

        /// <summary>
        /// Applies ID changes from a recovery run. Each struct whose previous reference matches
        /// this scheme, a plan account or an operation document rewrites the matching ID here. The
        /// account definitions and wires are loaded on demand when those branches need them.
        /// </summary>
        public override void RecoveryUsedObjects(
            IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov)
        {
            base.RecoveryUsedObjects(allLoadedObjects, prov);

            bool isNew;
            foreach (RecoveryObjectStruct reference in allLoadedObjects)
            {

                // Only the balance type is matched here. New is forced to true while the ID is
                // replaced and restored afterwards, and the change is logged as a debug message.
                if (reference.PrevObjectRef.TypeID ==
                    (long)
                    RObjectStandardTypes.FinancialAccountingSxema &&
                    reference.PrevObjectRef.ID == ID)
                {
                    isNew = New;
                    New = true;
                    REnvironment.Current.Protocol.PutDebugMessage(
                        "RecoveryUsedObjects --> Изменен идентификатор схемы разложения " + ID + " => " +
                        reference.NewObjectRef.ID);

                    ID = (reference.NewObjectRef.ID);
                    New = isNew;
                }

                // Account names are strings holding numeric IDs, so old and new values are
                // compared as integers and written back as text. Example: a method naming "100"
                // under a recovery of 100 to 250 becomes "250".
                if (reference.PrevObjectRef.TypeID ==
                    (long)RObjectStandardTypes.RAccointingPlanAccount)
                {

                    foreach (RAccountDefinition defenition in AccountDefinitionCollection)
                    {
                        if (Convert.ToInt32(defenition.DefaultAccountDefinitionMethod.TypicalAccountName) ==
                            reference.PrevObjectRef.ID)
                        {
                            defenition.DefaultAccountDefinitionMethod.TypicalAccountName =
                                reference.NewObjectRef.ID.ToString();
                        }

                        foreach (RAccountDefinitionMethod method in defenition.AccountDefinitionMethodCollection)
                        {
                            if (Convert.ToInt32(method.TypicalAccountName) == reference.PrevObjectRef.ID)
                            {
                                method.TypicalAccountName = reference.NewObjectRef.ID.ToString();
                            }
                        }
                    }
                }

                // Every wire pointing at the old document ID is moved to the new one.
                if (reference.PrevObjectRef.TypeID ==
                    (long)RObjectStandardTypes.OperationDocument)
                {
                    foreach (RTypicalWire wire in TypicalWireCollection)
                    {
                        if (reference.PrevObjectRef.ID == wire.AccountngDocumentID)
                        {
                            wire.AccountngDocumentID = (long)reference.NewObjectRef.ID;
                        }
                    }
                }
            }
        }


      

        /// <summary>
        /// Checks for existing rows tied to this scheme's key, which is the scheme ID negated for
        /// non-balance schemes, and returns at most one ConflictStruct. When no branch matches, the
        /// SQL sum is null, reads as empty text and yields an empty list.
        /// </summary>
        public override List<ConflictStruct> GetConflicts()
        {
            var res = new List<ConflictStruct>();
                decimal id = ID;
                if (!IsBalance)
                {
                    id = -ID;
                }
                // UNION removes duplicate rows, so all branches selecting 1 collapse into one row,
                // and the total is a sum of the distinct values 16, 4 and 1, from 1 to 21.
                // Example: a matching T61 row of the first kind plus any row from the branches
                // that select 1 gives 17.
                const string sql = "Select sum(fl) as fl from\n ( Select  16 as fl from T61 where t61fhtp =:ID  AND nvl(t61obtp,0) != 952\n" +
    @"union 
 Select 4 as flag  from O23  where O23GUID=:GUID and O23OBTP=1178 
and EXISTS (Select 1 from T61 where T61FHTP=O23OBID )
union 
 Select 1   as fl from T61 where t61fhtp =:ID  AND t61obtp = 952
 union 
 Select 1 From N07 where  n07idtp=:ID
 union 
 Select 1 From T67 where  T67idtp=:ID
 union 
  Select 1 from T64 where T64TTID =:ID
  union  
 Select 1 FROM T68 WHERE T68IDTP = :ID
  union  
Select 1 FROM T69 WHERE T69IDTP = :ID
 union  
Select 1 FROM N07 WHERE N07IDTP = :ID
union 
  --  описания деревьев групп комиссионных ставок 
Select 1 FROM C40 WHERE C40MFGR IN (SELECT C39MFGR FROM C39 WHERE C39IDTP = :ID)
union 
  --  пороги для групп комиссионных ставок
Select 1 FROM C41 WHERE C41MFGR IN (SELECT C39MFGR FROM C39 WHERE C39IDTP = :ID)
union 
  --  привязка операционных тарифов к объектам системы
Select 1 FROM C42 WHERE C42IDTP = :ID
union 
  --  группы комиссионных ставок для операционных документов
Select 1 FROM C39 WHERE C39IDTP = :ID)";
                
                    // The key is bound to :ID and the scheme's Guid to :GUID. The Guid is used
                    // only by the branch that joins O23 to T61 through O23OBID.
                    var rows = SqlHelper.ExecuteSelect(sql
                        , new NamedValue(id, "ID")
                        , new NamedValue(Guid, "GUID"));
            
                if (rows.Count>0)
                {
                    var conflictFlags = rows[0]["FL"].ToString();
                    if (!string.IsNullOrWhiteSpace(conflictFlags))
                    {
                        // The sum is cast directly to RConflictType, so each flag value lands on
                        // its bit. When the G45 bit is set, G26 is added as well.
                        var type = (RConflictType)Convert.ToInt32(conflictFlags);
                        if (type.BitGet(RConflictType.G45_CONFLICT))
                            type |= RConflictType.G26_CONFLICT;

                        var conflictStruct = new ConflictStruct
                        {
                            ConflictType = type
                            ,
                            ObjectReference = new CutObject((long)ID, TypeID)
                        };
                        res.Add(conflictStruct);
                    }
                }
            return res;
        }

        #endregion

        #region Validation (Объявлен в RBaseObject)

        /// <summary>
        /// Runs base validation, checks that the document exists for XML-loaded schemes, then
        /// validates every item of all child collections and merges their errors into the base
        /// result.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection validateBeforeSaving = base.VirtValidateBeforeSaving(provider);
            bool hasDocument;
            if (IsLoadedFromXmlInternal)
            {
                // An XML-loaded scheme needs exactly one T61 row for its ID. Zero or several rows
                // add a warning rather than stopping the save.
                hasDocument = SqlHelper.ExecuteSelectSimpleLong("Select count(*) from T61 where T61FHTP =:ID", new NamedValue(ID, "ID")) == 1L;
                if (!hasDocument)
                    validateBeforeSaving.Add((IError)new RWarning("TEXT", string.Format("Отсутствует типовой операционный документ для схемы разложения {0}", ID)));
            }
           
            // Reading all nine properties forces each collection to load and register in
            // _chaildCollections. Without these reads, any collection never accessed before would
            // escape the loop below.
            var accountDefinitions = AccountDefinitionCollection;
            var courseRateCriteria = CourseRateCriteriaDefinitionCollection;
            var validationRules = ValidationRulesCollection;
            var cardDetailTemplates = CardDetailTemplateCollection;
            var currencyReestrTemplates = CurrencyReestrTemplateCollection;
            var typicalWires = TypicalWireCollection;
            var summs = SummCollection;
            var analyticalSigns = AnalyticalSignCollection;
            var taxAccountingDetailTemplates = TaxAccountingDetailTemplateCollection;
            foreach (var list in _chaildCollections)
            {
                foreach (var item in list)
                {
                    // Items that are not RValidateableObject are skipped without any message.
                    var t = item as RValidateableObject;
                    if (t != null)
                    {
                       
                        
                        IErrorCollection errs = null;

                        try
                        {
                            // A throwing validator does not stop the loop. The exception is added
                            // to the result, wrapped with the item's type name, and validation
                            // continues with the next item.
                            errs = t.Validate(provider);
                        }
                        catch (Exception ex)
                        {
                            
                            validateBeforeSaving.Add(new Exception(String.Format("ошибка {0} ",item.GetType()), ex));
                        }

                        if (errs != null)
                            foreach (IError err in errs)
                            {
                                validateBeforeSaving.Add(err);
                            }
                    }
                }

            }
            return validateBeforeSaving;
        }
        #endregion
    }
}
