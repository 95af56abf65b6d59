/*
 * Represents a typical operation and manages its persistence. The operation has scalar properties,
 * classification bit flags, an optional error-handler operation, a linked typical document, and
 * lazily loaded child collections of parameters, phases and diagram items. Data enters through
 * three paths: database reader rows (VirtLoad), two XML layouts (VirtLoadFromXML), or a merge from
 * another instance. VirtSave validates nothing itself but recomputes the language-compatibility
 * flags, writes the row through an insert or update service, and then saves the children in a
 * fixed order. Static caches hold author names, group names, system-name-to-ID pairs and history
 * snapshots. They fill on first use, and the first fill subscribes a single event handler that
 * clears them whenever a typical operation or typical operation document event arrives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.Dynamic;
using QUARATOR.Business.ManagementUtility;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Common.Interfaces.RWorkFlow;
using QUARATOR.Core;
using QUARATOR.Core.Config;
using QUARATOR.Core.Event;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Security;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Типовая операция
    /// </summary>
    [DebuggerDisplay("RTypicalOperation   ID={ID}   PhaseCount => {TypicalPhasesInOperation.Count}   Phase[0].ID => {TypicalPhasesInOperation[0].TypicalPhase.ID} Phase[0].Name=> {TypicalPhasesInOperation[0].TypicalPhase.Name}   ")]
    [RSavedClassPropertyAttribute("T11OPNM", "Name")]
    [RSavedClassPropertyAttribute("T11SCDE", "ApplicationStateID")]
    [RBusinessFactoryCacheableAttribute(KeepForever = true, ResetCacheServiceType = typeof(RResetTypicalOperationCacheService))]
    public class RTypicalOperation : RBusinessObject<TypicalOperationState>, ITypicalOperation
    {
        /// <summary>
        /// Each KEY_ object only supplies a distinct reference identity used as a slot key for
        /// GetField/SetField; the private properties below read and write their values through
        /// these slots rather than ordinary fields.
        /// </summary>
        static readonly Object KEY_ITEMS = new Object();
        static readonly Object KEY_NODES = new Object();
        static readonly Object KEY_PARAMETERS = new Object();
        static readonly Object KEY_RELATIONS = new Object();
        static readonly Object KEY_TYPICALOPERATIONDOCUMENT = new Object();
        static readonly Object KEY_ERRORHANDLERTYPICALOPERATION = new Object();
        static readonly Object KEY_ERRORHANDLERTYPICALOPERATIONID = new Object();

        /// <summary>
        /// History snapshots keyed by history ID alone, filled by GetOperation(operationID,
        /// historyID) and cleared by OnEventHandler.
        /// </summary>
        static IDictionary<Int64, ITypicalOperation> g_HistoryTypicalOperationCache;
        /// <summary>
        /// Cache of system name to operation ID filled by GetOPTPBySystemName; OnEventHandler sets
        /// it to null so the next lookup starts a new dictionary.
        /// </summary>
        static Dictionary<TypicalOperationSystemName, Int64> m_SysName2IDConverterList;
        /// <summary>
        /// Set once the static event handler is attached, so repeated cache fills never subscribe a
        /// second time.
        /// </summary>
        static bool g_Initialized;
        /// <summary>
        /// Null means not loaded yet; GetAuthorsList fills it and OnEventHandler sets it back to
        /// null.
        /// </summary>
        static List<string> g_AuthorsList;
        /// <summary>
        /// Null means not loaded yet; GetGroupsList fills it and OnEventHandler sets it back to
        /// null.
        /// </summary>
        static List<string> g_GroupsList;

        #region Локальные переменные
        /// <summary>
        /// Флаг типовой (наслдедуемой)
        /// </summary>
        DepartmentLevelVisibility m_DepartmentLevel = 0;

        /// <summary>
        /// Типовой документ
        /// </summary>
        Int64 m_TypicalDocumentID = 0;

        /// <summary>
        /// Описание группы
        /// </summary>
        string m_GroupDescription = string.Empty;

        /// <summary>
        /// Описание операции
        /// </summary>
        string m_Description = string.Empty;

        /// <summary>
        /// Автор операции
        /// </summary>
        string m_Author = string.Empty;

        /// <summary>
        /// Комментарий к состоянию операции
        /// </summary>
        string m_Comment = string.Empty;

        /// <summary>
        /// Raw system-name text behind PrivSystemName; it is parsed into TypicalOperationSystemName
        /// only when SystemName is read.
        /// </summary>
        string m_SystemName = string.Empty;

        /// <summary>
        /// Область применимости
        /// </summary>
        string m_Applicability = string.Empty;


        /// <summary>
        /// Дата последних изменений
        /// </summary>
        DateTime m_dateLastChange = DateTime.Now;

        /// <summary>
        /// Является стандартной
        /// </summary>
        bool m_bIsStandard = false;

        /// <summary>
        /// Флаги свойства
        /// </summary>
        ClassificationOpFlags m_Flags = 0;

        /// <summary>
        /// Kept as a plain field rather than a keyed slot, so ResetTypicalPhasesInOperation can
        /// swap it out with Interlocked.Exchange; null means not loaded.
        /// </summary>
        RTypicalPhaseInOperationCollection m_TypicalPhasesInOperation;
        #endregion

        /// <summary>
        /// Stored ID of the error-handler operation, used only while no resolved object is cached
        /// in m_ErrorHandlerTypicalOperation.
        /// </summary>
        Int64 m_ErrorHandlerTypicalOperationID
        {
            get { return GetFieldLong(KEY_ERRORHANDLERTYPICALOPERATIONID); }
            set { SetFieldLong(KEY_ERRORHANDLERTYPICALOPERATIONID, value); }
        }

        /// <summary>
        /// Resolved error-handler operation; null means either no handler or not resolved yet.
        /// </summary>
        ITypicalOperation m_ErrorHandlerTypicalOperation
        {
            get { return GetField<ITypicalOperation>(KEY_ERRORHANDLERTYPICALOPERATION); }
            set { SetField(KEY_ERRORHANDLERTYPICALOPERATION, value); }
        }

        /// <summary>
        /// Loaded parameter list; null means GetParameters will query it on next access.
        /// </summary>
        RTypicalOperationParametersList m_Parameters
        {
            get { return GetField<RTypicalOperationParametersList>(KEY_PARAMETERS); }
            set { SetField(KEY_PARAMETERS, value); }
        }

        Financial.ITypicalOperationDocument m_TypicalOperationDocument
        {
            get { return GetField<Financial.ITypicalOperationDocument>(KEY_TYPICALOPERATIONDOCUMENT); }
            set { SetField(KEY_TYPICALOPERATIONDOCUMENT, value); }
        }

        /// <summary>
        /// Diagram items created by GetItems on first access to Items.
        /// </summary>
        DiagramItemCollection m_Items
        {
            get { return GetField<DiagramItemCollection>(KEY_ITEMS); }
            set { SetField(KEY_ITEMS, value); }
        }

        /// <summary>
        /// Cached live nodes built by GetNodes; ResetNodes sets it to null whenever Items changes.
        /// </summary>
        ReadOnlyCollection<IDiagramNode> m_Nodes
        {
            get { return GetField<ReadOnlyCollection<IDiagramNode>>(KEY_NODES); }
            set { SetField(KEY_NODES, value); }
        }

        ReadOnlyCollection<IDiagramRelation> m_Relations
        {
            get { return GetField<ReadOnlyCollection<IDiagramRelation>>(KEY_RELATIONS); }
            set { SetField(KEY_RELATIONS, value); }
        }

        /// <summary>
        /// Список авторов типовых операций
        /// </summary>
        public static List<string> AuthorsList
        {
            get
            {
                // Every call goes through GetAuthorsList, so after a reset event the next read
                // reloads from the database.
                return GetAuthorsList();
            }
        }

        static List<string> GetAuthorsList()
        {
            // Reads the static once into a local so a concurrent reset to null cannot turn the
            // returned reference into null mid-method.
            List<string> result = g_AuthorsList;
            if (result == null)
            {
                result = new List<string>();
                // Each row's first column becomes one entry, converted with Convert.ToString; a
                // database null becomes an empty string, and duplicates are kept as returned.
                RLoadTypicalOperationAuthorsService service = new RLoadTypicalOperationAuthorsService();
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader reader = service.GetDataReader(provider))
                    {
                        while (reader.Read())
                        {
                            result.Add(Convert.ToString(reader[0]));
                        }
                    }
                }
                g_AuthorsList = result;
                // Subscription happens after the list is stored, so the first reset event can
                // invalidate it.
                VerifyInitializedEventSubscribe();
            }
            return result;
        }

        /// <summary>
        /// Список групп типовых операций
        /// </summary>
        public static List<string> GroupsList
        {
            get
            {
                return GetGroupsList();
            }
        }

        /// <summary>
        /// Same lazy load-and-subscribe scheme as GetAuthorsList, but for group names.
        /// </summary>
        static List<string> GetGroupsList()
        {
            List<string> result = g_GroupsList;
            if (result == null)
            {
                result = new List<string>();
                RLoadTypicalOperationGroupsService service = new RLoadTypicalOperationGroupsService();
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (IRDataReader reader = service.GetDataReader(provider))
                    {
                        while (reader.Read())
                        {
                            result.Add(Convert.ToString(reader[0]));
                        }
                    }
                }
                g_GroupsList = result;
                VerifyInitializedEventSubscribe();
            }
            return result;
        }

        RStandardCollection GetSystemNamesList()
        {
            // Built from the database on every read of SystemNamesList with no caching, filtered
            // by this operation's ID.
            RStandardCollection result = new RStandardCollection(true);
            RLoadTypicalOperationSystemNamesService service = new RLoadTypicalOperationSystemNamesService();
            service.TypicalOperationID = ID;
            result.Load(service);
            return result;
        }

        /// <summary>
        /// Список системных имён
        /// </summary>
        public RStandardCollection SystemNamesList
        {
            get
            {
                return GetSystemNamesList();
            }
        }

        /// <summary>
        /// All public constructors use ByRefOnly mode; only the internal decimal/usingMode overload
        /// lets a caller choose another mode.
        /// </summary>
        public RTypicalOperation()
            : base(ObjectUsingMode.ByRefOnly)
        {
        }

        public RTypicalOperation(decimal id)
            : base(id, ObjectUsingMode.ByRefOnly)
        {
        }

        /// <summary>
        /// Used by the history cache: the snapshot is identified by historyID, which later load
        /// services receive alongside the ID.
        /// </summary>
        internal RTypicalOperation(Int64 id, Int64 historyID) : base(id, ObjectUsingMode.ByRefOnly)
        {
            SetHistoryID(historyID);
        }

        internal RTypicalOperation(decimal id, ObjectUsingMode usingMode)
            : base(id, usingMode)
        {
        }

        /// <summary>
        /// Passing loaded = true marks the object as already loaded, so CheckLoad in property
        /// getters will not fetch from the database; Empty relies on this with ID 0.
        /// </summary>
        public RTypicalOperation(decimal id, bool loaded)
            : this(id)
        {
            _IsLoad = loaded;
        }

        /// <summary>
        /// Конструктор загрузки из XML   
        /// </summary>
        public RTypicalOperation(System.Xml.XmlNode xml, bool isNew)
        {
            // New is assigned before loading so child objects built during the load see the
            // intended state, and assigned again afterwards so the object ends with the caller's
            // value whatever the load set.
            New = isNew;
            LoadFromXML(xml);
            New = isNew;
        }

    
        /// <summary>
        /// Reads the older XML layout, selected by VirtLoadFromXML when the node carries an ID
        /// attribute. The attributes ID, Author, Name, State, ModifiedDate and Flags are read
        /// without null checks, so if any is absent the indexer returns null and a
        /// NullReferenceException follows.
        /// </summary>
        void OldLoadFromXml(System.Xml.XmlNode xml)
        {
            XmlNode n;
            {
                // ID and loaded flag are set first, and the saved-property snapshot is taken at
                // that point; later property changes are then compared against this snapshot.
                decimal tmpID = Convert.ToDecimal(xml.Attributes["ID"].Value);
                SetID(tmpID);
                _IsLoad = true;
                SavedPropColl.SetDinProp(this);
                // Standard operations are recognised only by ID range: ID 9999 gives true, 10000
                // gives false.
                IsStandard = this.ID < 10000;
            }

            Author = xml.Attributes["Author"].Value;
            Name = xml.Attributes["Name"].Value;
            if (xml.Attributes["TypicalDocumentID"] != null)
            {
                TypicalDocumentID = Convert.ToDecimal(xml.Attributes["TypicalDocumentID"].Value);
            }
            if (xml.Attributes["GroupName"] != null)
                GroupDescription = xml.Attributes["GroupName"].Value;

            n = xml.SelectSingleNode("StateComment");

            if (n != null)
                Comment = n.InnerText;

            n = xml.SelectSingleNode("OperationDescription");

            if (n != null)
                Description = n.InnerText;

            if (xml.Attributes["SystemUsed"] != null)
                Applicability = xml.Attributes["SystemUsed"].Value;
 
            if (xml.Attributes["OwnerStatusCode"] != null)
                DepartmentLevel = (DepartmentLevelVisibility)Convert.ToInt32(xml.Attributes["OwnerStatusCode"].Value);

            // An empty ConstantName maps to the Empty system name; any other text is stored raw
            // and is parsed only when SystemName is read, so an unknown name fails there rather
            // than here.
            if (xml.Attributes["ConstantName"] != null)
            {
                if(string.IsNullOrEmpty(xml.Attributes["ConstantName"].Value))
                    SystemName = TypicalOperationSystemName.Empty;
                else
                    PrivSystemName = xml.Attributes["ConstantName"].Value;
            }
            // Absent attribute gives 0, which ErrorHandlerTypicalOperation treats as no handler.
            ErrorHandlerTypicalOperationID = (Int64)XMLHelper.GetAttrDecimal(xml, "ErrorHandlerTypicalOperationID", 0);

            
            // Enum.Parse accepts either a member name or a numeric string here and throws if State
            // holds neither.
            ApplicationState = (TypicalOperationState)Enum.Parse(typeof(TypicalOperationState), xml.Attributes["State"].Value); 

            DateLastChange = DateTime.Parse(xml.Attributes["ModifiedDate"].Value);

            Flags = (ClassificationOpFlags)Enum.Parse(typeof(ClassificationOpFlags), xml.Attributes["Flags"].Value);


            // Replaces any previously loaded phases outright; phase order follows document order
            // of Phases/Phase nodes.
            XmlNodeList listNodes = xml.SelectNodes("Phases/Phase");
            m_TypicalPhasesInOperation = new RTypicalPhaseInOperationCollection(this);


            foreach (XmlNode node in listNodes)
            {
                string typicalPhaseId = node.Attributes["TypicalPhaseID"].Value;
                RTypicalPhaseInOperation phase;
                // The three listed TypicalPhaseID values get the
                // RTypicalPhaseInOperationWithChaildObject variant; the same three IDs are checked
                // in GetTypicalPhasesInOperation and VirtLoadFromXML, so the choice must stay
                // consistent across all three loaders.
                if (typicalPhaseId == "145" || typicalPhaseId == "1006" || typicalPhaseId == "1070")
                {
                    phase = new RTypicalPhaseInOperationWithChaildObject(this, node, New);
                }
                else
                {
                    phase = new RTypicalPhaseInOperation(this, node, New);
                }
                
                m_TypicalPhasesInOperation.Add(phase);
            }


            {
                // Parameters are replaced as a whole, in document order, and each receives the
                // object's New flag.
                XmlNodeList parameterNodes = xml.SelectNodes("Parameters/Parameter");
                m_Parameters = new RTypicalOperationParametersList();
                foreach (XmlNode node in parameterNodes)
                {
                    RTypicalOperationParameter param = new RTypicalOperationParameter(this, node, New);
                    m_Parameters.Add(param);
                }

                {
                    // динамика
                    XmlNodeList list = xml.SelectNodes("AddInfo");
                    // Dynamic attributes are loaded only when exactly one AddInfo node exists;
                    // zero or several are ignored.
                    if (list.Count == 1)
                        LoadFromXMLDynamicsAttributes(list[0]);
                }
            }
        }

        /// <summary>
        /// A full load forces both lazy child collections after the base load, so parameters are
        /// fetched before phases.
        /// </summary>
        protected override void VirtFullLoad()
        {
            base.VirtFullLoad();
            GetParameters();
            GetTypicalPhasesInOperation();
        }

        /// <summary>
        /// Подписка на события, по которым сбрасываются кэши
        /// </summary>
        static void VerifyInitializedEventSubscribe()
        {
            // Double-checked: the unlocked test skips locking after initialisation, and the second
            // test inside the lock stops two threads from both subscribing.
            if (false == g_Initialized)
            {
                lock (typeof(RTypicalOperation))
                    if (false == g_Initialized)
                    {
                        REnvironment.Current.EventManager.OnEvent += new OnEventHandler(OnEventHandler);
                        g_Initialized = true;
                    }
            }
        }

        /// <summary>
        /// Обработчик событий
        /// </summary>
        /// <param name="e"></param>
        static void OnEventHandler(IEvent e)
        {
            // Any event on a typical operation or its document invalidates all static caches
            // together, regardless of which operation changed.
            if (e.ObjectType == RObjectStandardTypes.TypicalOperation || e.ObjectType == RObjectStandardTypes.TypicalOperationDocument)
            {
                lock (typeof(RTypicalOperation))
                {
                    g_AuthorsList = null;
                    g_GroupsList = null;
                    // The system-name map is set to null rather than cleared, so threads still
                    // holding the old dictionary keep using it while new lookups start a new one.
                    m_SysName2IDConverterList = null;
                    if (g_HistoryTypicalOperationCache != null)
                        g_HistoryTypicalOperationCache.Clear();
                }
            }
        }

        /// <summary>
        /// Clearing the slot makes GetParameters reload on next access; ResultParameter is notified
        /// too because it is derived from Parameters.
        /// </summary>
        void ResetParameters()
        {
            m_Parameters = null;
            NotifyPropertyChanged(() => Parameters);
            NotifyPropertyChanged(() => ResultParameter);
        }

        void ResetTypicalPhasesInOperation()
        {
            // The field is swapped to null atomically, then each phase of the old collection is
            // refreshed, so readers either see the old collection or trigger a fresh load.
            RTypicalPhaseInOperationCollection collection = Interlocked.Exchange(ref m_TypicalPhasesInOperation, null);
            if (collection != null)
                for (int n = 0; n < collection.Count; n++)
                    ((IBaseObject)collection[n]).Refresh();
            NotifyPropertyChanged(() => TypicalPhasesInOperation);
        }

        /// <summary>
        /// Refresh drops every cached child and the resolved error handler so the next access
        /// reloads them; m_ErrorHandlerTypicalOperationID is left as it was.
        /// </summary>
        protected override void OnRefresh()
        {
            base.OnRefresh();
            m_ErrorHandlerTypicalOperation = null;
            RaisePropertyChanged(() => ErrorHandlerTypicalOperation);
            ResetParameters();
            ResetTypicalPhasesInOperation();
            m_TypicalOperationDocument = null;
            NotifyPropertyChanged(() => TypicalOperationDocument);


        }

        /// <summary>
        /// New objects get the TypicalOperation type ID and a modification date of the current
        /// local time.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.TypicalOperation);
            DateLastChange = DateTime.Now;
        }

        #region Обработчик ошибок типовой операции
        [RSavedPropertyAttribute("T11ERRH")]        
        Int64 ErrorHandlerTypicalOperationID
        {
            // While a resolved handler object is cached its ID wins over the stored number, so
            // assigning the object keeps both in agreement.
            get
            {
                CheckLoad();
                if (m_ErrorHandlerTypicalOperation != null)
                    return (Int64)m_ErrorHandlerTypicalOperation.ID;
                else
                    return m_ErrorHandlerTypicalOperationID;
            }
            set
            {
                // Setting the ID discards the resolved object, so the next
                // ErrorHandlerTypicalOperation read resolves it again through GetOperation.
                m_ErrorHandlerTypicalOperationID = value;
                m_ErrorHandlerTypicalOperation = null;
            }
        }

        [RValidateProperty]
        public ITypicalOperation ErrorHandlerTypicalOperation
        {
            get
            {
                ITypicalOperation tmp = m_ErrorHandlerTypicalOperation;

                // Resolution happens only for a non-zero ID; 0 means no handler and returns null
                // without a lookup.
                if (tmp == null && ErrorHandlerTypicalOperationID != 0)
                {
                     tmp = GetOperation(ErrorHandlerTypicalOperationID);
                     m_ErrorHandlerTypicalOperation = tmp;
                }
                return tmp;
            }
            set
            {
                m_ErrorHandlerTypicalOperation = value;
                // Assigning the ID through the property also clears
                // m_ErrorHandlerTypicalOperation, so after this setter only the ID remains and the
                // next read fetches the object again by ID.
                ErrorHandlerTypicalOperationID = m_ErrorHandlerTypicalOperation == null ? 0 : (Int64)m_ErrorHandlerTypicalOperation.ID;
                RaisePropertyChanged(() => ErrorHandlerTypicalOperation);
            }
        }
        #endregion


        static RTypicalOperation m_Empty;

        /// <summary>
        /// Lazily builds one shared placeholder with ID 0, marked loaded so it never queries the
        /// database, and named "&lt;Нет&gt;"; its IsEmpty is true.
        /// </summary>
        public static RTypicalOperation Empty
        {
            get
            {
                RTypicalOperation tmp = m_Empty;
                if (tmp == null)
                {
                    tmp = new RTypicalOperation(0, true);
                    tmp.Name = "<Нет>";
                    m_Empty = tmp;
                }
                return tmp;
            }
        }

        /// <summary>
        /// Two-step lookup: system name to ID through the cached map, then ID to object through the
        /// business object factory.
        /// </summary>
        public static ITypicalOperation GetOperation(TypicalOperationSystemName systemName)
        {
            Int64 id = GetOPTPBySystemName(systemName);
            return GetOperation(id);
        }

        /// <summary>
        /// Returns the operation ID for a system name. A hit in the static map avoids the service
        /// call; a miss runs RGetTypicalOperationOnSystemNameService with the enum's name. A result
        /// of 0 throws RTypicalOperationNotFoundException and is not cached, so the next call
        /// queries again.
        /// </summary>
        public static Int64 GetOPTPBySystemName(TypicalOperationSystemName systemName)
        {
            Int64 typicalOperationID = 0;
            if (m_SysName2IDConverterList == null)
            {
                m_SysName2IDConverterList = new Dictionary<TypicalOperationSystemName, Int64>();
            }

            // Lookup and insertion both happen under a lock on the dictionary instance, so one
            // name is queried at most once per map instance.
            lock (m_SysName2IDConverterList)
                if (!m_SysName2IDConverterList.TryGetValue(systemName, out typicalOperationID))
                {
                    RGetTypicalOperationOnSystemNameService service = new RGetTypicalOperationOnSystemNameService(systemName.ToString());
                    service.Execute();
                    typicalOperationID = service.TypicalOperationID;
                    if (typicalOperationID == 0)
                        throw new RTypicalOperationNotFoundException(systemName);
                    else
                        m_SysName2IDConverterList[systemName] = typicalOperationID;
                }

            return typicalOperationID;
        }


        /// <summary>
        /// Snapshots are keyed only by historyID: a second call with the same historyID returns the
        /// first object created, even if operationID differs.
        /// </summary>
        public static ITypicalOperation GetOperation(Int64 operationID, Int64 historyID)
        {
            ITypicalOperation ret = null;
            var dict = g_HistoryTypicalOperationCache;

            lock (typeof(RTypicalOperation))
            {
                // The static is read again inside the lock so that a cache cleared or created by
                // another thread is seen.
                dict = g_HistoryTypicalOperationCache;
                if (dict == null)
                {
                    VerifyInitializedEventSubscribe();
                    dict = new Dictionary<long, ITypicalOperation>();
                    g_HistoryTypicalOperationCache = dict;
                }

                if (!dict.TryGetValue(historyID, out ret))
                {
                    ret = new RTypicalOperation(operationID, historyID);
                    dict.Add(historyID, ret);
                }
            }
            return ret;

        }

        /// <summary>
        /// Gets the instance from the business object factory, which the class attribute marks
        /// cacheable and kept forever, and loads it from the database only if it is not loaded yet.
        /// </summary>
        public static RTypicalOperation GetOperation(long operationID)
        {
            RTypicalOperation result = null;
            result = RBusinessObjectFactory.Current.GetObject(operationID, typeof(RTypicalOperation)) as RTypicalOperation;
            if (!result.IsLoad)
                result.Load();


            return result;
        }

        [Obsolete]
        internal static RTypicalOperation GetOperation(string systemName)
        {
            RTypicalOperation result = null;
            // Enum.Parse is case-sensitive here, unlike the SystemName getter, and throws on
            // unknown text; the result is cast to the concrete class.
            TypicalOperationSystemName convName = (TypicalOperationSystemName)Enum.Parse(typeof(TypicalOperationSystemName), systemName);
            result = (RTypicalOperation)GetOperation(convName);

            return result;
        }

        #region IRightSubject Members

        [XmlIgnore]
        public bool HasRight
        {
            get { return RightsHelper.HasRight(this); }
        }

        #endregion

        /// <summary>
        /// Permission checks are delegated to RightsHelper with this operation as the subject.
        /// </summary>
        public bool HasPermissionForObject(IBDObjectReference obj)
        {
            return RightsHelper.HasPermissionForObject(this, obj);
        }

        public bool HasPermissionForObject(decimal id, long typeID)
        {
            // The ID/type pair is wrapped in a lightweight reference so the same RightsHelper
            // check applies.
            return RightsHelper.HasPermissionForObject(this, new RLightWeightObjectRefernce(id, typeID));
        }


        /// <summary>
        /// Является ли данная типовая операция Стандартной или нет
        /// true - стандартная
        /// false - всё остальное
        /// </summary>
        public Boolean IsStandard
        {
            // Set from the ID range during loading; the setter raises no change notification and
            // has no saved-property attribute.
            get
            {
                CheckLoad();
                return m_bIsStandard;
            }
            set
            {
                m_bIsStandard = value;
            }
        }


        /// <summary>
        /// Уровень видимости операции по подразделениям
        /// </summary>
        [RSavedProperty("T11OWST")]
        public DepartmentLevelVisibility DepartmentLevel
        {
            get
            {
                CheckLoad();
                return m_DepartmentLevel;
            }
            set
            {
                m_DepartmentLevel = value;
                NotifyPropertyChanged(() => DepartmentLevel);
            }
        }


        /// <summary>
        /// Saved as a compact phase signature: IDs of non-deleted phases, each followed by ';'. For
        /// phases with IDs 12, 40 (deleted) and 7 the value is "12;7;". Reading it loads the phase
        /// collection.
        /// </summary>
        [RSavedProperty("PhasesChanges")]
        protected string PhasesChangesSerialization
        {
            get
            {
                StringBuilder strBuilder = new StringBuilder();
                foreach (RTypicalPhaseInOperation obj in TypicalPhasesInOperation)
                {
                    if (!obj.Deleted)
                    {
                        strBuilder.Append(Convert.ToInt32(obj.TypicalPhaseID));
                        strBuilder.Append(';');
                    }
                }
                return strBuilder.ToString();
            }
        }

        /// <summary>
        /// For persisted objects returns the signature captured at load time from SavedPropColl
        /// when one exists; new objects, or objects without a snapshot, return the current
        /// signature.
        /// </summary>
        protected String OldPhasesChangesSerialization
        {
            get
            {
                String s = PhasesChangesSerialization;
                if (!New)
                {
                    Object o = SavedPropColl.GetLoadValue(this, "PhasesChangesSerialization");
                    if (o != null)
                        s = Convert.ToString(o);
                }
                return s;
            }
        }


        [RSavedProperty("T11ODCT")]
        public ClassificationOpFlags Flags
        {
            get
            {
                CheckLoad();
                return m_Flags;
            }
            // Every derived flag property reads Flags, so the setter raises notifications for
            // those properties as well as Flags itself.
            set
            {
                m_Flags = value;
                NotifyPropertyChanged(() => Flags);
                NotifyPropertyChanged(() => IsTechnologicalOperation);
                NotifyPropertyChanged(() => IsNotExecutableFromMenu);
                NotifyPropertyChanged(() => IsTimetable);
                NotifyPropertyChanged(() => IsWorkingWithPhysicalPersonsContracts);
                NotifyPropertyChanged(() => IsWorkingWithReadyOperationalDocuments);
                NotifyPropertyChanged(() => IsServiceOfPhysicalPersons);
                NotifyPropertyChanged(() => IsWorkingWithJuridicalPersonsContracts);
                NotifyPropertyChanged(() => IsDeletingAfterEnd);
                NotifyPropertyChanged(() => IsProcessingOfQueriesExternalSystems);
                NotifyPropertyChanged(() => IsNoDeletingOfSumsCalculatedAtFinancialStage);
                NotifyPropertyChanged(() => IsPurePLSQLOperation);
                NotifyPropertyChanged(() => IsLoggingSystemAndUserAction);
                NotifyPropertyChanged(() => IsPureCSharpOperation);
            }
        }

        /// <summary>
        /// The persisted value is decimal, but it is stored truncated to Int64.
        /// </summary>
        [RSavedProperty("T11IDTP")]   
        private decimal TypicalDocumentID
        {
            get
            {
                CheckLoad();
                return m_TypicalDocumentID;
            }
            set
            {
                // Only a real change clears the cached document; assigning the same ID keeps it.
                if (m_TypicalDocumentID != value)
                {
                    m_TypicalDocumentID = (Int64)value;
                    m_TypicalOperationDocument = null;
                    NotifyPropertyChanged(() => TypicalDocumentID);
                    NotifyPropertyChanged(() => TypicalOperationDocument);
                }

            }
        }

        /// <summary>
        /// Типовой документ, генерируемый операцией
        /// </summary>
        public Financial.ITypicalOperationDocument TypicalOperationDocument
        {
            get
            {
                Financial.ITypicalOperationDocument result = m_TypicalOperationDocument;
                // Lazy, double-checked under SyncObject; the manager is asked for the document
                // with the current TypicalDocumentID, including 0 when none is set.
                if (result == null)
                    lock (SyncObject)
                    {
                        result = m_TypicalOperationDocument;
                        if (result == null)
                        {
                            Financial.ITypicalOperationDocumentManager manager = REnvironment.Current.SystemPreferences.TypicalOperationDocumentManager;
                            result = manager.GetTypicalOperationDocument(TypicalDocumentID);
                            m_TypicalOperationDocument = result;
                        }
                    }


                return result;
            }
            set
            {
                // Assigning null stores ID 0; the document itself is not kept, so the next read
                // fetches it again through the manager.
                TypicalDocumentID = value == null ? 0 : value.ID;
            }
        }

        /// <summary>
        /// Область применимости
        /// </summary>
        [RSavedProperty("T11SUSE")]         
        public string Applicability
        {
            get
            {
                CheckLoad();
                return m_Applicability;
            }
            set
            {
                m_Applicability = value;
                NotifyPropertyChanged(() => Applicability);
            }
        }

        /// <summary>
        /// Описание группы
        /// </summary>
        [RSavedProperty("T11OGRD")]   
        public string GroupDescription
        {
            get
            {
                CheckLoad();
                return m_GroupDescription;
            }
            set
            {
                // Null and empty both become string.Empty, so readers never see null; Description,
                // Author, Comment and PrivSystemName follow the same rule.
                m_GroupDescription = string.IsNullOrEmpty(value) ? string.Empty: value;
                NotifyPropertyChanged(() => GroupDescription);
            }
        }

        /// <summary>
        /// Описание операции
        /// </summary>
        [RSavedProperty("T11OPDS")]   
        public string Description
        {
            get
            {
                CheckLoad();
                return m_Description;
            }
            set
            {
                m_Description = string.IsNullOrEmpty(value) ? string.Empty : value;
                NotifyPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Автор операции
        /// </summary>
        [RSavedProperty("T11OPAU")]   
        public string Author
        {
            get
            {
                CheckLoad();
                return m_Author;
            }
            set
            {
                m_Author = string.IsNullOrEmpty(value) ? string.Empty : value;
                NotifyPropertyChanged(() => Author);
            }
        }

        public TypicalOperationSystemName SystemName
        {
            get
            {
                // An empty raw name maps to Empty; otherwise parsing ignores case, and a value
                // that matches no member throws from Enum.Parse.
                TypicalOperationSystemName result = TypicalOperationSystemName.Empty;
                if (!string.IsNullOrEmpty(PrivSystemName))
                    result = (TypicalOperationSystemName)Enum.Parse(typeof(TypicalOperationSystemName), PrivSystemName, true);
                return result;
            }
            set
            {
                // Empty is stored as an empty string, not as the enum's name, so it round-trips
                // through the getter back to Empty.
                PrivSystemName = value == TypicalOperationSystemName.Empty ? string.Empty : value.ToString();
                NotifyPropertyChanged(() => SystemName);
            }
        }

        [RSavedProperty("T11SYSN")]
        private string PrivSystemName
        {
            get
            {
                CheckLoad();
                return m_SystemName;
            }
            set
            {
                m_SystemName = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }

        /// <summary>
        /// Флаг - корректность строки
        /// </summary>
        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                // True only when SafetyName is non-empty and m_SafetyName is null.
                bool result = (!string.IsNullOrEmpty(SafetyName))
                    &&
                    (m_SafetyName == null)
                    ;
                return result;
            }
        }

        /// <summary>
        /// Является ли объект пустым
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            get
            {
                // ID 0 counts as empty, which includes the shared Empty instance.
                return this.ID == 0;
            }
        }
        /// <summary>
        /// Комментарий к состоянию операции
        /// </summary>
        [RSavedProperty("T11SCOM")]   
        public string Comment
        {
            get
            {
                CheckLoad();
                // A null comment is reported as empty even though the setter already normalises
                // null.
                return m_Comment == null ? String.Empty : m_Comment;
            }
            set
            {
                m_Comment = string.IsNullOrEmpty(value) ? string.Empty : value;
                NotifyPropertyChanged(() => Comment);
            }
        }

        /// <summary>
        /// Последняя редакция записи
        /// </summary>
        [RSavedProperty("T11OPAD")]   
        public DateTime DateLastChange
        {
            get
            {
                CheckLoad();
                return m_dateLastChange;
            }
            set
            {
                m_dateLastChange = value;
                NotifyPropertyChanged(() => DateLastChange);
            }
        }


   

        #region Классификация операции

        /// <summary>
        /// Написана ли операция на чистых языках сисетмы или содержит ли она вызов внешнего алгоритма,
        /// допускающего платформозависимое исполнение, т.е. PL/SQL.
        /// </summary>
        public Boolean IsPureCSharpOperation
        {
            // Reads the CSharpEngineCompatible bit of Flags through BitUtility; the private setter
            // is used only by VirtSave, which recalculates the bit from the phases.
            get { return BitUtility.BitGet(Flags, ClassificationOpFlags.CSharpEngineCompatible); }
            private set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.CSharpEngineCompatible, value);
                NotifyPropertyChanged(() => IsPureCSharpOperation);
            }
        }

        /// <summary>
        /// Проверяет является ли одной из наших типовых для внесения распоряжений/требований
        /// </summary>
        public Boolean IsBankOrderOperation
        {
            // True only when parameters named "pMBID" and "0" both exist; reading it loads the
            // parameter list.
            get
            {
                bool result = false;
                ITypicalOperationParameter param = Parameters.FindByName("pMBID");
                if (param != null)
                {
                    param = Parameters.FindByName("0");
                    if (param != null)
                    {
                        result = true;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Написана ли операция на чистых языках сисетмы или содержит ли она вызов внешнего алгоритма,допускающего платформозависимое исполнение
        /// т.е. PL/SQL.
        /// </summary>
        public Boolean IsPurePLSQLOperation
        {
            // Like IsPureCSharpOperation, this bit is recalculated on every save from
            // GetIsLanguageCompatible(PLSQL).
            get { return BitUtility.BitGet(Flags, ClassificationOpFlags.PLSQLEngineCompatible); }
            private set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.PLSQLEngineCompatible, value);
                NotifyPropertyChanged(() => IsPurePLSQLOperation);
            }
        }

        /// <summary>
        /// Выполняется ли протоколирование системных действий во время выполнения операции
        /// </summary>
        public Boolean IsLoggingSystemAndUserAction
        {
            get { return BitUtility.BitGet(Flags, ClassificationOpFlags.LoggingSystemAndUserAction); }
            private set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.LoggingSystemAndUserAction, value);
                NotifyPropertyChanged(() => IsLoggingSystemAndUserAction);
            }
        }

        /// <summary>
        /// Returns true when every live phase whose typical phase exists passes three checks for
        /// the language. First, its non-rollback realizations either include that language or are
        /// absent. Second, its non-empty condition uses it. Third, every non-empty expression
        /// parameter uses it. Deleted phases and phases without a typical phase are skipped, and no
        /// phases at all gives true.
        /// </summary>
        bool GetIsLanguageCompatible(LanguagesOfScript language)
        {
            bool result = true;

            foreach (RTypicalPhaseInOperation item in TypicalPhasesInOperation)
            {
                if ((item.Deleted == false) && item.ExistTypicalPhase)
                {
                    // Each non-rollback body first sets the result to false, and a matching one
                    // sets it back to true and stops. For PLSQL with realizations [CSharp,
                    // PLSQL-rollback], the CSharp body gives false and the rollback body is
                    // skipped, so the result is false.
                    if (result)
                    {
                        foreach (ITypicalPhaseBody body in item.TypicalPhase.Realizations)
                        {
                            if (!body.IsRollback)
                            {
                                result = false;
                                if (body.Language == language)
                                {
                                    result = true;
                                    break;
                                }
                            }

                        }
                    }

                    if (result)
                    {
                        // Only conditions of the concrete RTypicalPhaseInOperationCondition type
                        // are checked; any other implementation is not compared.
                        RTypicalPhaseInOperationCondition condition = item.Condition as RTypicalPhaseInOperationCondition;
                        if ((condition != null) && !condition.IsEmpty)
                        {
                            result &= (condition.Language == language);
                        }
                    }

                    if (result)
                    {
                        foreach (ITypicalPhaseParameterInOperation param in item.ExecutionPhaseParameters)
                        {
                            if (!param.IsEmpty && param.IsExpression)
                            {
                                result &= (param.Language == language);
                                if (result == false)
                                    break;
                            }
                        }
                    }

                }

                // Stops at the first failing phase because the result cannot become true again.
                if (result == false)
                    break;
            }
            return result;
        }

        #endregion
        #region Дочерние объекты
        /// <summary> Типовые этапы в операции </summary>
        /// 
        RTypicalPhaseInOperationCollection GetTypicalPhasesInOperation()
        {
            // Lazy, double-checked under SyncObject, with the loaded collection published only
            // after it is complete. The load uses ID and HistoryID, so history snapshots get their
            // own phases. Unlike GetParameters, it queries even for new objects.
            RTypicalPhaseInOperationCollection result = m_TypicalPhasesInOperation;

            if (result == null)
                lock (SyncObject)
                {
                    result = m_TypicalPhasesInOperation;

                    if (result == null)
                    {
                        result = new RTypicalPhaseInOperationCollection(this);
                        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            RTypicalPhasesInOperationLoadService service = new RTypicalPhasesInOperationLoadService((long)ID, (long)HistoryID);
                            using (IRDataReader reader = service.GetDataReader(provider))
                            {

                                while (reader.Read())
                                {
                                    RTypicalPhaseInOperation typicalPhaseInOperation = null;
                                    // The typical phase ID is read from the row before the phase
                                    // object exists, because it decides which class to build.
                                    Int64 typicalPhaseID = Convert.ToInt64(reader["T13PHTP"]);
                                    if (typicalPhaseID == 145 || typicalPhaseID == 1006 || typicalPhaseID == 1070)
                                    {
                                        typicalPhaseInOperation = new RTypicalPhaseInOperationWithChaildObject(this, IsEditMode);
                                    }
                                    else
                                    {
                                        typicalPhaseInOperation = new RTypicalPhaseInOperation(this, IsEditMode);
                                    }
                                    typicalPhaseInOperation.Load(reader);
                                    result.Add(typicalPhaseInOperation);

                                }
                            }
                        }
                        // Assigned after the loop so other threads never see a partly filled
                        // collection.
                        m_TypicalPhasesInOperation = result;
                    }
                }
            return result;
        }

        /// <summary> Параметры операции </summary>
        /// 
        RTypicalOperationParametersList GetParameters()
        {
            // Lazy, double-checked under SyncObject. New objects skip the database and start
            // empty. An empty result outside edit mode is replaced by the shared
            // RTypicalOperationParametersList.Empty instance, so read-only operations without
            // parameters share one list.
            RTypicalOperationParametersList result = m_Parameters;

            if (result == null)
                lock (SyncObject)
                {
                    result = m_Parameters;

                    if (result == null)
                    {
                        result = new RTypicalOperationParametersList();

                        if (!New)
                        {
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {

                                RGetTypicalOperationParametersService service = new RGetTypicalOperationParametersService((long)ID, (long)HistoryID);
                                using (IRDataReader reader = service.GetDataReader(provider))
                                {

                                    while (reader.Read())
                                    {
                                        RTypicalOperationParameter param = new RTypicalOperationParameter(this, IsEditMode);
                                        param.Load(reader);
                                        result.Add(param);
                                    }
                                }
                            }
                        }

                        // In edit mode an empty list stays a private instance so parameters can be
                        // added to it.
                        if (result.Count == 0 && !IsEditMode)
                        {
                            result = RTypicalOperationParametersList.Empty;
                        }

                        m_Parameters = result;
                    }
                }
            return result;
        }

        [LoadedCollection]
        public ITypicalOperationParameterCollection Parameters
        {
            get
            {
                return GetParameters();
            }
        }

        public ITypicalOperationParameter ResultParameter
        {
            get
            {
                // Delegates to the parameter list, so reading it loads Parameters first.
                return Parameters.ResultParameter;
            }
        }
        #region дочерние объекты
        [LoadedCollection]
        public ITypicalPhaseInOperationCollection TypicalPhasesInOperation
        {
            get
            {
                return GetTypicalPhasesInOperation();
            }
        }
        #endregion дочерние объекты

        #endregion дочерние объекты

        /// <summary>
        /// Флаг признака технологической операции
        /// </summary>
        public Boolean IsTechnologicalOperation
        {
            get
            {
                // All classification properties from here down read and write single bits of Flags
                // through BitUtility; each write goes through the Flags setter, which raises the
                // full set of flag notifications.
                return BitUtility.BitGet(Flags, ClassificationOpFlags.TechnologicalOperation);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.TechnologicalOperation, value);
                NotifyPropertyChanged(() => IsTechnologicalOperation);
            }
        }

        /// <summary>
        /// Флаг запрета вызова операции из меню
        /// </summary>
        public Boolean IsNotExecutableFromMenu
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.NotExecutableFromMenu);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.NotExecutableFromMenu, value);
                NotifyPropertyChanged(() => IsNotExecutableFromMenu);
            }
        }

        /// <summary>
        /// Проверяет работает ли данная операция в эксклюзивном режиме
        /// </summary>
        public Boolean IsWorkingInExclusiveMode
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.WorkingInExclusiveMode);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.WorkingInExclusiveMode, value);
                NotifyPropertyChanged(() => IsWorkingInExclusiveMode);
            }
        }

        /// <summary>
        /// Проверяет является ли операция тайм-таблицей
        /// </summary>
        public Boolean IsTimetable
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.Timetable);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.Timetable, value);
                NotifyPropertyChanged(() => IsTimetable);
            }
        }

        /// <summary>
        /// Проверяет работает ли данная операция с договорами с физ. лицами и индивидуальными предпринимателями
        /// </summary>
        public Boolean IsWorkingWithPhysicalPersonsContracts
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.WorkingWithPhysicalPersonsContracts);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.WorkingWithPhysicalPersonsContracts, value);
                NotifyPropertyChanged(() => IsWorkingWithPhysicalPersonsContracts);
            }
        }
        /// <summary>
        /// Проверяет работает ли данная операция с готовыми оперативными документами
        /// </summary>
        public Boolean IsWorkingWithReadyOperationalDocuments
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.WorkingWithReadyOperationalDocuments);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.WorkingWithReadyOperationalDocuments, value);
                NotifyPropertyChanged(() => IsWorkingWithReadyOperationalDocuments);
            }

        }
        /// <summary>
        /// Проверяет обслуживает ли данная операция физ. лиц
        /// </summary>
        public Boolean IsServiceOfPhysicalPersons
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.ServiceOfPhysicalPersons);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.ServiceOfPhysicalPersons, value);
                NotifyPropertyChanged(() => IsServiceOfPhysicalPersons);
            }

        }

        /// <summary>
        /// Проверяет работает ли данная операция с договорами с юр. лицами и ИП
        /// </summary>
        public Boolean IsWorkingWithJuridicalPersonsContracts
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.WorkingWithJuridicalPersonsContracts);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.WorkingWithJuridicalPersonsContracts, value);
                NotifyPropertyChanged(() => IsWorkingWithJuridicalPersonsContracts);
            }
        }

        /// <summary>
        /// Признак "Удалять операцию после завершения",  
        /// </summary>
        public Boolean IsDeletingAfterEnd
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.DeletingAfterEnd);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.DeletingAfterEnd, value);
                NotifyPropertyChanged(() => IsDeletingAfterEnd);
            }
        }

        /// <summary>
        /// Признак "Процессинг запросов на расчёты внешних систем"
        /// </summary>
        public Boolean IsProcessingOfQueriesExternalSystems
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.ProcessingOfQueriesExternalSystems);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.ProcessingOfQueriesExternalSystems, value);
                NotifyPropertyChanged(() => IsProcessingOfQueriesExternalSystems);
            }
        }

        /// <summary>
        /// Признак "Блокировка удаления сумм, рассчитанных в ходе финансового этапа"
        /// </summary>
        public Boolean IsNoDeletingOfSumsCalculatedAtFinancialStage
        {
            get
            {
                return BitUtility.BitGet(Flags, ClassificationOpFlags.NoDeletingOfSumsCalculatedAtFinancialStage);
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, ClassificationOpFlags.NoDeletingOfSumsCalculatedAtFinancialStage, value);
                NotifyPropertyChanged(() => IsNoDeletingOfSumsCalculatedAtFinancialStage);
            }
        }

        #region IXMLString Members
        string GetXMLString()
        {
            // Produces a short reference element with the name and integer ID; the full export
            // comes from GetXmlString instead.
            return string.Format(@"<TypicalOperation name=""{0}"" id=""{1}""/>",
                                 Name, Convert.ToInt64(ID));

        }

        [XmlIgnore]
        public string XMLString
        {
            get { return GetXMLString(); }
        }
        #endregion // IXMLString Members

        #region Сохранение


        /// <summary>
        /// Appends the full export to the parent node. The export text is parsed inside a temporary
        /// "root" element created in the parent's document, and its first child is then appended to
        /// parent, which moves it out of the temporary element.
        /// </summary>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            // When parent is itself an XmlDocument its OwnerDocument is null, so the parent is
            // used directly to create elements.
            XmlDocument xmlParentDoc = parent.OwnerDocument ?? (parent as XmlDocument);

            XmlElement el = xmlParentDoc.CreateElement("root");
            el.InnerXml = GetXmlString();
           
            XmlNode xml = el.FirstChild;
            parent.AppendChild(xml);
            return xml;
        }

        protected bool IsPhasesNeedToSave
        {
            get
            {
                bool result = false;
                // Only an already loaded phase collection is checked, so this never triggers a
                // database load; the result is true as soon as one phase reports NeedToSave.
                if (m_TypicalPhasesInOperation != null)
                    foreach (RTypicalPhaseInOperation obj in TypicalPhasesInOperation)
                    {
                        result = obj.NeedToSave;
                        if (result)
                            break;
                    }

                return result;
            }

        }




        [XmlIgnore]
        public override bool NeedToSave
        {
            get
            {
                return base.NeedToSave;
            }
        }

        /// <summary>
        /// Returns true if the operation itself or any already loaded parameter, phase or diagram
        /// item needs saving. Collections that were never loaded are skipped by testing the backing
        /// fields, so the check does not query the database.
        /// </summary>
        [XmlIgnore]
        public override bool IsObjectNeedToSave
        {
            get
            {
                bool result = base.IsObjectNeedToSave;

                if (!result && m_Parameters != null)
                    foreach (ITypicalOperationParameter param in Parameters)
                    {
                        result = param.IsObjectNeedToSave;
                        if (result)
                            break;
                    }

                if (!result && m_TypicalPhasesInOperation != null)
                    foreach (ITypicalPhaseInOperation obj in TypicalPhasesInOperation)
                    {
                        result = obj.IsObjectNeedToSave;
                        if (result)
                            break;
                    }

                // Each diagram item is cast to IObject to query its save state.
                if (!result && m_Items != null)
                    foreach (IDiagramItem item in Items)
                    {
                        IObject obj = item as IObject;
                        result = obj.IsObjectNeedToSave;
                        if (result)
                            break;
                    }

                return result;
            }
        }

        /// <summary>
        /// Loads the single row for ID and HistoryID; an empty result throws
        /// RTypicalOperationNotFoundException instead of leaving a half-initialised object.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider provider)
        {
            RTypicalOperationLoadService service = new RTypicalOperationLoadService((long)ID, (long)HistoryID);
            using (IRDataReader reader = service.GetDataReader(provider))
            {
                if (reader.Read())
                    Load(reader);
                else
                    throw new RTypicalOperationNotFoundException(ID);
            }

        }

        /// <summary>
        /// Maps one row onto the properties. Database nulls fall back to the TypicalOperation type
        /// ID, 0, empty strings or, for the date, the existing value. Group, author and
        /// applicability strings are interned, so repeated values across many operations share one
        /// string instance.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            object val = reader["T11OBTP"];
            SetTypeID(val == DBNull.Value ? (Int64)RObjectStandardTypes.TypicalOperation : Convert.ToInt64(val));
            SetID(Convert.ToDecimal(reader["T11OPTP"]));
            Name = Convert.ToString(reader["T11OPNM"]);
            Flags = (ClassificationOpFlags)Convert.ToInt32(reader["T11ODCT"]);
            ApplicationStateID = Convert.ToInt32(reader["T11SCDE"]);
            val = reader["T11IDTP"];
            TypicalDocumentID = val == DBNull.Value ? 0 : Convert.ToDecimal(val);

            val = reader["T11OGRD"];
            GroupDescription = val == DBNull.Value ? string.Empty:  string.Intern(Convert.ToString(val));

            val = reader["T11OPDS"];
            Description = val == DBNull.Value ? string.Empty : Convert.ToString(val);

            val = reader["T11SCOM"];
            Comment = val == DBNull.Value ? string.Empty : Convert.ToString(val);

            val = reader["T11OPAU"];
            Author = val == DBNull.Value ? string.Empty : string.Intern(Convert.ToString(val));


            val = reader["T11OPAD"];
            if (val != DBNull.Value)
                DateLastChange = Convert.ToDateTime(val);

            val = reader["T11OWST"];
            DepartmentLevel = (DepartmentLevelVisibility)(val == DBNull.Value ? 0 : Convert.ToInt32(val));


            val = reader["T11SUSE"];
            Applicability = val == DBNull.Value ? string.Empty : string.Intern(Convert.ToString(val));


            // The system name comes from a column of another table in the same row; null or
            // whitespace-only text leaves Empty, and anything else is parsed ignoring case,
            // throwing if it matches no member.
            val = reader["T14OPTC"];
            SystemName = TypicalOperationSystemName.Empty;
            if (val != DBNull.Value)
            {
                string s = Convert.ToString(val);
                if (!string.IsNullOrWhiteSpace(s))
                    SystemName = (TypicalOperationSystemName)Enum.Parse(typeof(TypicalOperationSystemName), s, true);
            }

            // Reset to 0 first so a null column clears any handler left from a previous load of
            // the same object.
            ErrorHandlerTypicalOperationID = 0;
            val = reader["T11ERRH"];
            if (val != DBNull.Value)
                ErrorHandlerTypicalOperationID = Convert.ToInt64(val);
 
            // Same ID-range rule as the old XML loader: below 10000 means standard.
            IsStandard = this.ID < 10000;
            

            // In edit mode the saved-property snapshot is taken after all properties are assigned,
            // so later edits are detected against the loaded values.
            if (IsEditMode)
                SavedPropColl.SetDinProp(this);



        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // The operation's own row is deleted through its service before the base class runs
            // its delete step.
            RTypicalOperationDeleteService service = new RTypicalOperationDeleteService() { TypicalOperationID = this.ID };
            service.Execute(provider);

            base.VirtDelete(provider);
  
        }

        /// <summary>
        /// Saves the operation and its loaded children through one provider. Change-history
        /// registration and a cache reset come first. The two engine-compatibility bits are then
        /// recalculated from the phases, which must happen before Flags is copied into the service
        /// so the stored flags include them.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            RTypicalOperationInsertService service = null;

            // The object is added to the provider's history list only when something in it or its
            // loaded children changed.
            if (IsObjectNeedToSave)
            {
                provider.HistoryObjects.Add(this);
            }
            provider.ResetCache("EVENT11");

            IsPurePLSQLOperation = GetIsLanguageCompatible(LanguagesOfScript.PLSQL);
            IsPureCSharpOperation = GetIsLanguageCompatible(LanguagesOfScript.CSharp);


            if (New)
            {
                // A new object with ID 0 gets its ID from a sequence service that is told whether
                // the operation is standard; a new object that already has an ID keeps it.
                if (ID == 0)
                {
                    RTypicalOperationGetNextIDService nextIdService = new RTypicalOperationGetNextIDService();
                    nextIdService.IsStandard = this.IsStandard;
                    nextIdService.Execute(provider);
                    SetID(nextIdService.TypicalOperationID);
                }
                service = new RTypicalOperationInsertService();
            }
            else
            {
                // The update service is assigned to a variable of the insert service type, so the
                // same property assignments below serve both paths.
                service = new RTypicalOperationUpdateService();
            }

            service.TypicalOperationID = ID;
            service.TypeID = TypeID;
            service.TypicalDocumentID = TypicalDocumentID;
            service.Flags = (int)Flags;

            service.State = ApplicationStateID;
            service.LastUpdate = DateLastChange;
            service.Name = Name;
            service.GroupName = GroupDescription;
            service.Author = Author;
            service.Description = Description;
            service.Comment = Comment;
            service.Applicability = Applicability;
            // Empty is written as an empty string, matching what PrivSystemName stores.
            service.SystemName = SystemName == TypicalOperationSystemName.Empty ? string.Empty : SystemName.ToString();
            // The department level is stored only for operations flagged as working with juridical
            // or physical persons contracts; for any other operation 0 is written whatever
            // DepartmentLevel holds.
            service.DepartmentLevel = 0;
            if (IsWorkingWithJuridicalPersonsContracts || IsWorkingWithPhysicalPersonsContracts)
                service.DepartmentLevel = (int)DepartmentLevel;

            // A handler ID of 0 leaves the service's value untouched rather than writing 0
            // explicitly.
            if (ErrorHandlerTypicalOperationID != 0)
                service.ErrorHandlerTypicalOperationID = ErrorHandlerTypicalOperationID;

            service.Execute(provider);
            // The modification date is taken back from the service after execution, so the object
            // reflects the stored timestamp.
            DateLastChange = service.LastUpdate;



            // Deleted parameters are removed in a first pass before the remaining ones are saved.
            // Parameters are saved only if the list was loaded, so an untouched operation does not
            // query them.
            if (m_Parameters != null)
            {
                foreach (ITypicalOperationParameter param in this.Parameters)
                {
                    if (param.Deleted)
                    {
                        RTypicalOperationParameter bufx = param as RTypicalOperationParameter;
                        bufx.Delete(provider);
                    }
                }
                foreach (ITypicalOperationParameter param in this.Parameters)
                {
                    if (!param.Deleted)
                    {
                        RTypicalOperationParameter buf = param as RTypicalOperationParameter;
                        buf.Save(provider);
                    }
                }
            }

            // The phase collection saves itself, including deleted entries, and only when it was
            // loaded.
            if (m_TypicalPhasesInOperation != null)
                (TypicalPhasesInOperation as RTypicalPhaseInOperationCollection).Save(provider);

            if (m_Items != null)
            {
                // Diagram items are processed in four passes: deleted relations, deleted nodes,
                // live nodes, then live relations. Nodes stay present while relations are removed
                // and are already written before any relation is saved.
                foreach (IDiagramItem item in Items)
                {
                    RDiagramRelation relationItem = item as RDiagramRelation;
                    if (relationItem != null)
                    {
                        if (relationItem.Deleted)
                        {
                            relationItem.Delete(provider);
                        }
                    }
                }
                foreach (IDiagramItem item in Items)
                {
                    RDiagramNode diagramItem = item as RDiagramNode;
                    if (diagramItem != null)
                    {
                        if (diagramItem.Deleted)
                        {
                            diagramItem.Delete(provider);
                        }
                    }
                }
                foreach (IDiagramItem item in Items)
                {
                    RDiagramNode diagramItem = item as RDiagramNode;
                    if (diagramItem != null)
                    {
                        // Each saved node and relation is re-bound to this operation before
                        // saving, so items added from elsewhere belong to this diagram.
                        item.Diagram = this;
                        if (!diagramItem.Deleted)
                        {
                            diagramItem.Save(provider);
                        }
                    }
                }
                foreach (IDiagramItem item in Items)
                {
                    RDiagramRelation relationItem = item as RDiagramRelation;
                    if (relationItem != null)
                    {
                        item.Diagram = this;
                        if (!relationItem.Deleted)
                        {
                            relationItem.Save(provider);
                        }
                    }
                }
            }


            // The base save runs last, after the row and all children are written.
            base.VirtSave(provider);
        }

        /// <summary>
        /// Adds a warning, not an error, when the proposed error handler equals this operation;
        /// other properties get only the base checks.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            if (String.Compare(propName, GetPropertyName(() => ErrorHandlerTypicalOperation), true) == 0)
            {
                ITypicalOperation eh = propValue as ITypicalOperation;
                if (eh != null)
                    if (Equals(eh))
                        errors.Add(new RWarning("TEXT", @"Операция сама для себя является обработчиком ошибок"));

            }
            
            return errors;
        }


 

    /// <summary>
        /// Подсчет количества операции в состоянии "Выполнен не полностью".
        /// </summary>
        /// <param name="provider">
        /// Поставщик данных с которым связана транзакция.
        /// </param>
        /// <returns></returns>
        internal int GetNotFinishedCount(IRSaveProvider provider)
        {
            // The query returns the single value 1 when at least one matching row exists and no
            // row otherwise, so the result is always 0 or 1 rather than a count. New objects skip
            // the query and return 0.
            int count = 0;

            {
                if (!New)
                {
                    const string strSql = @"select 1 from dual where exists (SELECT * FROM N01 WHERE N01OPTP = :nOPTP AND N01STAT in (1) AND N01GRFL >=0)";

                    RBaseCommand cmd = new RBaseCommand(strSql);
                    cmd.Parameters.Add("nOPTP", ID);

                   using(IRDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
                    {
                        if(reader.Read())
                        {
                            count = reader.GetInt32(0);
                        }
                    }
                }

                else
                {
                    count = 0;
                }
            }
            return count;
        }

        /// <summary>
        /// Collects errors and warnings before saving. Reading Parameters and
        /// TypicalPhasesInOperation here loads both collections if they were not yet loaded.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            int j = 0;
            IErrorCollection ret = base.VirtValidateBeforeSaving(provider);
            // The self-handler check from VirtCheckValue is re-run with the current value, so it
            // also applies when the handler was set without validation.
            ret.AddRange(CheckValue(GetPropertyName(() => ErrorHandlerTypicalOperation), ErrorHandlerTypicalOperation));

            // Counts live parameters flagged as result; two or more give an error, while zero is
            // allowed.
            int i = 0;
            foreach (ITypicalOperationParameter param in Parameters)
            {
                if (param.Deleted == false)
                    if (param.IsResult)
                        i++;
            }
            if (i > 1)
                ret.Add(new RError("TEXT", @"Определено более одного параметра с признаком 'Результат'"));




            // One error is added per live phase that updates the registered document, so two such
            // phases produce two identical errors.
            if (IsDeletingAfterEnd)
            {
                foreach (ITypicalPhaseInOperation obj in TypicalPhasesInOperation)
                {
                    if (!obj.Deleted)
                    {
                        if (obj.TypicalPhase.IsActualizationRegDoc)
                            ret.Add(new RError("TEXT", @"Сочетание признака 'Удалять операцию после завершения' и наличие финансового этапа недопустимо"));
                    }
                }
            }

            // A standard operation may contain only standard phases; each user phase adds its own
            // error naming the phase.
            if (this.IsStandard)
            {
                foreach (ITypicalPhaseInOperation obj in TypicalPhasesInOperation)
                {
                    if (!obj.Deleted)
                    {
                        if (!obj.TypicalPhase.IsStandard)
                            ret.Add(new RError("TEXT", string.Format(@"Стандартно-поставляемая операция содержит пользовательский этап: '{0}'", obj.TypicalPhase.Name)));
                    }
                }
            }

            // A technological operation may have at most one live phase; for example two live and
            // one deleted phase give 2 and an error.
            if (IsTechnologicalOperation)
            {
                j = 0;
                foreach (ITypicalPhaseInOperation obj in TypicalPhasesInOperation)
                {
                    if (!obj.Deleted)
                    {
                        j += 1;
                    }
                }
                if (j > 1)
                    ret.Add(new RError("TEXT", @"В состав технологической операции входит более одного этапа"));
            }

            i = 0;
            RTypicalPhaseInOperation phase = null;
            foreach (ITypicalPhaseInOperation obj in TypicalPhasesInOperation)
            {
                if (!obj.Deleted)
                {
                    i += 1;
                    phase = obj as RTypicalPhaseInOperation;
                    // A live phase whose typical phase no longer exists is only a warning, but an
                    // operation with no live phases at all is an error.
                    if (phase != null && !phase.ExistTypicalPhase)
                        ret.Add(new RWarning(@"TEXT", @"Отсутствует типовой этап " + phase.TypicalPhase.ID));
                }
            }
            if (i == 0)
                ret.Add(new RError("TEXT", @"Операция не содержит этапов"));

            return ret;
        }
        #endregion //Сохранение

        #region Diagram

        /// <summary>
        /// Lazy, double-checked under SyncObject. The collection is built by the virtual GetItems,
        /// and the change handler is attached once at creation so later additions reset the node
        /// and relation caches.
        /// </summary>
        public ObservableCollection<IDiagramItem> Items
        {
            get
            {
                DiagramItemCollection item = m_Items;
                if (item == null)
                    lock (SyncObject)
                    {
                        item = m_Items;
                        if (item == null)
                        {
                            item = GetItems();
                            m_Items = item;
                            m_Items.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
                        }
                    }

                return item;
            }
        }

        /// <summary>
        /// Returns a cached read-only snapshot of live nodes; it is rebuilt after ResetNodes.
        /// </summary>
        public ReadOnlyCollection<IDiagramNode> Nodes
        {
            get
            {
                return GetNodes();
            }
        }

        public ReadOnlyCollection<IDiagramRelation> Relations
        {
            get
            {
                return GetRelations();
            }
        }

        /// <summary>
        /// The default diagram has only an entry node at (10, 10) and an exit node at (10, 100);
        /// derived classes can override this to supply their own items.
        /// </summary>
        protected virtual DiagramItemCollection GetItems()
        {
            DiagramItemCollection result = new DiagramItemCollection();
            RDiagramNode diagramItem = null;

            diagramItem = new TypicalActivity.REntryNode();
            diagramItem.Left = 10;
            diagramItem.Top = 10;
            diagramItem.Diagram = this;
            result.Add(diagramItem);

            diagramItem = new TypicalActivity.RExitNode();
            diagramItem.Left = 10;
            diagramItem.Top = 100;
            diagramItem.Diagram = this;
            result.Add(diagramItem);


            return result;
        }

        ReadOnlyCollection<IDiagramNode> GetNodes()
        {
            ReadOnlyCollection<IDiagramNode> result = m_Nodes;
            // Built only once per reset; deleted nodes and items that are not nodes are left out.
            if (result == null)
            {
                List<IDiagramNode> tmp = new List<IDiagramNode>();
                foreach (IDiagramItem item in Items)
                {
                    IDiagramNode node = item as IDiagramNode;
                    if ((node != null) && !node.Deleted)
                    {
                        tmp.Add(node);
                    }
                }
                result = new ReadOnlyCollection<IDiagramNode>(tmp);
                m_Nodes = result;
            }
            return result;
        }

        ReadOnlyCollection<IDiagramRelation> GetRelations()
        {
            ReadOnlyCollection<IDiagramRelation> result = m_Relations;
            if (result == null)
            {
                List<IDiagramRelation> tmp = new List<IDiagramRelation>();
                foreach (IDiagramItem item in Items)
                {
                    IDiagramRelation relation = item as IDiagramRelation;
                    if ((relation != null) && !relation.Deleted)
                    {
                        tmp.Add(relation);
                    }
                }
                result = new ReadOnlyCollection<IDiagramRelation>(tmp);
                m_Relations = result;
            }
            return result;
        }


        /// <summary>
        /// Dropping both caches makes Nodes and Relations rebuild from Items on next read.
        /// </summary>
        internal void ResetNodes()
        {
            m_Nodes = null;
            m_Relations = null;
            NotifyPropertyChanged(() => Nodes);
            NotifyPropertyChanged(() => Relations);
        }

        /// <summary>
        /// Resets the node caches on every change, then gives each newly added decision node that
        /// is new and unnamed an automatic name.
        /// </summary>
        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetNodes();

            // Removals and resets carry no new items, so only the cache reset applies to them.
            if (e.NewItems == null)
                return;

            foreach (var newItem in e.NewItems)
            {
                var decisionNode = newItem as TypicalActivity.RDecisionNode;

                if (decisionNode != null && decisionNode.New && string.IsNullOrEmpty(decisionNode.Name))
                {
                    decisionNode.Name = GetDecisionAutoName();     
                }
            }
        }


        /// <summary>
        /// Returns the lowest "&lt;COND_n&gt;" name not used by a live decision node. With
        /// "&lt;COND_1&gt;" and "&lt;COND_3&gt;" present, n = 1 is taken and n = 2 is free, so the
        /// result is "&lt;COND_2&gt;". Because the caches were just reset, Nodes includes the node
        /// being named, whose name is still empty.
        /// </summary>
        string GetDecisionAutoName()
        {
            string result = string.Empty;

            for (int i = 1; i < int.MaxValue; i++)
            {
                var autoName = "<COND_" + i + ">";
                bool exist = false;

                foreach (var node in Nodes)
                {
                    var decisionNode = node as TypicalActivity.RDecisionNode;
                    if (decisionNode != null && decisionNode.Name == autoName)
                    {
                        exist = true;
                        break;
                    }
                }

                if (!exist)
                {
                    result = autoName;
                    break;
                }
            }

            return result;
        }

        #endregion

        protected override ICompareResult VirtCompare(IComparableObject obj)
        {

            {
                List<string> propertyList = new List<string>();
                propertyList.Add("DateLastChange");
                // These two property names are passed with obj to the base comparison, so the
                // phase signature takes part in comparing two operations.
                propertyList.Add("PhasesChangesSerialization");

                return base.VirtCompare(obj, propertyList);
            }
        }
 

        #region Export/Import
        /// <summary>
        /// The full XML export is produced by the service helper from the persisted ID, not from
        /// the in-memory state.
        /// </summary>
        public string GetXmlString()
        {
            var service = TypeManager.Service.TypicalOperationXml.OperationToXmlOb(ID, true);
            return service.Content;
        }
        /// <summary>
        /// The presence of an ID attribute selects the layout: without it the newer element-based
        /// layout is read here, with it OldLoadFromXml handles the attribute-based one.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            XmlAttribute attr = node.Attributes["ID"];

            if (attr == null)
            {
                LoadPropertiesFromXml(node, false);
                XmlNode n;

                {
                    n = node.SelectSingleNode("TypicalOperationParameterList");
                    // Parameters and phases are replaced even when their list node is absent,
                    // leaving empty collections.
                    m_Parameters = new RTypicalOperationParametersList();
                    if (n != null)
                    {
                        RTypicalOperationParameter param;
                        foreach (XmlNode parameterNode in n)
                        {
                            param = new RTypicalOperationParameter(this, IsEditMode);
                            param.LoadFromXML(parameterNode);
                            m_Parameters.Add(param);
                        }
                    }
                }


                {
                    n = node.SelectSingleNode("PhasesList");
                    m_TypicalPhasesInOperation = new RTypicalPhaseInOperationCollection(this);
                    if (n != null)
                    {
                        RTypicalPhaseInOperation typicalPhase;
                        foreach (XmlNode typicalPhaseNode in n)
                        {
                            // The phase ID is read from a child element's text; a phase node
                            // without that element makes SelectSingleNode return null and the read
                            // throws.
                            string typicalPhaseId = typicalPhaseNode.SelectSingleNode("TypicalPhaseID").InnerText;
                            if (typicalPhaseId == "145" || typicalPhaseId == "1006" || typicalPhaseId == "1070")
                            {
                                typicalPhase = new RTypicalPhaseInOperationWithChaildObject(this, IsEditMode);
                            }
                            else
                            {
                                typicalPhase = new RTypicalPhaseInOperation(this, IsEditMode);
                            }

                            typicalPhase.LoadFromXML(typicalPhaseNode);
                            m_TypicalPhasesInOperation.Add(typicalPhase);
                        }
                    }
                }

            }
       
            else
            {
                OldLoadFromXml(node);
            }
        }

        /// <summary>
        /// Copies scalar properties from the source operation. The application state and system
        /// name are copied only in Overload mode. The current phases and parameters are marked
        /// deleted, not removed, and the source's are appended, so the next save deletes the old
        /// children and writes the new ones.
        /// </summary>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            RErrorCollection problems = new RErrorCollection();

            RTypicalOperation operation = source as RTypicalOperation;
            Name = operation.Name;
            Flags = operation.Flags;
            if (mode == MergeMode.Overload)
                ApplicationStateID = operation.ApplicationStateID;
            TypicalDocumentID = operation.TypicalDocumentID;
            GroupDescription = operation.GroupDescription;
            Description = operation.Description;
            Comment = operation.Comment;
            Author = operation.Author;
            DateLastChange = operation.DateLastChange;
            DepartmentLevel = operation.DepartmentLevel;
            Applicability = operation.Applicability;
            if (mode == MergeMode.Overload)
                if (!string.IsNullOrEmpty(operation.PrivSystemName))
                {
                    TypicalOperationSystemName sysName;
                    // TryParse here is case-sensitive. An unknown name leaves the current
                    // SystemName unchanged and records an RError in the local problems collection.
                    if (Enum.TryParse<TypicalOperationSystemName>(operation.PrivSystemName, out sysName))
                        SystemName = sysName;
                    else
                        problems.Add(new RError(string.Format(@"Не найдено системное имя  ""{0}"" для перегружаемой операции "
                                                              ,operation.PrivSystemName)));
                }
            ErrorHandlerTypicalOperationID = operation.ErrorHandlerTypicalOperationID;
            if (IsEditMode)
                SavedPropColl.SetDinProp(this);

            // Enumerating TypicalPhasesInOperation and Parameters here loads both collections for
            // this and the source operation if they were not loaded yet.
            foreach (ITypicalPhaseInOperation obj in TypicalPhasesInOperation)
            {
                obj.Deleted = true;
            }
            // Each source phase is re-parented to this operation before being added; parameters
            // below are added without re-parenting.
            foreach (ITypicalPhaseInOperation obj in operation.TypicalPhasesInOperation)
            {
                obj.SetTypicalOperation(this);
                TypicalPhasesInOperation.Add(obj);
            }

            foreach (ITypicalOperationParameter obj in Parameters)
            {
                obj.Deleted = true;
            }
            foreach (ITypicalOperationParameter obj in operation.Parameters)
            {
                Parameters.Add(obj);
            }
        }

        #endregion

        #region перезагрузка объекта

        public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
        {
            IList<IBDObjectReference> list = base.GetReferencesOnUsedObjects();

            // Every phase, including deleted ones, contributes a reference to its typical phase ID
            // with the TypicalPhase type.
            foreach (RTypicalPhaseInOperation item in TypicalPhasesInOperation)
            {
                list.Add(new CutObject(item.TypicalPhaseID, (Int64)RObjectStandardTypes.TypicalPhase));
            }

            return list;
        }

        /// <summary>
        /// For each recovered object, the first live phase whose typical phase ID and type match
        /// the old reference is repointed to the new ID; other phases with the same old reference
        /// keep their IDs.
        /// </summary>
        public override void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov)
        {
            base.RecoveryUsedObjects(allLoadedObjects, prov);

            foreach (RecoveryObjectStruct item in allLoadedObjects)
            {
                foreach (RTypicalPhaseInOperation child in TypicalPhasesInOperation)
                {
                    // The type comparison goes through child.TypicalPhase, which resolves the
                    // typical phase object for each candidate.
                    if (!child.Deleted && child.TypicalPhaseID == item.PrevObjectRef.ID && child.TypicalPhase.TypeID == item.PrevObjectRef.TypeID)
                    {
                        child.TypicalPhaseID = (Int64)item.NewObjectRef.ID;
                        break;
                    }
                }
            }
        }

        #endregion
    }
}
