/*
 * Implements a typical phase as a business object. It loads its scalar fields from a database
 * record or from XML, and builds its realizations, forms, parameter list and form-selection
 * condition tree lazily on first use. VirtSave writes them back in a fixed order. Per-instance
 * values such as forms, condition tree and available variables live in the base class's keyed
 * field store, reached through private properties with static key objects. Static lists (parameter
 * types, script languages, authors, groups) are cached for the process, and a global event handler
 * clears the author and group lists. The phase also serves as the data provider for its condition
 * tree, offering variables built from fixed execution variables plus input parameters, and objects
 * built from its forms.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using System.ComponentModel;
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Core.Event;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.Core.Metadata.ValidationRule;
using QUARATOR.Collection;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.BusinessObject;
using QUARATOR.Core.Metadata.BusinessObject.Core;
using System.Collections.Specialized;
using QUARATOR.Core.Metadata.BusinessObject.ValidationRule;
using QUARATOR.Core.Security;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Класс, определяющий типовой этап
    /// </summary>
    [DebuggerDisplay("RTypicalPhase  ID => {ID} Name=> {Name}   ")]
    [RBusinessFactoryCacheableAttribute(ResetCacheServiceType = typeof(RResetTypicalOperationCacheService), KeepForever = true)]
    [RSavedClassProperty("T12PHNM", "Name"),
    RSavedClassProperty("T12PHTG", "Flags"),
    RSavedClassProperty("T12SCDE", "ApplicationStateID")]
    public class RTypicalPhase : RBusinessObject<TypicalPhaseState, PhaseFlags>, ITypicalPhase, IRightSubject, IConditionBuilderDataProvider
    {
        /// <summary>
        /// Each of these key objects identifies one slot in the base class's field store. The
        /// private properties below read and write through GetField/SetField with these keys
        /// instead of ordinary fields. OnRefresh clears several of them by assigning null through
        /// those properties.
        /// </summary>
        private static readonly object KEY_AVAILABLEOBJECTS = new object();

        private static readonly object KEY_AVAILABLEVARIABLES = new object();

        private static readonly object KEY_CONDITIONTREE = new object();

        private static readonly object KEY_VISUAL = new object();

        private static readonly object KEY_FORMS = new object();

        private static readonly object KEY_COMMENTSTATE = new object();

        private static readonly object KEY_CONDITIONTREEID = new object();

        private static readonly object KEY_ISINVALID = new object();

        private static readonly object KEY_ISSTANDARD = new object();

        /// <summary>
        /// Null until GetRealizations first runs. IsObjectNeedToSave tests it for null so that
        /// realizations which were never loaded are not read from the database just to check for
        /// changes.
        /// </summary>
        private RTypicalPhaseBodyList m_Realizations;

        /// <summary>
        /// Backing value for LastDate. It is left unchanged when a loaded value is missing or does
        /// not parse.
        /// </summary>
        private DateTime? m_lastDate;

        private string m_group;

        private string m_description;

        private string m_author;

        /// <summary>
        /// Created by Initialize, or by the StrTypicalPhaseParams setter when null. Both places
        /// subscribe PhaseParameters_CollectionChanged, and OnRefresh unsubscribes before dropping
        /// the list, so exactly one live list feeds the available-variable rebuild.
        /// </summary>
        private RTypicalPhaseParametersList m_phaseParameters;

        /// <summary>
        /// Set only by VirtMerge when this phase's existing condition tree is replaced by the
        /// source's tree. VirtSave deletes it before the new tree is saved.
        /// </summary>
        private IConditionTree _oldConditionTree;

        #region Private Properties

        private List<IVariableDescription> m_AvailableVariables
        {
            get
            {
                return GetField<List<IVariableDescription>>(KEY_AVAILABLEVARIABLES);
            }
            set
            {
                SetField(KEY_AVAILABLEVARIABLES, value);
            }
        }

        private RTypicalPhaseFormCollection m_Forms
        {
            get
            {
                return GetField<RTypicalPhaseFormCollection>(KEY_FORMS);
            }
            set
            {
                SetField(KEY_FORMS, value);
            }
        }

        private ITypicalPhaseVisual m_Visual
        {
            get
            {
                return GetField<ITypicalPhaseVisual>(KEY_VISUAL);
            }
            set
            {
                SetField(KEY_VISUAL, value);
            }
        }

        private bool m_IsInvalid
        {
            get
            {
                return GetFieldBool(KEY_ISINVALID);
            }
            set
            {
                SetFieldBool(KEY_ISINVALID, value);
            }
        }

        /// <summary>
        /// Stored inverted: the field store holds the negation, so a slot that reads false reports
        /// the phase as standard. IsStandard uses this value only for a new phase whose ID is still
        /// 0.
        /// </summary>
        private bool m_isStandard
        {
            get
            {
                return !GetFieldBool(KEY_ISSTANDARD);
            }
            set
            {
                SetFieldBool(KEY_ISSTANDARD, !value);
            }
        }

        private string m_commentState
        {
            get
            {
                return GetField<string>(KEY_COMMENTSTATE);
            }
            set
            {
                SetFieldString(KEY_COMMENTSTATE, value);
            }
        }

        private IConditionTree m_ConditionTree
        {
            get
            {
                return GetField<IConditionTree>(KEY_CONDITIONTREE);
            }
            set
            {
                SetField(KEY_CONDITIONTREE, value);
            }
        }

        /// <summary>
        /// Tree ID as loaded from the record or set by VirtMerge. ConditionTreeID returns this
        /// value only when there is no live tree, or the live tree is empty or deleted.
        /// </summary>
        private Int64 m_nConditionTreeID
        {
            get
            {
                return GetFieldLong(KEY_CONDITIONTREEID);
            }
            set
            {
                SetFieldLong(KEY_CONDITIONTREEID, value);
            }
        }

        private ObservableCollection<IBDObjectReference> m_AvailableObjects
        {
            get
            {
                return GetField<ObservableCollection<IBDObjectReference>>(KEY_AVAILABLEOBJECTS);
            }
            set
            {
                SetField(KEY_AVAILABLEOBJECTS, value);
            }
        }
        #endregion

        #region Public Properties


        /// <summary>
        /// Возвращает типовой этап по идентификатору
        /// </summary>
        /// <param name="typicalPhaseID"></param>
        /// <returns></returns>
        public static RTypicalPhase GetTypicalPhase(Int64 typicalPhaseID)
        {
            // Delegates to the business object factory, which the class attribute marks as
            // cacheable. The as-cast gives null when the factory returns nothing or an object of
            // another type.
            RTypicalPhase result = null;
            result = RBusinessObjectFactory.Current.GetObject(typicalPhaseID, typeof(RTypicalPhase)) as RTypicalPhase;
            return result;
        }

        /// <summary>
        /// возможные типы авариаметров этапа
        /// </summary>
        public static List<TypeParameterPresenter> ParameterTypes
        {
            get { return GetParameterTypes(); }
        }

        /// <summary>
        /// Process-wide cache built on first read by GetParameterTypes and never cleared.
        /// </summary>
        private static List<TypeParameterPresenter> g_ParameterTypes;

        private static List<TypeParameterPresenter> GetParameterTypes()
        {
            // Double-checked locking: the static field is read once without a lock, and only if it
            // is null does the method lock and read again. This lets concurrent first callers
            // agree on one list, and the field is assigned only after all four entries have been
            // added.
            List<TypeParameterPresenter> result = g_ParameterTypes;
            if (result == null)
            {
                lock (typeof(TypeParameterPresenter))
                {
                    result = g_ParameterTypes;
                    if (result == null)
                    {
                        result = new List<TypeParameterPresenter>();

                        result.Add(new TypeParameterPresenter(TypeOfParameter.Boolean, "Булевый"));

                        result.Add(new TypeParameterPresenter(TypeOfParameter.DateTime, "Дата"));

                        result.Add(new TypeParameterPresenter(TypeOfParameter.Number, "Число"));

                        result.Add(new TypeParameterPresenter(TypeOfParameter.String, "Строка"));

                        g_ParameterTypes = result;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Возможные языки для выполнения операции
        /// </summary>
        public static List<LanguagesOfScriptPresenter> LanguagesOfScripts
        {
            get
            {
                return GetLanguagesOfScript();
            }
        }

        /// <summary>
        /// Process-wide cache of the script languages, built on first read and never cleared.
        /// </summary>
        private static List<LanguagesOfScriptPresenter> g_LanguagesOfScript;

        private static List<LanguagesOfScriptPresenter> GetLanguagesOfScript()
        {
            List<LanguagesOfScriptPresenter> result = g_LanguagesOfScript;
            // Built on first read without a lock and stored in the static field; later reads
            // return that same list instance. The display names differ from the enum names;
            // LoadRealisation maps the XML forms "C#" and "Gupta" back to the enum names.
            if (result == null)
            {
                result = new List<LanguagesOfScriptPresenter>();

                result.Add(new LanguagesOfScriptPresenter(LanguagesOfScript.CSharp, "C#"));

                result.Add(new LanguagesOfScriptPresenter(LanguagesOfScript.PLSQL, @"PL\SQL"));

                result.Add(new LanguagesOfScriptPresenter(LanguagesOfScript.Centura, @"Gupta"));

                g_LanguagesOfScript = result;
            }
            return result;
        }

        public static List<string> AuthorsList
        {
            get
            {
                return GetAuthorsList();
            }
        }

        /// <summary>
        /// Cached author names. OnEventHandler sets this to null, so the next read reloads from the
        /// database.
        /// </summary>
        private static List<string> g_AuthorsList;

        private static List<string> GetAuthorsList()
        {
            List<string> result = g_AuthorsList;
            if (result == null)
            {
                // Each row contributes the text of its first column; duplicates or ordering are
                // whatever the load service returns. The list is stored before subscribing so that
                // a later typical-phase event can clear it.
                result = new List<string>();
                RLoadTypicalPhaseAuthorsService s = new RLoadTypicalPhaseAuthorsService();
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                using (IRDataReader reader = s.GetDataReader(provider))
                    while (reader.Read())
                    {
                        result.Add(Convert.ToString(reader[0]));
                    }
                g_AuthorsList = result;
                // The first load of either the author or the group list subscribes the global
                // event handler. Without this, cached lists would never be invalidated.
                VerifyInitializedEventSubscribe();
            }
            return result;
        }

        /// <summary>
        /// Together with g_EventHandler, it ensures the static handler is attached to the event
        /// manager once per process. The delegate stays in a static field for as long as it is
        /// subscribed.
        /// </summary>
        private static bool g_Initialized;

        private static OnEventHandler g_EventHandler;

        private static void VerifyInitializedEventSubscribe()
        {
            // Whichever of GetAuthorsList and GetGroupsList runs first performs the subscription.
            // The flag makes the later call a no-op, so the handler is not added twice.
            if (!g_Initialized)
            {
                g_Initialized = true;
                g_EventHandler = OnEventHandler;
                REnvironment.Current.EventManager.OnEvent += g_EventHandler;
            }
        }

        private static void OnEventHandler(IEvent e)
        {
            // Any event whose object type is a typical phase drops both cached lists at once, even
            // if only one could have changed. The next read of AuthorsList or GroupsList then
            // queries the database again.
            if (e.ObjectType == RObjectStandardTypes.TypicalPhase)
            {
                g_AuthorsList = null;
                g_GroupsList = null;
            }
        }

        /// <summary>
        /// Drops the lazily built parts so that their getters rebuild them from fresh data after
        /// the refresh. The parameter list is unsubscribed before being dropped so the old list can
        /// no longer rebuild this phase's variables. The available-variable and available-object
        /// lists are not cleared here.
        /// </summary>
        protected override void OnRefresh()
        {
            m_Forms = null;
            m_Visual = null;
            m_Realizations = null;
            if (m_phaseParameters != null)
            {
                m_phaseParameters.CollectionChanged -= PhaseParameters_CollectionChanged;
                m_phaseParameters = null;
            }
            m_ConditionTree = null;
            m_TreeProvider = null;
            base.OnRefresh();
        }

        [XmlIgnore]
        public bool HasRight
        {
            // A technological operation bypasses the rights check entirely. Otherwise RightsHelper
            // decides, using this phase as the right subject.
            get { return IsTechnologicalOperation || RightsHelper.HasRight(this); }
        }

        public static List<string> GroupsList
        {
            get
            {
                return GetGroupsList();
            }
        }

        /// <summary>
        /// Cached group names, cleared by OnEventHandler in the same way as the author list.
        /// </summary>
        private static List<string> g_GroupsList;

        private static List<string> GetGroupsList()
        {
            List<string> result = g_GroupsList;
            if(result == null)
            {
                // Same load-and-cache pattern as GetAuthorsList: first column of each row, no
                // lock, cached until a typical-phase event clears it.
                result = new List<string>();
                RLoadTypicalPhaseGroupsService s = new RLoadTypicalPhaseGroupsService();
                using(IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                using(IRDataReader reader = s.GetDataReader(provider))
                    while(reader.Read())
                    {
                        result.Add(Convert.ToString(reader[0]));
                    }
                g_GroupsList = result;
                VerifyInitializedEventSubscribe();
            }
            return result;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// A phase created this way starts in edit mode. Initialize gives it an empty parameter
        /// list, an empty comment state and the Valid state.
        /// </summary>
        public RTypicalPhase()
            : base(ObjectUsingMode.Edit)
        {
        }

        /// <summary>
        /// Used by the factory to create a phase for an existing ID in the requested using mode.
        /// Fields are then filled by VirtLoad when CheckLoad first runs.
        /// </summary>
        internal RTypicalPhase(Decimal id, ObjectUsingMode usingMode)
            : base(id, usingMode)
        {
        }

        public RTypicalPhase(XmlNode xml, bool isNew)
        {
            // New is set before loading so the loading code sees the intended state. It is set
            // again afterwards because OldLoadFromXml forces New to true while it runs and only
            // restores its own isNew argument, which VirtLoadFromXML passes as true.
            New = isNew;
            LoadFromXML(xml);
            New = isNew;

        }

        /// <summary>
        /// Reads XML whose root element carries an ID attribute. ID, Category and State must be
        /// present as attributes; the Convert calls fail on a missing one. Author, Name, PhaseGroup
        /// and LastDate are read through GetAttrSafety. Descriptions, parameters and comment state
        /// come from child elements, and LoadParts then reads realizations, parameters, forms and
        /// the condition tree.
        /// </summary>
        private void OldLoadFromXml(XmlNode xml, bool isNew)
        {
            decimal id = Convert.ToDecimal(xml.Attributes["ID"].Value);
            
            // New is held true while the fields are filled and set to the caller's isNew at the
            // end.
            New = true;
            ID = id;

            this.Author = QUARATOR.Core.XMLHelper.GetAttrSafety(xml, "Author");
            this.Name = QUARATOR.Core.XMLHelper.GetAttrSafety(xml, "Name");
            this.Flags = (PhaseFlags)Convert.ToInt32(xml.Attributes["Category"].Value);
            this.ApplicationState = (TypicalPhaseState)Convert.ToInt32(xml.Attributes["State"].Value);
            this.Group = QUARATOR.Core.XMLHelper.GetAttrSafety(xml, "PhaseGroup");
            DateTime date;
            if (DateTime.TryParse(QUARATOR.Core.XMLHelper.GetAttrSafety(xml, "LastDate"), out date))
                m_lastDate = date;

            XmlNodeList lists;
            // Only the first ParametersDesc element is used. Its text has the \xA4 character
            // replaced by \x18 before it is tokenized into the parameter list through the
            // StrTypicalPhaseParams setter.
            lists = xml.SelectNodes("ParametersDesc");
            if (lists.Count > 0)
                StrTypicalPhaseParams = lists[0].InnerText.Replace('\xA4', '\x18');
            lists = xml.SelectNodes("Description");
            if (lists.Count > 0)
                this.Description = lists[0].InnerText;
            lists = xml.SelectNodes("CommentState");
            if (lists.Count > 0)
                this.CommentState = lists[0].InnerText;

            XmlNodeList dynAttrListElement = xml.SelectNodes("AddInfo");
            // Dynamic attributes are read only when there is exactly one AddInfo element. Zero or
            // several such elements are ignored.
            if (dynAttrListElement.Count == 1)
                LoadFromXMLDynamicsAttributes(dynAttrListElement[0]);

            LoadParts(xml);

            // The object is marked loaded before SetDinProp runs on the filled-in properties.
            _IsLoad = true;
            New = isNew;
            SavedPropColl.SetDinProp(this);
        }

        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.TypicalPhase);
            // A new phase gets an empty parameter list wired to the same handler used by the
            // StrTypicalPhaseParams setter. This means parameters added later update the condition
            // tree's variables.
            this.m_phaseParameters = new RTypicalPhaseParametersList();
            this.m_phaseParameters.CollectionChanged += PhaseParameters_CollectionChanged;
            this.m_commentState = string.Empty;
            this.ApplicationState = TypicalPhaseState.Valid;
        }

        private void PhaseParameters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //изменилась коллекция параметров фазы, нужно обновить
            RefreshAvailableVariables(m_AvailableVariables);
        }

        #endregion

        #region Saved Proparties

        //Дата последней редакции
        [RSavedPropertyAttribute("T12PHAD")]
        public DateTime? LastDate
        {
            get
            {
                // CheckLoad makes the first read of an existing phase load its record. Unlike
                // Group and the other string properties, the setter raises no property-changed
                // notification.
                CheckLoad();
                return m_lastDate;
            }
            set
            {
                m_lastDate = value;
            }
        }

        /// <summary>
        /// Группа типовых этапов
        /// </summary>
        [RSavedPropertyAttribute("T12PGRD")]
        public string Group
        {
            get
            {
                CheckLoad();
                return m_group;
            }
            set
            {
                // Null and empty are both stored as string.Empty, so after any assignment the
                // getter never returns null. VirtLoad also maps a database null to empty before
                // assigning.
                m_group = string.IsNullOrEmpty(value) ? string.Empty : value;
                NotifyPropertyChanged(() => Group);
            }
        }

        /// <summary>
        /// Произвольное описание типового этапа
        /// </summary>
        [RSavedPropertyAttribute("T12PHDS")]
        public string Description
        {
            get
            {
                CheckLoad();
                return m_description;
            }
            set
            {
                // Normalised the same way as Group: null becomes string.Empty, followed by a
                // change notification.
                m_description = string.IsNullOrEmpty(value) ? string.Empty : value;
                NotifyPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Автор последней редакции типового этапа
        /// </summary>
        [RSavedPropertyAttribute("T12PHAU")]
        public string Author
        {
            get
            {
                CheckLoad();
                return m_author;
            }
            set
            {
                // Normalised like Group. VirtLoad interns the loaded value, so phases with the
                // same author share one string instance.
                m_author = string.IsNullOrEmpty(value) ? string.Empty : value;
                NotifyPropertyChanged(() => Author);
            }
        }

        [RSavedPropertyAttribute("T12SCOM")]
        public string CommentState
        {
            get
            {
                CheckLoad();
                return m_commentState;
            }
            set
            {
                // Normalised like Group. Initialize and OldLoadFromXml also set this, and VirtSave
                // passes it to the save service as Comment.
                m_commentState = string.IsNullOrEmpty(value) ? string.Empty : value;
                NotifyPropertyChanged(() => CommentState);
            }
        }

        protected string OldStrTypicalPhaseParams
        {
            get
            {
                // Returns the serialized parameters as they were when loaded, if SavedPropColl
                // recorded a load value under the property name. Otherwise it returns the current
                // serialized string. VirtValidateBeforeSaving compares this with the current value
                // to warn about changed parameter descriptions.
                string result = StrTypicalPhaseParams;
                object tmp = SavedPropColl.GetLoadValue(this, "StrTypicalPhaseParams");
                if (tmp != null)
                    result = Convert.ToString(tmp);
                return result;
            }
        }

        /// <summary>
        /// This is the serialized form of PhaseParameters and the value saved under the attribute
        /// shown. The getter detokenizes the list, and the setter tokenizes into the existing list,
        /// creating and subscribing one first if needed. Assigning it therefore replaces the live
        /// parameter objects rather than storing a string.
        /// </summary>
        [RSavedPropertyAttribute("T12PHPM")]
        private string StrTypicalPhaseParams
        {
            get
            {
                CheckLoad();
                return m_phaseParameters.DetokenizeParameters();
            }
            set
            {
                if (m_phaseParameters == null)
                {
                    m_phaseParameters = new RTypicalPhaseParametersList();
                    this.m_phaseParameters.CollectionChanged += PhaseParameters_CollectionChanged;
                }
                m_phaseParameters.TokenizeParameters(value);
            }
        }


        /// <summary>
        /// Признак, указывающий на то, является ли тип типом, поставляемым в платформе
        /// </summary>
        public bool IsStandard
        {
            get
            {
                bool result = false;
                // For a new phase whose ID is still 0, the stored flag decides. Otherwise the ID
                // alone decides: for example, ID 10000 gives true and ID 10001 gives false,
                // whatever was assigned to the setter.
                if (New && ID == 0)
                    result = m_isStandard;
                else
                    result = ID <= 10000 ? true : false;
                return result;
            }
            set
            {
                m_isStandard = value;
                // A condition tree that is still new receives the phase's computed IsStandard, so
                // an unsaved tree follows the phase. For an existing phase this is the ID-based
                // value, not the value just assigned.
                if (m_ConditionTree != null && m_ConditionTree.New)
                    m_ConditionTree.IsStandard = IsStandard;
            }
        }

        public bool IsTechnologicalOperation
        {
            // Each of the following boolean properties maps to one bit of Flags. The setter sets
            // or clears only that bit and leaves all other bits untouched. This group and
            // IsReadOnly use plain bitwise operators and raise no property-changed notification.
            get { return (Flags & PhaseFlags.TechnologicalOperation) == PhaseFlags.TechnologicalOperation; }
            set
            {
                if (value)
                    Flags |= PhaseFlags.TechnologicalOperation;
                else
                    Flags &= ~PhaseFlags.TechnologicalOperation;

            }
        }

        public bool IsOnlyOneOperationalDoc
        {
            get { return (Flags & PhaseFlags.OnlyOneOperationalDoc) == PhaseFlags.OnlyOneOperationalDoc; }
            set
            {
                if (value)
                    Flags |= PhaseFlags.OnlyOneOperationalDoc;
                else
                    Flags &= ~PhaseFlags.OnlyOneOperationalDoc;

            }
        }

        public bool IsNotCheckPrivilegesToObjects
        {
            get { return (Flags & PhaseFlags.NotCheckPrivilegesToObjects) == PhaseFlags.NotCheckPrivilegesToObjects; }
            set
            {
                if (value)
                    Flags |= PhaseFlags.NotCheckPrivilegesToObjects;
                else
                    Flags &= ~PhaseFlags.NotCheckPrivilegesToObjects;

            }
        }

        public bool IsActualizationRegDoc
        {
            get { return (Flags & PhaseFlags.ActualizationRegDoc) == PhaseFlags.ActualizationRegDoc; }
            set
            {
                if (value)
                    Flags |= PhaseFlags.ActualizationRegDoc;
                else
                    Flags &= ~PhaseFlags.ActualizationRegDoc;

            }
        }

        public bool IsHasPLSQLRealization
        {
            get
            {
                bool result = false;
                // Reading Realizations loads the realizations from the database on first use. The
                // loop stops at the first non-deleted PL/SQL body.
                foreach (ITypicalPhaseBody realization in Realizations)
                    if (!realization.Deleted && realization.Language == LanguagesOfScript.PLSQL)//только не удаленные
                    {
                        result = true;
                        break;
                    }
                return result;
            }
        }

        public bool IsCanChangePLSQLRealizationPriority
        {
            // True only when a live PL/SQL body exists alongside at least one live body in another
            // language. For example, PL/SQL plus C# gives true, and PL/SQL alone gives false.
            get { return IsHasPLSQLRealization && !IsHasOnlyPLSQLRealization; } //с удаленными можно работать
        }

        public bool IsHasOnlyPLSQLRealization
        {
            get
            {
                // Counts only non-deleted bodies. For example, one PL/SQL body plus one deleted C#
                // body gives 1 and 0, so the result is true. An empty list gives 0 and 0, so the
                // result is false.
                int howManyPlsql = 0;
                int howManyOther = 0;
                foreach (ITypicalPhaseBody realization in Realizations)
                {
                    if (!realization.Deleted)//только не удаленные
                    {
                        if (realization.Language == LanguagesOfScript.PLSQL)
                            howManyPlsql++;
                        else
                            howManyOther++;
                    }
                }
                return howManyPlsql > 0 && howManyOther == 0;
            }
        }

        public bool IsReadOnly
        {
            get { return (Flags & PhaseFlags.ReadOnly) == PhaseFlags.ReadOnly; }
            set
            {
                if (value)
                    Flags |= PhaseFlags.ReadOnly;
                else
                    Flags &= ~PhaseFlags.ReadOnly;

            }
        }

        public bool IsCreateOperationalDoc
        {
            // These properties use the BitGet/SetFlag helpers instead of bitwise operators and
            // notify listeners after the change. Flags is reassigned as a whole value, so the
            // Flags setter runs each time.
            get { return Flags.BitGet(PhaseFlags.CreateOperationalDoc); }
            set
            {
                this.Flags = this.Flags.SetFlag(PhaseFlags.CreateOperationalDoc, value);
                NotifyPropertyChanged(() => IsCreateOperationalDoc);
            }
        }

        public bool IsRollbackDenied
        {
            get { return Flags.BitGet(PhaseFlags.RollbackDenied); }
            set
            {                
                this.Flags = this.Flags.SetFlag(PhaseFlags.RollbackDenied, value);                
                NotifyPropertyChanged(() => IsRollbackDenied);
            }
        }

        public bool IsOnOperationalPerfDenied
        {
            get { return Flags.BitGet(PhaseFlags.OnOperationalPerfDenied); }
            set
            {
                this.Flags = this.Flags.SetFlag(PhaseFlags.OnOperationalPerfDenied, value);
                NotifyPropertyChanged(() => IsOnOperationalPerfDenied);                
            }
        }

        public bool IsSupportsPartialRollback
        {
            get { return Flags.BitGet(PhaseFlags.SupportsPartialRollback); }
            set
            {
                this.Flags = this.Flags.SetFlag(PhaseFlags.SupportsPartialRollback, value);
                NotifyPropertyChanged(() => IsSupportsPartialRollback);                
            }
        }

        public bool IsRepeatedPerfWithoutRollbackDenied
        {
            get { return Flags.BitGet(PhaseFlags.RepeatedPerfWithoutRollbackDenied); }
            set
            {
                this.Flags = this.Flags.SetFlag(PhaseFlags.RepeatedPerfWithoutRollbackDenied, value);
                NotifyPropertyChanged(() => IsRepeatedPerfWithoutRollbackDenied);                
            }
        }

        public bool IsParallelSupported
        {
            get { return Flags.BitGet(PhaseFlags.ParallelSupported); }
            set
            {
                this.Flags = this.Flags.SetFlag(PhaseFlags.ParallelSupported, value);
                NotifyPropertyChanged(() => IsParallelSupported);                
            }
        }

        public bool IsRollbackParallelSupported
        {
            get { return Flags.BitGet(PhaseFlags.RollbackParallelSupported); }
            set
            {
                this.Flags = this.Flags.SetFlag(PhaseFlags.RollbackParallelSupported, value);
                NotifyPropertyChanged(() => IsRollbackParallelSupported);                
            }
        }
        #endregion

        #region Not Saved Properties

        /// <summary>
        /// Признак того, что типовая операция не найдена в реестре
        /// </summary>
        [XmlIgnore]
        public bool IsInvalid
        {
            get
            {
                // Set by VirtLoad: true when no record exists for this ID. While it is true,
                // IsObjectNeedToSave reports false, so a phase that could not be found is never
                // saved.
                CheckLoad();
                return m_IsInvalid;
            }
            private set
            {
                m_IsInvalid = value;
                RaisePropertyChanged(() => IsInvalid);
            }
        }
                
        [Obsolete("Для определения визуальных компонент этапа должна использоваться коллекция Forms")]
        public ITypicalPhaseVisual Visual
        {
            get
            {
                return GetVisual();
            }
        }

        private ITypicalPhaseVisual GetVisual()
        {
            // Created on first read by loading the visual description for the current ID. It is
            // not locked, and OnRefresh clears it so the next read loads again.
            if (m_Visual == null)
            {
                RTypicalPhaseVisual result = new RTypicalPhaseVisual();
                result.Load(ID);
                m_Visual = result;
            }
            return m_Visual;
        }

        [LoadedCollectionAttribute]
        public ITypicalPhaseBodyCollection Realizations
        {
            get
            {
                return GetRealizations();
            }
        }

        #endregion

        #region VirtMerge
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            // Scalar fields are copied only when the source is a typical phase. Merging any other
            // object touches only realizations, forms and dynamic properties below.
            RTypicalPhase sourcePhase = source as RTypicalPhase;
            if (sourcePhase != null)
            {
                this.Flags = sourcePhase.Flags;
                this.Name = sourcePhase.Name;
                this.Description = sourcePhase.Description;
                SetTypeID(sourcePhase.TypeID);
                this.ApplicationStateID = sourcePhase.ApplicationStateID;
                this.StrTypicalPhaseParams = sourcePhase.StrTypicalPhaseParams;
                this.Group = sourcePhase.Group;
                this.CommentState = sourcePhase.CommentState;
                this.Author = sourcePhase.Author;
            }

            // Every current realization is first marked deleted. Each source realization then
            // either revives the body with the same language and rollback kind (searching deleted
            // ones too) or becomes a new body. Afterwards the live realizations mirror the source,
            // and unmatched bodies stay marked deleted for VirtSave to remove. With a non-phase
            // source, all of them stay deleted.
            foreach (RTypicalPhaseBody b in Realizations)
                b.Deleted = true;
            if (sourcePhase != null)
            {
                RTypicalPhaseBodyList realizationsList = (RTypicalPhaseBodyList)Realizations;
                foreach (RTypicalPhaseBody sourceBody in sourcePhase.Realizations)
                {
                    RTypicalPhaseBody b = (RTypicalPhaseBody)realizationsList.FindBodyWithDeleted(sourceBody.Language, sourceBody.IsRollback);
                    if (b != null)
                        b.Deleted = false;
                    else
                    {
                        b = new RTypicalPhaseBody(this, true);
                        b.New = true;
                        realizationsList.Add(b);
                    }
                    b.Merge(sourceBody, mode);
                }
            }

            // Pairs each source form with the form of this phase that received its data. The
            // copied condition tree uses these pairs in RecoveryUsedObjects to refer to this
            // phase's forms instead of the source's.
            List<RecoveryObjectStruct> recoveryObjects = new List<RecoveryObjectStruct>();
            foreach (ITypicalPhaseForm form in Forms)
            {
                if(!form.IsDefault)
                {
                    RTypicalPhaseForm rForm = form as RTypicalPhaseForm;
                    if (sourcePhase != null)
                    {
                        // The default form is skipped. With a source phase, FullCopy merges every
                        // form, while ForUpdate merges only standard forms. A form with no
                        // same-named source form is marked deleted. Without a source, ForUpdate
                        // deletes the non-standard forms and keeps the standard ones.
                        if (mode == MergeMode.FullCopy || (rForm.IsStandard && mode == MergeMode.ForUpdate))
                        {
                            RTypicalPhaseForm sourceForm = (RTypicalPhaseForm)sourcePhase.Forms.FindByName(rForm.Name);
                            if (sourceForm != null)
                            {
                                rForm.Merge(sourceForm, mode);
                                recoveryObjects.Add(new RecoveryObjectStruct() { PrevObjectRef = sourceForm, NewObjectRef = rForm });
                            }
                            else
                                rForm.Deleted = true;
                        }
                    }
                    else
                    {
                        if (!rForm.IsStandard && mode == MergeMode.ForUpdate)
                            rForm.Deleted = true;
                    }
                }
            }


            if (sourcePhase != null)
            {
                // A second pass adds source forms that have no same-named form here yet, under the
                // same mode rule. Each one is merged into a new form of this phase and recorded
                // for recovery before being added.
                foreach (ITypicalPhaseForm Form in sourcePhase.Forms)
                {
                    if(!Form.IsDefault)
                    {
                        RTypicalPhaseForm rSourceForm = Form as RTypicalPhaseForm;
                        if (mode == MergeMode.FullCopy || (rSourceForm.IsStandard && mode == MergeMode.ForUpdate))
                        {
                            //форма могла и не удалиться после процесса выше
                            RTypicalPhaseForm rForm = (RTypicalPhaseForm)Forms.FindByName(rSourceForm.Name);
                            if (rForm == null)
                            {
                                rForm = new RTypicalPhaseForm(this, true);
                                rForm.New = true;
                                rForm.Merge(rSourceForm, mode);
                                recoveryObjects.Add(new RecoveryObjectStruct() { PrevObjectRef = rSourceForm, NewObjectRef = rForm });
                                Forms.Add(rForm);
                            }
                        }
                    }
                }

                // A tree that has an ID is marked deleted and kept in _oldConditionTree so
                // VirtSave can remove it. The stored ID is reset to 0.
                if (ConditionTreeID > 0) 
                {
                    ConditionTree.Deleted = true;
                    _oldConditionTree = ConditionTree;
                    ConditionTreeID = 0;
                }
                // The source's tree is assigned only when the source has one. Its references to
                // the source's forms are then redirected through recoveryObjects.
                if (sourcePhase.ConditionTreeID > 0)
                {
                    ConditionTree = sourcePhase.ConditionTree;
                    ((RConditionTree)(ConditionTree as RConditionTree)).RecoveryUsedObjects(recoveryObjects);
                }
            }

            // Dynamic properties are merged last, whatever the source type.
            MergeDynamicProperties(source, mode);
        }
        #endregion

        #region Load/Save

        protected override void VirtLoadFromXML(XmlNode node)
        {
            // The format is chosen by the root's ID attribute. Without it, properties, dynamic
            // attributes and parts are read directly. With it, OldLoadFromXml reads
            // attribute-style data and treats the phase as new.
            XmlAttribute attr = node.Attributes["ID"];
            if (attr == null)
            {
                LoadPropertiesFromXml(node, false);
                LoadFromXMLDynamicsAttributes(node);
                LoadParts(node);
            }
            else
                OldLoadFromXml(node, true);
        }

        /// <summary>
        /// Reads the child parts shared by both XML formats. Each part is appended to whatever the
        /// phase already holds; for an existing phase, reading Forms first loads its stored forms
        /// and the default form.
        /// </summary>
        private void LoadParts(XmlNode node)
        {
            // Реализации
            XmlNode realizationsNode = node.SelectSingleNode("Realizations");
            if (realizationsNode != null)
                LoadRealisation(realizationsNode);
            else
            {
                // Realizations may come from either a Realizations element or a
                // TypicalPhaseRealizationList element. The first one found is used.
                realizationsNode = node.SelectSingleNode("TypicalPhaseRealizationList");
                if (realizationsNode != null)
                    LoadRealisation(realizationsNode);
            }

            // Параметры
            XmlNode parametersNode = node.SelectSingleNode("Parameters");
            if (parametersNode != null)
            {
                foreach (XmlNode nodeRow in parametersNode.ChildNodes)
                {
                    RTypicalPhaseParameter row = new RTypicalPhaseParameter();
                    row.LoadFromXML(nodeRow);
                    // Each added parameter raises CollectionChanged on the parameter list, which
                    // rebuilds the available-variable list if it already exists.
                    PhaseParameters.Add(row);
                }
            }

            // Формы
            XmlNode formsNode = node.SelectSingleNode("Forms");
            if (formsNode != null)
            {
                foreach (XmlNode formNode in formsNode.ChildNodes)
                {
                    RTypicalPhaseForm form = new RTypicalPhaseForm(this, IsEditMode);
                    form.LoadFromXML(formNode);
                    Forms.Add(form);
                }
            }

            // FormSelectionConditionTree
            XmlNode conditionTreeRow = node.SelectSingleNode("FormSelectionConditionTree");
            // The tree is read only when the FormSelectionConditionTree element has non-blank
            // text. If that element exists but lacks an inner ConditionTree element, loading fails
            // with an exception.
            if (conditionTreeRow != null && !string.IsNullOrWhiteSpace(conditionTreeRow.InnerText))
            {
                XmlNode conditionTreeNode = conditionTreeRow.SelectSingleNode("ConditionTree");
                if (conditionTreeNode == null)
                    throw new Exception("в теге <FormSelectionConditionTree> не найден обязательный тег <ConditionTree>");

                // Reading ConditionTree creates the tree through the tree provider. It is null on
                // a read-mode phase with no stored tree ID, which would make this cast fail.
                RConditionTree conditionTree = (RConditionTree)ConditionTree;
                conditionTree.ForEdit = true;
                conditionTree.LoadFromXML(conditionTreeNode);
                // After loading, the tree is given the collections exposed through the
                // condition-builder interface. Those come from the tree provider, which was built
                // from this phase's variables, forms and functions. Both reset calls then run
                // against these new collections.
                conditionTree.AvailableObjects = ((IConditionBuilderDataProvider)this).AvailableObjects;
                conditionTree.AvailableVariables = ((IConditionBuilderDataProvider)this).AvailableVariables;
                conditionTree.AvailableFunctions = ((IConditionBuilderDataProvider)this).AvailableFunctions;
                conditionTree.ResetAvailableVariables();
                conditionTree.ResetAvailableObjects();
            }
        }

        private void LoadRealisation(XmlNode listNode)
        {
            // Each child element becomes one body in this phase's mode and is added to
            // Realizations. For an existing phase, that triggers the database load first.
            foreach (XmlNode realizationNode in listNode.ChildNodes)
            {
                RTypicalPhaseBody body = new RTypicalPhaseBody(this, IsEditMode);
                XmlNode languageAttr = realizationNode.SelectSingleNode("Language");
                if (languageAttr != null)
                {
                    // The XML node is rewritten in place, so "C#" becomes "CSharp" and "Gupta"
                    // becomes "Centura" before the body parses it. The body then sees the enum
                    // member names; the display names from LanguagesOfScripts are not parsed.
                    if (languageAttr.InnerText == "C#")
                        languageAttr.InnerText = "CSharp";
                    if (languageAttr.InnerText == "Gupta")
                        languageAttr.InnerText = "Centura";
                }
                body.LoadFromXML(realizationNode);
                Realizations.Add(body);
            }
        }

        private RTypicalPhaseBodyList GetRealizations()
        {
            RTypicalPhaseBodyList result = m_Realizations;
            // Double-checked locking on SyncObject. A new phase gets an empty list without
            // touching the database, and an existing phase reads its bodies through the
            // realization load service.
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_Realizations;
                    if (result == null)
                    {
                        result = new RTypicalPhaseBodyList();
                        if (!New)
                        {
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                RLoadTypicalPhaseRealizationsService service = new RLoadTypicalPhaseRealizationsService(ID);
                                using (IRDataReader reader = service.GetDataReader(provider))
                                {
                                    while (reader.Read())
                                    {
                                        RTypicalPhaseBody body = new RTypicalPhaseBody(this, IsEditMode);
                                        body.Load(reader);
                                        result.Add(body);
                                    }
                                }
                            }
                        }

                        // The list must be stored before the defaults are marked.
                        // GetDefaultExecuteRealization reads Realizations, and with the field
                        // still null that call would re-enter this method and recurse.
                        m_Realizations = result;

                        // Only in edit mode, the highest-priority live execute body and the
                        // highest-priority live rollback body are flagged as default. VirtSave
                        // later sends their scripts with the phase record.
                        if (IsEditMode)
                        {
                            RTypicalPhaseBody defaultRealization = GetDefaultExecuteRealization();

                            if (defaultRealization != null)
                                defaultRealization.IsDefault = true;

                            defaultRealization = GetDefaultRollbackRealization();

                            if (defaultRealization != null)
                                defaultRealization.IsDefault = true;
                        }
                    }
                }
            }
            return result;
        }

        [LoadedCollectionAttribute]
        public ITypicalPhaseFormCollection Forms
        {
            // Includes the default form appended by GetForms. The explicit ITypicalPhase.Forms
            // below leaves it out.
            get { return GetForms(); }
        }

        /// <summary>
        /// Формы этапа без формы по умолчанию
        /// </summary>
        ITypicalPhaseFormCollection ITypicalPhase.Forms
        {
            get
            {
                // Each call returns a new collection. The source is copied into a list first, and
                // only non-default forms are added.
                RTypicalPhaseFormCollection result = new RTypicalPhaseFormCollection();
                List<ITypicalPhaseForm> forms = new List<ITypicalPhaseForm>(Forms);//визарды просят копию
                foreach (ITypicalPhaseForm form in forms)
                    if (!form.IsDefault)
                        result.Add(form);
                return result;
            }
        }

        private RTypicalPhaseFormCollection GetForms()
        {
            RTypicalPhaseFormCollection result = m_Forms;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_Forms;
                    if (result == null)
                    {
                        result = new RTypicalPhaseFormCollection();
                        // Stored forms are read from the database for existing phases only,
                        // ordered by name, with the phase ID bound as a parameter.
                        if (!New)
                        {
                            string sql = "select P20OBID, P20PRNM, P20PHTP, P20FLAG, P20COMM, P20INFO from P20 where P20PHTP = :nPHTP order by P20PRNM";
                            RBaseCommand comm = new RBaseCommand(sql);
                            comm.Parameters.Add("nPHTP", ID);
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                using (IRDataReader reader = provider.ExecuteReader(comm.SQL, comm.Parameters))
                                {
                                    while (reader.Read())
                                    {
                                        RTypicalPhaseForm form = new RTypicalPhaseForm(this, IsEditMode);
                                        form.Load(reader);
                                        result.Add(form);
                                    }
                                }
                            }
                        }
                        // The default form is always appended after the loaded forms, so it comes
                        // last even for a new phase. The change handler is subscribed after that,
                        // so forms added later reach m_AvailableObjects.
                        RTypicalPhaseFormDefault defaultForm = new RTypicalPhaseFormDefault(this);
                        result.Add(defaultForm);
                        result.CollectionChanged += FormsCollectionChanged;
                        m_Forms = result;
                    }
                }
            }
            return result;
        }

        private void FormsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are forwarded, and only once the available-object list exists.
            // Removed forms stay in that list.
            if (m_AvailableObjects != null && e.Action == NotifyCollectionChangedAction.Add)
                foreach (IObject newObj in e.NewItems)
                    m_AvailableObjects.Add((IBDObjectReference)newObj);
        }

        private int GetLanguagePrioritet(LanguagesOfScript language)
        {
            // Ranks C#, PhpScript, Centura and PL/SQL explicitly; any other language falls back to
            // its enum integer value. The rank order is Centura 4, C# 3, PhpScript 2, PL/SQL 1.
            int result = (int)language;
            switch (language)
            {
                case LanguagesOfScript.PLSQL: { result = 1; break; }
                case LanguagesOfScript.CSharp: { result = 3; break; }
                case LanguagesOfScript.PhpScript: { result = 2; break; }
                case LanguagesOfScript.Centura: { result = 4; break; }
                default: { break; }
            }

            return result;
        }

        internal RTypicalPhaseBody GetDefaultExecuteRealization()
        {
            RTypicalPhaseBody result = null;
            // Starts at 0 with a strict greater-than test. A language ranked 0 or lower is never
            // chosen, and on equal ranks the first body in list order wins. For example, live
            // PL/SQL and C# execute bodies give C# (3 beats 1).
            int oldPrioritet = 0;
            foreach (RTypicalPhaseBody current in Realizations)
            {
                if (!current.Deleted && !current.IsRollback)
                {
                    var prior = GetLanguagePrioritet(current.Language);
                    if (prior > oldPrioritet)
                    {
                        result = current;
                        oldPrioritet = prior;
                    }
                }
            }
            return result;
        }

        internal RTypicalPhaseBody GetDefaultRollbackRealization()
        {
            RTypicalPhaseBody result = null;
            // Same selection as the execute case, restricted to non-deleted rollback bodies.
            // Returns null when there are none.
            int oldPrioritet = 0;
            foreach (RTypicalPhaseBody current in Realizations)
            {
                if (!current.Deleted && current.IsRollback)
                {
                    var prior = GetLanguagePrioritet(current.Language);
                    if (prior > oldPrioritet)
                    {
                        result = current;
                        oldPrioritet = prior;
                    }
                }
            }
            return result;
        }

        [LoadedCollectionAttribute]
        public IList<ITypicalPhaseParameter> PhaseParameters
        {
            get
            {
                // CheckLoad first, so for an existing phase the list holds the parameters
                // tokenized from the loaded record.
                CheckLoad();
                return m_phaseParameters;
            }
        }

        protected override void VirtLoad(IRSaveProvider provider)
        {
            RLoadTypicalPhaseService s = new RLoadTypicalPhaseService(ID);
            // A missing record is not treated as an error. The phase is marked invalid and a
            // not-found exception is only written to the protocol, so callers continue with an
            // unloaded object.
            using (IDataReader reader = s.GetDataReader(provider))
                if (reader.Read())
                {
                    IsInvalid = false;
                    this.Load(reader);
                }
                else
                {
                    IsInvalid = true;
                    REnvironment.Current.Protocol.PutExceptionMessage(new RTypicalPhaseNotFoundException(ID));
                }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            // Fields are assigned through their property setters, so string fields are normalised
            // and StrTypicalPhaseParams rebuilds the parameter list. Database nulls become empty
            // strings, and Group and Author are interned so that equal values share one instance.
            SetID(Convert.ToDecimal(reader["T12PHTP"]));
            Name = Convert.ToString(reader["T12PHNM"]);
            Flags = (PhaseFlags)Convert.ToInt32(reader["T12PHTG"]);
            ApplicationStateID = Convert.ToInt32(reader["T12SCDE"]);

            object v = reader["T12PHPM"];            
            StrTypicalPhaseParams = v == DBNull.Value ? string.Empty : Convert.ToString(v);
            v = reader["T12PGRD"];
            Group = v == DBNull.Value ? string.Empty : string.Intern(Convert.ToString(v));

            v = reader["T12PHDS"];
            Description = (v == DBNull.Value) ? string.Empty : Convert.ToString(v);
            v = reader["T12SCOM"];
            CommentState = (v == DBNull.Value) ? string.Empty : Convert.ToString(v);
            v = reader["T12PHAU"];
            Author = v == DBNull.Value ? string.Empty : string.Intern(Convert.ToString(v));
            v = reader["T12PHAD"];
            // A null date leaves LastDate as it was instead of clearing it.
            if (v != DBNull.Value)
                LastDate = Convert.ToDateTime(v);

            v = reader["T12TREE"];
            // A null tree column means no tree, recorded as 0. GetConditionTree then creates a new
            // tree only in edit mode.
            if (v == DBNull.Value)
                ConditionTreeID = 0;
            else
                ConditionTreeID = Convert.ToInt64(v);

            // SetDinProp runs on the loaded values only in edit mode.
            if (IsEditMode)
                SavedPropColl.SetDinProp(this);
        }
        #endregion
                
        #region Object Need To Save
        [XmlIgnore]
        public override bool IsObjectNeedToSave
        {
            get
            {
                // Checks this phase's own fields first, then any loaded realizations, then the
                // forms' Changed flag, then a built tree, stopping at the first that needs saving.
                // Parts never loaded are not considered. An invalid phase reports false even if
                // something changed.
                bool result = base.IsObjectNeedToSave;
                if (!result && m_Realizations != null)
                {
                    foreach (RTypicalPhaseBody body in Realizations)
                    {
                        result = body.IsObjectNeedToSave;
                        if (result)
                            break;
                    }
                }
                if (!result && m_Forms != null)
                    result = m_Forms.Changed;

                if (!result && m_ConditionTree != null)
                {
                    result = m_ConditionTree.IsObjectNeedToSave;
                }

                if (result && IsInvalid)
                    result = false;

                return result;
            }
        }

        public override bool NeedToSave
        {
            get
            {
                // Extends the base check with the condition tree, when one has been built.
                bool result = base.NeedToSave;

                if (!result && m_ConditionTree != null)
                    result = m_ConditionTree.NeedToSave;

                return result;
            }
        }
        #endregion


        protected override void VirtDelete(IRSaveProvider provider)
        {
            // The phase-specific delete service runs before the base delete, with the phase's ID
            // passed to it.
            RTypicalPhaseDeleteService service = new RTypicalPhaseDeleteService()
            {
                TypicalPhaseID = ID
            };
            service.Execute(provider);
            base.VirtDelete(provider);
        }

        /// <summary>
        /// Состояние выполнения этапа
        /// </summary>
        internal IScriptState ScriptState { get; set; }

        protected override IErrorCollection VirtValidateBeforeDeleting(IRSaveProvider provider)
        {
            // Errors reported by the check service are added to the base errors. An empty error
            // string adds nothing.
            IErrorCollection result = base.VirtValidateBeforeDeleting(provider);

            RTypicalPhaseCheckToDeleteService service = new RTypicalPhaseCheckToDeleteService(this.ID);
            service.Execute(provider);

            if (!string.IsNullOrEmpty(service.Errors))
                result.AddRange(new RErrorCollection(service.Errors, service.ErrorParameters));

            return result;
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection result = base.VirtValidateBeforeSaving(provider);
            if (m_Forms != null)
            {
                // Names are compared case-insensitively among non-deleted forms. For example,
                // "Main" and "MAIN" produce one error for the second name. Forms that were never
                // loaded are not checked.
                HashSet<string> names = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                foreach (IObject obj in m_Forms)
                    if (!obj.Deleted && !names.Add(obj.Name))
                        result.Add(new RError("TEXT", string.Format("Имя формы {0} определено более одного раза", obj.Name)));
            }

            // Only a saved, changed phase whose serialized parameters differ from the loaded ones
            // gets this warning; it does not block saving.
            if (!New && Changed && OldStrTypicalPhaseParams != StrTypicalPhaseParams)
                result.Add(new RWarning("TEXT", "Изменено описание параметров этапа" + "\nВозможно некорректное вычисление значений параметров этапа при выполнении операции"));

            return result;
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            bool isSaveComand = true;
            string strForwardProgramStd = string.Empty;
            string strBackwardProgramStd = string.Empty;
            // Snapshot of the realizations as they were before saving, if they were already
            // loaded. The two default bodies are removed from it and deleted through their own
            // Delete calls. Their scripts are sent to the save service as ForwardScript and
            // RollbackScript instead.
            List<ITypicalPhaseBody> oldBodies = new List<ITypicalPhaseBody>();
            if (m_Realizations != null)
            {
                oldBodies.AddRange(m_Realizations);
            }
            // This call loads the realizations if they were not loaded yet. Those bodies are not
            // in oldBodies, so among them only the two defaults are handled on this save.
            RTypicalPhaseBody body = GetDefaultExecuteRealization();
            if (body != null)
            {
                strForwardProgramStd = body.CompatibleScript;
                oldBodies.Remove(body);
                body.Delete(provider);
                isSaveComand = true;
            }
            body = GetDefaultRollbackRealization();
            if (body != null)
            {
                strBackwardProgramStd = body.CompatibleScript;
                oldBodies.Remove(body);
                body.Delete(provider);
                isSaveComand = true;
            }

            // The history entry is added only when the phase or one of its loaded parts actually
            // changed.
            if (this.IsObjectNeedToSave)
                provider.HistoryObjects.Add(this);


            // при сохранении типовой операции очищаем кеш с типовыми этапами
            provider.ResetCache("EVENT10");

            if (_oldConditionTree != null)
            {
                // The replaced tree from VirtMerge is deleted first, with its save flag cleared
                // beforehand.
                _oldConditionTree.IsSaveAlreadyCalled = false;
                _oldConditionTree.Delete(provider);
            }
            //сохраняем дерево выбора форм
            IConditionTree ct = m_ConditionTree;
            if (ct != null)
            {
                // A tree that is neither loaded nor new is loaded before IsEmpty is tested. An
                // empty tree is deleted and ct set to null, so it is not saved later and the
                // clean-up branch at the end clears the phase's reference.
                if (!ct.IsLoaded && !ct.New)
                    ct.Load(provider);
                if (ct.IsEmpty)
                {
                    ct.Delete(provider);
                    ct = null;
                }
            }

            RTypicalPhaseSaveService service = new RTypicalPhaseSaveService();
            service.TypicalPhaseID = ID;
            service.IsNew = New;
            service.IsStandard = IsStandard;
            service.Flags = (int)Flags;
            service.State = ApplicationStateID;
            service.ModifiedDate = this.LastDate;
            service.Name = Name;
            service.GroupName = Group;
            service.Author = this.Author;
            service.Description = this.Description;
            // A blank or whitespace-only description is sent as null rather than an empty string.
            if (string.IsNullOrWhiteSpace(service.Description))
                service.Description = null;
            service.Comment = CommentState;
            service.SerializedParameters = this.StrTypicalPhaseParams;
            service.ForwardScript = strForwardProgramStd;
            service.RollbackScript = strBackwardProgramStd;
            // This is the tree ID as it stands now. A new tree may not have an ID yet, so the
            // second save-service call after the tree is saved writes the final value.
            service.ConditionTreeID = ConditionTreeID;
            if (isSaveComand || New || Changed)
            {
                service.Execute(provider);
                // A new phase takes the ID assigned by the save service. Forms, realizations and
                // the tree saved below all use that ID.
                if (New)
                    SetID(service.TypicalPhaseID);
            }

            // Bodies marked deleted, for example by VirtMerge, are removed before the remaining
            // ones are saved.
            foreach (RTypicalPhaseBody rb in oldBodies)
                if (rb.Deleted)
                    rb.Delete(provider);

            foreach (RTypicalPhaseBody rb in oldBodies)
                if (!rb.Deleted)
                    rb.Save(provider);

            if (m_Forms != null)
                ((ObservableCollectionWithViewFactory<ITypicalPhaseForm>)m_Forms).Save(provider);

            // The base save runs after the phase record, bodies and forms have been written.
            base.VirtSave(provider);

            // The tree is saved only after the phase has its final ID, because its name includes
            // that ID. The save service is then run again as an update to store the tree's ID, or
            // 0 when the tree ended up deleted.
            if (ct != null)
            {
                RConditionTree conditionTree = ct as RConditionTree;
                conditionTree.Name = "Дерево выбора формы для этапа (" + Convert.ToInt64(this.ID) + "): " + Name;
                conditionTree.Owner = this;
                ct.Save(provider);
                service.TypicalPhaseID = ID;
                service.IsNew = false;
                if (!ct.Deleted)
                    service.ConditionTreeID = ConditionTreeID;
                else
                    service.ConditionTreeID = 0;
                service.Execute(provider);
            }
            // When the tree was emptied and deleted above but the record still points at a tree,
            // one more update sets the reference to 0.
            if (ct == null && m_ConditionTree != null && service.ConditionTreeID > 0)
            {
                service.TypicalPhaseID = ID;
                service.ConditionTreeID = 0;
                service.Execute(provider);
            }
        }

        protected override void VirtFullLoad()
        {
            // Forces every lazily built part to load: realizations, forms and, if present, the
            // condition tree.
            base.VirtFullLoad();
            GetRealizations();
            GetForms();
            IConditionTree td = this.ConditionTree;
            if (td != null)
                (td as RBaseObject).CheckLoad();//грузим дерево
        }

        protected override void VirtCreateNewAsCopy()
        {
            // A tree that already exists is marked new so that saving the copy treats it as a new
            // tree.
            base.VirtCreateNewAsCopy();
            IConditionTree td = this.ConditionTree;
            if (td != null)
                td.New = true;
        }

        #region ConditionTree
        [RSavedProperty("T12TREE")]
        [XmlIgnore]
        internal long ConditionTreeID
        {
            get
            {
                // A live tree that is non-empty and not deleted supplies its own ID. This also
                // covers a tree assigned by VirtMerge whose ID differs from the stored one.
                // Otherwise the stored value is returned.
                CheckLoad();
                var value = this.m_ConditionTree;
                if (value == null || value.IsEmpty || value.Deleted)
                    return m_nConditionTreeID;
                else
                    return (long)value.ID;
            }
            private set
            {
                m_nConditionTreeID = value;
            }
        }

        private IConditionBuilderDataProvider m_TreeProvider;

        private IConditionBuilderDataProvider GetTreeProvider()
        {
            // Built once under SyncObject and cleared by OnRefresh. It receives the current tree
            // ID, this phase's available variables and objects (its forms), and an empty function
            // list. MinObjectCount is 0 and MaxObjectCount is null.
            IConditionBuilderDataProvider result = m_TreeProvider;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_TreeProvider;
                    if (result == null)
                    {
                        result = new RTreeProvider(string.Empty, ConditionTreeID, AvailableVariables, AvailableObjects, AvailableFunctions, RDomainPull.ObjectDomain, false) { MinObjectCount = 0, MaxObjectCount = null };
                        m_TreeProvider = result;
                    }
                }
            }
            return result;
        }

        private IConditionBuilderDataProvider ConditionTreeProvider
        {
            get
            {
                return GetTreeProvider();
            }
        }

        private IConditionTree GetConditionTree()
        {
            // Double-checked locking. With a stored or live tree ID, the provider's tree is used
            // and marked new if the phase is new, as after a copy. Without an ID, a new tree is
            // created only in edit mode. In read mode the result stays null, so the next call
            // tries again.
            IConditionTree result = m_ConditionTree;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_ConditionTree;
                    if (result == null)
                    {
                        IConditionBuilderDataProvider provider = ConditionTreeProvider;
                        if (provider != null)
                        {
                            if (ConditionTreeID != 0)
                            {
                                result = provider.ConditionTree;
                                if (New)
                                    result.New = New;
                            }
                            else if (IsEditMode)
                            {
                                result = provider.ConditionTree;
                                result.New = true;
                                result.IsStandard = IsStandard;
                            }
                            m_ConditionTree = result;
                        }
                    }
                }
            }
            return result;
        }

        public IConditionTree ConditionTree
        {
            get
            {
                return GetConditionTree();
            }
            internal set
            {
                // Replaces the tree without changing the stored ID. ConditionTreeID then reports
                // the new tree's own ID when it is non-empty and not deleted.
                m_ConditionTree = value;
                NotifyPropertyChanged(() => ConditionTree);
            }
        }

        IConditionTree IConditionBuilderDataProvider.ConditionTree
        {
            get { return ConditionTree; }
        }

        private ICollection<IFunctionDescription> AvailableFunctions
        {
            // Always a new, empty list: phases offer no functions to their condition tree.
            get { return new List<IFunctionDescription>(); }
        }

        ICollection<IFunctionDescription> IConditionBuilderDataProvider.AvailableFunctions
        {
            // This member and the other explicit condition-builder members forward to the tree
            // provider, so the builder sees the provider's collections. They fall back to null, 0
            // or null when no provider exists.
            get
            {
                ICollection<IFunctionDescription> result = null;
                var provider = ConditionTreeProvider;
                if (provider != null)
                    result = provider.AvailableFunctions;
                return result;
            }
        }

        /// <summary>
        /// The values 1 to 6 become the IDs of the fixed execution variables below. Input
        /// parameters get their IDs from the parameter name's hash code instead.
        /// </summary>
        private enum GlobalAvailableVariableID
        {
            OPTP = 1,
            EMID = 2,
            OFID = 3,
            OWID = 4,
            REALIZATION = 5,
            OPID = 6
        }

        private static ICollection<IVariableDescription> GlobalAvailableVariables
        {
            get
            {
                // Each call returns a new list holding the same cached description instances, with
                // OPID first. GroupName is written onto those shared instances every time.
                List<IVariableDescription> result = new List<IVariableDescription>();
                result.Add(VariableDescription_OPID);
                result.Add(VariableDescription_OPTP);
                result.Add(VariableDescription_EMID);
                result.Add(VariableDescription_OFID);
                result.Add(VariableDescription_OWID);
                result.Add(VariableDescription_REALIZATION);
                foreach (QUARATOR.Core.Metadata.Domain.NamedValueDescription varDescr in result)
                    varDescr.GroupName = "Выполнение этапа";
                return result;
            }
        }

        private static VariableDescription g_VariableDescription_OPID;

        public static IVariableDescription VariableDescription_OPID
        {
            get
            {
                // Created on first read without a lock and cached in the static field. Its
                // Description is a copy of its Name, and its values use the number domain. The
                // next four properties follow the same pattern with their own ID and name.
                if (g_VariableDescription_OPID == null)
                {
                    g_VariableDescription_OPID = new VariableDescription();
                    g_VariableDescription_OPID.SetID((Decimal)GlobalAvailableVariableID.OPID);
                    g_VariableDescription_OPID.Name = "Идентификатор операции";
                    g_VariableDescription_OPID.Description = g_VariableDescription_OPID.Name;
                    g_VariableDescription_OPID.Domain = RDomainPull.NumberDomain;
                }
                return g_VariableDescription_OPID;
            }
        }

        private static VariableDescription g_VariableDescription_OPTP;

        public static IVariableDescription VariableDescription_OPTP
        {
            get
            {
                if (g_VariableDescription_OPTP == null)
                {
                    g_VariableDescription_OPTP = new VariableDescription();
                    g_VariableDescription_OPTP.SetID((Decimal)GlobalAvailableVariableID.OPTP);
                    g_VariableDescription_OPTP.Name = "Идентификатор типовой операции";
                    g_VariableDescription_OPTP.Description = g_VariableDescription_OPTP.Name;
                    g_VariableDescription_OPTP.Domain = RDomainPull.NumberDomain;
                }
                return g_VariableDescription_OPTP;
            }
        }


        private static VariableDescription g_VariableDescription_EMID;

        public static IVariableDescription VariableDescription_EMID
        {
            get
            {
                if (g_VariableDescription_EMID == null)
                {
                    g_VariableDescription_EMID = new VariableDescription();
                    g_VariableDescription_EMID.SetID((Decimal)GlobalAvailableVariableID.EMID);
                    g_VariableDescription_EMID.Name = "Идентификатор операциониста";
                    g_VariableDescription_EMID.Description = g_VariableDescription_EMID.Name;
                    g_VariableDescription_EMID.Domain = RDomainPull.NumberDomain;
                }
                return g_VariableDescription_EMID;
            }
        }
        private static VariableDescription g_VariableDescription_OFID;

        public static IVariableDescription VariableDescription_OFID
        {
            get
            {
                if (g_VariableDescription_OFID == null)
                {
                    g_VariableDescription_OFID = new VariableDescription();
                    g_VariableDescription_OFID.SetID((Decimal)GlobalAvailableVariableID.OFID);
                    g_VariableDescription_OFID.Name = "Идентификатор рабочего места";
                    g_VariableDescription_OFID.Description = g_VariableDescription_OFID.Name;
                    g_VariableDescription_OFID.Domain = RDomainPull.NumberDomain;
                }
                return g_VariableDescription_OFID;
            }
        }

        private static VariableDescription g_VariableDescription_OWID;

        public static IVariableDescription VariableDescription_OWID
        {
            get
            {
                if (g_VariableDescription_OWID == null)
                {
                    g_VariableDescription_OWID = new VariableDescription();
                    g_VariableDescription_OWID.SetID((Decimal)GlobalAvailableVariableID.OWID);
                    g_VariableDescription_OWID.Name = "Идентификатор подразделения";
                    g_VariableDescription_OWID.Description = g_VariableDescription_OWID.Name;
                    g_VariableDescription_OWID.Domain = RDomainPull.NumberDomain;
                }
                return g_VariableDescription_OWID;
            }
        }

        private static VariableDescription g_VariableDescription_REALIZATION;
        public static IVariableDescription VariableDescription_REALIZATION
        {
            get
            {
                if (g_VariableDescription_REALIZATION == null)
                {
                    // Same lazy pattern as the other fixed variables, but its domain is built from
                    // the LanguagesOfScript enum rather than the number domain.
                    g_VariableDescription_REALIZATION = new VariableDescription();
                    g_VariableDescription_REALIZATION.SetID((Decimal)GlobalAvailableVariableID.REALIZATION);
                    g_VariableDescription_REALIZATION.Name = "Реализация";
                    g_VariableDescription_REALIZATION.Description = g_VariableDescription_REALIZATION.Name;
                    g_VariableDescription_REALIZATION.Domain = RDomainPull.GetDomain<LanguagesOfScript>();
                }
                return g_VariableDescription_REALIZATION;
            }
        }



        private void RefreshAvailableVariables(List<IVariableDescription> result)
        {
            // The list is cleared and refilled in place, so a tree provider already holding this
            // list sees the change. The fixed execution variables come first. Each input parameter
            // then adds one variable; output-only parameters are skipped.
            if (result != null)
            {
                result.Clear();
                result.AddRange(GlobalAvailableVariables);
                foreach (ITypicalPhaseParameter phaseParameter in PhaseParameters)
                {
                    if (phaseParameter.IsInput)
                    {
                        VariableDescription par = new VariableDescription();
                        par.SetID(phaseParameter.Name.GetHashCode());
                        par.Name = phaseParameter.Name;
                        par.Description = phaseParameter.Name;
                        par.GroupName = "Параметры этапа";
                        // Maps the parameter type to a value domain, falling back to the string
                        // domain for any other type. For example, an input parameter of type
                        // Number becomes a variable of the same name in the number domain.
                        switch (phaseParameter.Type)
                        {
                            case TypeOfParameter.Boolean:
                                par.Domain = RDomainPull.BooleanDomain;
                                break;
                            case TypeOfParameter.DateTime:
                                par.Domain = RDomainPull.DateDomain;
                                break;
                            case TypeOfParameter.Number:
                                par.Domain = RDomainPull.NumberDomain;
                                break;
                            default:
                                //по умолчанию строку                                
                                par.Domain = RDomainPull.StringDomain;
                                break;
                        }

                        result.Add(par);
                    }
                }
            }
        }

        private ICollection<IVariableDescription> AvailableVariables
        {
            get
            {
                // Built once under SyncObject. It is filled before being stored, so
                // PhaseParameters_CollectionChanged refreshes only a list that already exists.
                List<IVariableDescription> result = m_AvailableVariables;
                if (result == null)
                {
                    lock (SyncObject)
                    {
                        if (m_AvailableVariables == null)
                        {
                            result = new List<IVariableDescription>();
                            RefreshAvailableVariables(result);
                            m_AvailableVariables = result;
                        }
                    }
                }
                return result;
            }
        }

        ICollection<IVariableDescription> IConditionBuilderDataProvider.AvailableVariables
        {
            get
            {
                ICollection<IVariableDescription> result = null;
                var provider = ConditionTreeProvider;
                if (provider != null)
                    result = provider.AvailableVariables;
                return result;
            }
        }

        private ICollection<IBDObjectReference> AvailableObjects
        {
            get
            {
                ObservableCollection<IBDObjectReference> result = m_AvailableObjects;
                if (result == null)
                {
                    lock (SyncObject)
                    {
                        result = m_AvailableObjects;
                        if (result == null)
                        {
                            // Starts as a copy of Forms, including the default form. Later
                            // additions to Forms are appended by FormsCollectionChanged.
                            result = new ObservableCollection<IBDObjectReference>(Forms);
                            m_AvailableObjects = result;
                        }
                    }
                }
                return result;
            }
        }

        ICollection<IBDObjectReference> IConditionBuilderDataProvider.AvailableObjects
        {
            get
            {
                ICollection<IBDObjectReference> result = null;
                var provider = ConditionTreeProvider;
                if (provider != null)
                    result = provider.AvailableObjects;
                return result;
            }
        }

        int IConditionBuilderDataProvider.MinObjectCount
        {
            get
            {
                int result = 0;
                var provider = ConditionTreeProvider;
                if (provider != null)
                    result = provider.MinObjectCount;
                return result;
            }
        }

        int? IConditionBuilderDataProvider.MaxObjectCount
        {
            get
            {
                int? result = null;
                var provider = ConditionTreeProvider;
                if (provider != null)
                    result = provider.MaxObjectCount;
                return result;
            }
        }


        #endregion

        #region IXmlSerialaze члены
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            // The parent may be the document itself, in which case OwnerDocument is null. The XML
            // string is parsed under a temporary root element, and its first child is then moved
            // under the parent and returned.
            XmlDocument doc = parent.OwnerDocument ?? parent as XmlDocument;
            XmlElement fragment = doc.CreateElement("root");
            fragment.InnerXml = GetXmlString();
            XmlNode fragmentNode = fragment.FirstChild;
            parent.AppendChild(fragmentNode);
            return fragmentNode;
        }
        #endregion

        public string GetXmlString()
        {
            // Builds the XML from the phase ID through the TypicalPhaseXml service rather than
            // from the in-memory fields.
            return Service.TypicalPhaseXml.PhaseToXmlOb(this.ID, true).Content;
        }

        protected override ICompareResult VirtCompare(IComparableObject obj)
        {
            // The base comparison skips LastDate and ConditionTreeID. Trees are compared
            // separately below, only when either phase has a tree ID.
            RCompareResalt compareResult = VirtCompare(obj, 
                new List<string>(){"LastDate", "ConditionTreeID" }) as RCompareResalt;
            //тут будем сравнивать только логику типовой операции
            RTypicalPhase fObj = obj as RTypicalPhase;
            if (fObj != null)
            {
                if ( ConditionTreeID != 0 || fObj.ConditionTreeID != 0)
                {
                    //сравнение дерева условий                    
                    RConditionTree thisct = ConditionTree as RConditionTree;
                    RConditionTree objct = fObj.ConditionTree as RConditionTree;
                    if(thisct == null && objct == null)
                        return compareResult;
                    if (thisct != null && objct != null)
                    {
                        // Two empty trees count as equal. Otherwise the result of comparing the
                        // trees is added, wrapped in a ConditionTree entry, only when they differ.
                        if (objct.IsEmpty && thisct.IsEmpty)
                            return compareResult;

                        RCompareResalt temp = ConditionTree.Compare(fObj.ConditionTree) as RCompareResalt;
                        if (!temp.AreEqual)
                        {
                            RCompareResalt cr = new RCompareResalt("ConditionTree", thisct, objct, null) { DifList = { temp } };
                            compareResult.DifList.Add(cr);
                        }
                    }
                    else if (thisct == null && (objct != null || !objct.IsEmpty)
                        || (thisct != null || !thisct.IsEmpty) && objct == null)
                    {
                        RCompareResultBase cr = new RCompareResalt("ConditionTree", thisct, objct, "дерево");
                        compareResult.DifList.Add(cr);
                    }
                }
            }

            return compareResult;
        }
    }
}
