using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq; // для SingleOrDefault
using System.Data;

using QUARATOR.Unity.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Core.Localization.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Localization.Internal.BizLogic;
using System.Linq.Expressions;
using System.Text;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Состояние
    /// </summary>
    [RSavedClassPropertyAttribute("P04NAME", "Name")]
    internal class RState
        : RMetadataObject, IState, IConditionBuilderDataProvider
    {
        #region Ключи контейнера зарегистрированных данных

        /// <summary>
        /// These keys are used only for their identity, as slots in the base class's field
        /// container.
        /// </summary>
        private static readonly object KEY_STATECONTEXTMENUES = new object();
        private static readonly object KEY_TRANSITIONS = new object();
        private static readonly object KEY_CONTEXTMENUCONDITIONTREEID = new object();
        private static readonly object KEY_CONTEXTMENUCONDITIONTREE = new object();
        private static readonly object KEY_SOURCESTATEFORCONTEXTMENUCONDITIONTREE = new object();
        private static readonly object KEY_BASESTATE = new object();
        private static readonly object KEY_STATECONTEXTMENUCONDITIONBUILDERDATAPROVIDERHELPER = new object();
        private static readonly object KEY_SYSTEMNAME = new object();

        #endregion Ключи контейнера зарегистрированных данных

        #region Реализация IConditionBuilderDataProvider

        /// <summary>
        /// Хранимый поставщик данных средства конструирования выражений
        /// </summary>
        private IConditionBuilderDataProvider m_StateContextMenuConditionBuilderDataProviderHelper
        {
            get { return GetField<IConditionBuilderDataProvider>(KEY_STATECONTEXTMENUCONDITIONBUILDERDATAPROVIDERHELPER); }
            set { SetField(KEY_STATECONTEXTMENUCONDITIONBUILDERDATAPROVIDERHELPER, value); }
        }

        /// <summary>
        /// Поставщик данных средства конструирования выражений - <see cref="StateContextMenuConditionBuilderDataProviderHelper"/>
        /// </summary>
        private IConditionBuilderDataProvider StateContextMenuConditionBuilderDataProviderHelper
        {
            get
            {
                // The helper is created on first use and bound to this state; every condition
                // builder member below goes through the same instance.
                if (m_StateContextMenuConditionBuilderDataProviderHelper == null)
                {
                    m_StateContextMenuConditionBuilderDataProviderHelper = new StateContextMenuConditionBuilderDataProviderHelper(this);
                }
                return m_StateContextMenuConditionBuilderDataProviderHelper;
            }
        }

        /// <summary>
        /// Условия, созданные в конструкторе условий
        /// </summary>
        IConditionTree IConditionBuilderDataProvider.ConditionTree
        {
            get { return StateContextMenuConditionBuilderDataProviderHelper.ConditionTree; }
        }

        /// <summary>
        /// Функции и поставщики данных, доступные для условий
        /// </summary>
        System.Collections.Generic.ICollection<IFunctionDescription> IConditionBuilderDataProvider.AvailableFunctions
        {
            get { return StateContextMenuConditionBuilderDataProviderHelper.AvailableFunctions; }
        }

        /// <summary>
        /// Поставщики данных для доступа к контекстам объектов, обрабатываемых условиями
        /// </summary>
        System.Collections.Generic.ICollection<IVariableDescription> IConditionBuilderDataProvider.AvailableVariables
        {
            get { return StateContextMenuConditionBuilderDataProviderHelper.AvailableVariables; }
        }

        /// <summary>
        /// Список объектов, доступных для автостандартного режима
        /// </summary>
        System.Collections.Generic.ICollection<IBDObjectReference> IConditionBuilderDataProvider.AvailableObjects
        {
            get { return StateContextMenuConditionBuilderDataProviderHelper.AvailableObjects; }
        }

        /// <summary>
        /// Минимальное количество объектов для автостандартного режима
        /// </summary>
        Int32 IConditionBuilderDataProvider.MinObjectCount
        {
            get { return StateContextMenuConditionBuilderDataProviderHelper.MinObjectCount; }
        }

        /// <summary>
        /// Максимальное количество объектов для автостандартного режима
        /// </summary>
        Int32? IConditionBuilderDataProvider.MaxObjectCount
        {
            get { return StateContextMenuConditionBuilderDataProviderHelper.MaxObjectCount; }
        }

        #endregion Реализация IConditionBuilderDataProvider

        #region Новый код
        // код по управлению условиями диалога

        #region Условия меню контекстного состояния
        // методы управления условиями, которые определяют, какое меню состояния видно пользователю

        private bool m_bResolvingLinkedConditionTree;

        /// <summary>
        /// Получить <see cref="IConditionTree">дерево условий</see>, используемое состояниями
        /// для управления видимостью меню состояния объекта
        /// </summary>
        /// <returns>дерево условий, управляющее видимостью меню состояния объекта</returns>
        private IConditionTree GetContextMenuConditionTree()
        {
            IConditionTree ct = null;

            // In link mode no local tree is created or loaded; the source state's tree is
            // returned, or null when there is no source.
            if (IsUseLinkToContextMenuConditionTree)
            {
                IState refSourceState = this.SourceStateForContextMenuConditionTree;
                if ((refSourceState != Empty) && (!m_bResolvingLinkedConditionTree))
                {
                    m_bResolvingLinkedConditionTree = true;
                    try
                    {
                        ct = refSourceState.ContextMenuConditionTree;
                    }
                    finally
                    {
                        m_bResolvingLinkedConditionTree = false;
                    }
                }
            }
            else
            {
                ct = m_ContextMenuConditionTree;
                if (ct == null)
                {
                    // A stored ID means an existing tree. In edit mode it is opened through
                    // CreateObject with the ID, so it can be edited. Otherwise it is fetched
                    // through GetObject.
                    if (ContextMenuConditionTreeID != 0)
                    {
                        if (IsEditMode)
                        {
                            m_ContextMenuConditionTree =
                                (IConditionTree)REnvironment.Current.BusinessObjectFactory.CreateObject<IConditionTree>((decimal)ContextMenuConditionTreeID);
                        }
                        else
                        {
                            m_ContextMenuConditionTree =
                                (IConditionTree)REnvironment.Current.BusinessObjectFactory.GetObject<IConditionTree>((decimal)ContextMenuConditionTreeID);
                        }
                    }
                    else
                    {
                        // With no stored ID, a fresh tree is created and cached, so repeated reads
                        // return the same unsaved instance. Its ID stays whatever the factory
                        // gives it until it is saved.
                        m_ContextMenuConditionTree = (IConditionTree)REnvironment.Current.BusinessObjectFactory.CreateObject<IConditionTree>();
                        m_ContextMenuConditionTree.New = true;

                        // новое дерево условий получает признак стандартности состояния
                        m_ContextMenuConditionTree.IsStandard = this.IsStandard;

                        // вне режима разработчика создаваемое дерево условий стандартным не бывает
                        if (!(REnvironment.Current.IsDeveloper))
                        {
                            // The developer check runs after the copy from IsStandard, so outside
                            // developer mode it always wins. Example: a standard state opened by a
                            // non-developer gets a non-standard new tree.
                            m_ContextMenuConditionTree.IsStandard = false;
                        }
                    }
                    ct = m_ContextMenuConditionTree;
                }
            }

            return ct;
        }

        /// <summary>
        /// Получить состояние, которое другие состояния используют для описания
        /// условий отображения их собственных меню объектов
        /// </summary>
        public IState SourceStateForContextMenuConditionTree
        {
            get { return GetSourceStateForContextMenuConditionTree(); }
            set
            {
                // Empty is stored as null, so that the getter falls back to the stored ID and then
                // to Empty again. Both the tree and the source state are notified, because in link
                // mode the visible tree comes from the source state.
                m_SourceStateForContextMenuConditionTree = (value == Empty) ? null : value;

                NotifyPropertyChanged(() => this.ContextMenuConditionTree);
                NotifyPropertyChanged(() => this.SourceStateForContextMenuConditionTree);
            }
        }

        /// <summary>
        /// Получить состояние, которое другие состояния используют для описания
        /// условий отображения их собственных меню объектов
        /// </summary>
        /// <returns>состояние, которое другие состояния используют для описания
        /// условий отображения их собственных меню объектов</returns>
        private IState GetSourceStateForContextMenuConditionTree()
        {
            IState res = m_SourceStateForContextMenuConditionTree;
            if ((res == null) && (IsUseLinkToContextMenuConditionTree))
            {
                // Link mode: the stored ID is read as the local state code of the source state. A
                // value above Int32.MaxValue makes Convert.ToInt32 throw.
                int nAppSTateIdRef = Convert.ToInt32(ContextMenuConditionTreeID);
                // A link that points at this state's own code is ignored, so the state cannot take
                // its conditions from itself. It then resolves to Empty.
                if (nAppSTateIdRef != ApplicationStateID)
                {
                    res = TypeDeclaration.ApplicationStates.FindByApplicationStateID(nAppSTateIdRef);
                }
            }
            // Callers never get null; a missing or unresolved source is reported as the Empty
            // sentinel. That is why comparisons elsewhere are against Empty rather than null.
            if (res == null)
            {
                res = Empty;
            }
            return res;
        }

        /// <summary>
        /// Управление доступностью меню объектов в определенном состоянии
        /// </summary>
        public IConditionTree ContextMenuConditionTree
        {
            get { return GetContextMenuConditionTree(); }
            set
            {
                m_ContextMenuConditionTree = value;
                // A null tree resets the stored ID to 0, which the backing field stores as null.
                // In link mode the ID getter ignores this tree and reports the source state's code
                // instead.
                ContextMenuConditionTreeID = (long)((m_ContextMenuConditionTree != null) ? m_ContextMenuConditionTree.ID : 0m);
                NotifyPropertyChanged(() => this.ContextMenuConditionTree);
            }
        }

        #endregion Условия меню контекстного состояния

        #region Дополнительные функции работы со структурой объекта

        /// <summary>
        /// Получить объект меню контекстнного состояния
        /// </summary>
        /// <param name="provider">соединение</param>
        /// <returns>объект меню контекстного состояния</returns>
        internal IObjectContextMenues GetContextMenues(IRSaveProvider provider)
        {
            IObjectContextMenues res = ServiceLocator.Instance.Resolve<IObjectContextMenues>();
            res.ObjectID = ID;
            res.ObjectTypeID = this.TypeID;
            res.Load(provider);
            return res;
        }

        /// <summary>
        /// Получить меню контекстного состояния в формате xml, содержащее какие-угодно данные.
        /// Контекстное меню состояния отличается от меню в других сущностях тем,
        /// что может сожержать любые данные, даже невалидные в схеме xml для редактора
        /// бизнес-объектов
        /// </summary>
        /// <returns>xml, содержащий меню контекстного состояния</returns>
        /// <seealso cref="IObjectContextMenues"/>
        internal string GetContextMenuXML()
        {
            string res = null;
            // A provider from the pool is held only while the menus load and their XML is built.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // составляем XML из объектов меню
                IObjectContextMenues ocms = GetContextMenues(provider);
                // Each menu overwrites the result, so only the last menu's last top-level element
                // is returned. With no menus the result is null. The OuterXml step drops the XML
                // declaration and other non-element top-level nodes.
                foreach (IRObjectContextMenu ocm in ocms)
                {
                    res = ocm.GetXML();
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(res);
                    foreach (XmlNode node in doc.ChildNodes)
                    {
                        if (node is System.Xml.XmlElement)
                        {
                            res = node.OuterXml;
                        }
                    }
                }

            }//using

            return res;
        }

        /// <summary>
        /// Переходы из состояния
        /// </summary>
        public ITransitionCollection Transitions
        {
            get
            {
                // The transitions are collected once from the owning type by matching the start
                // state code. Transitions added to the type later are not picked up until this
                // cache is cleared.
                if (m_Transitions == null)
                {
                    m_Transitions = new RTransitionCollection();
                    // Without an owning type the collection stays empty but is still cached.
                    if (this.TypeDeclaration != null)
                    {
                        var transitions = from ITransition entry in this.TypeDeclaration.Transitions
                                          where entry.StartState.ApplicationStateID == ApplicationStateID
                                          select entry;
                        foreach (ITransition t in transitions)
                            m_Transitions.Add(t);
                    }
                }
                return m_Transitions;
            }
        }

        private RTransitionCollection m_Transitions
        {
            get { return GetField<RTransitionCollection>(KEY_TRANSITIONS); }
            set { SetField(KEY_TRANSITIONS, value); }
        }

        #endregion Дополнительные функции работы со структурой объекта

        #endregion Новый код

        /// <summary>
        /// Объект меню контекстных команд состояния
        /// </summary>
        private IObjectContextMenues m_stateContextMenues
        {
            get { return GetField<IObjectContextMenues>(KEY_STATECONTEXTMENUES); }
            set { SetField(KEY_STATECONTEXTMENUES, value); }
        }

        /// <summary>
        /// Объект меню контекстных команд состояния
        /// </summary>
        public IObjectContextMenues StateContextMenues
        {
            get
            {
                // Загрузка объектов для обработки
                if (m_stateContextMenues == null)
                {
                    // Double-checked locking: the second null test stops two threads from both
                    // creating and loading the menus.
                    using (this.Lock())
                    {
                        if (m_stateContextMenues == null)
                        {
                            m_stateContextMenues = ServiceLocator.Instance.Resolve<IObjectContextMenues>();

                            m_stateContextMenues.ObjectID = this.ID;
                            // The object type is always the standard State type here, while
                            // GetContextMenues uses this object's TypeID.
                            m_stateContextMenues.ObjectTypeID = new decimal((int)RObjectStandardTypes.State);
                            m_stateContextMenues.Load();
                        }
                    }
                }
                return m_stateContextMenues;
            }
        }

        #region Заведение состояния как не существующего

        /// <summary>
        /// Стартовое состояние
        /// </summary>
        static RStartState m_StartState = new RStartState(null);

        /// <summary>
        /// Стартовое состояние
        /// </summary>
        /// <value>Стартовое состояние</value>
        static public IState StartState
        {
            get { return m_StartState; }
        }

        /// <summary>
        /// Финишное состояние
        /// </summary>
        static RFinishState m_FinishState = new RFinishState(null);

        /// <summary>
        /// Финишное состояние
        /// </summary>
        /// <value>Финишное состояние</value>
        static public IState FinishState
        {
            get { return m_FinishState; }
        }

        /// <summary>
        /// Пустое состояние
        /// </summary>
        static REmptyState m_EmptyState = new REmptyState(null);

        /// <summary>
        /// Пустое состояние
        /// </summary>
        /// <value>Пустое состояние</value>
        static public IState Empty
        {
            get { return m_EmptyState; }
        }

        #endregion

        #region Вспомогательные свойства

        private RStateFlags m_nFlags;

        /// <summary>
        /// Дополнительные данные о состоянии
        /// </summary>
        [RSavedProperty("P04FLAG")]
        private RStateFlags Flags
        {
            get { CheckLoad(); return m_nFlags; }
            set
            {
                m_nFlags = value;

                NotifyPropertyChanged(() => this.Flags);
            }
        }

        private long m_nParentStateID;

        /// <summary>
        /// Идентификатор базового состояния
        /// </summary>
        [RSavedProperty("P04PRID")]
        public long ParentStateID
        {
            get
            {
                CheckLoad();
                IState baseState = m_BaseState;
                // Once a base state object is resolved, its ID takes precedence over the loaded
                // parent ID. Reassigning ParentState therefore changes what is saved.
                return (long)((baseState != null) ? baseState.ID : m_nParentStateID);
            }
            private set
            {
                m_nParentStateID = value;

                NotifyPropertyChanged(() => this.ParentStateID);
            }
        }

        private int m_nApplicationStateID;

        /// <summary>
        /// Локальный идентификатор состояния для указанного типа
        /// </summary>
        [RSavedProperty("P04SCDE")]
        public int ApplicationStateID
        {
            get
            {
                CheckLoad();
                return m_nApplicationStateID;
            }
            set
            {
                if (m_nApplicationStateID != value)
                {
                    m_nApplicationStateID = value;

                    NotifyPropertyChanged(() => this.ApplicationStateID);
                }
            }
        }

        private long m_nTypeDeclarationID;

        /// <summary>
        /// Идентификатор объявления типа, к которому относится состояние
        /// </summary>
        [RSavedProperty("P04TPID")]
        private long TypeDeclarationID
        {
            get
            {
                CheckLoad();
                IObject refObject = OwnedObject;
                // The owner's ID takes precedence over the stored type ID, so a state moved to
                // another owner saves with that owner's ID.
                return (long)((refObject != null) ? refObject.ID : m_nTypeDeclarationID);
            }
            set
            {
                m_nTypeDeclarationID = value;

                NotifyPropertyChanged(() => this.TypeDeclarationID);
            }
        }

        /// <summary>
        /// Zero is kept as an absent field (null) and read back as 0. The stored data therefore
        /// holds no entry for states without a tree or link.
        /// </summary>
        private long m_nContextMenuConditionTreeID
        {
            get
            {
                long res = 0;
                object val = GetField(KEY_CONTEXTMENUCONDITIONTREEID);
                if (val != null)
                {
                    res = (long)val;
                }
                return res;
            }
            set
            {
                if (value == 0)
                {
                    SetField(KEY_CONTEXTMENUCONDITIONTREEID, null);
                }
                else
                {
                    SetField(KEY_CONTEXTMENUCONDITIONTREEID, value);
                }
            }
        }

        /// <summary>
        /// Условия, определяющий видимость меню для этого состояния
        /// </summary>
        /// <seealso cref="IConditionTree"/>
        [RSavedProperty("P04TREE")]
        private long ContextMenuConditionTreeID
        {
            get
            {
                long res = 0;

                CheckLoad();
                if (IsUseLinkToContextMenuConditionTree)
                {
                    // In link mode this field holds the ApplicationStateID of the source state,
                    // not a condition tree ID. The same stored column therefore has two meanings,
                    // chosen by the UseLinkToContextMenuConditionTree flag. Toggling the flag
                    // without resetting the value makes the old number be read under the other
                    // meaning.
                    res = (m_SourceStateForContextMenuConditionTree == null) ?
                        m_nContextMenuConditionTreeID : m_SourceStateForContextMenuConditionTree.ApplicationStateID;
                }
                else
                {
                    res = (long)((m_ContextMenuConditionTree == null) ? m_nContextMenuConditionTreeID : m_ContextMenuConditionTree.ID);
                }

                return res;
            }
            set
            {
                m_nContextMenuConditionTreeID = value;
            }
        }

        /// <summary>
        /// Условия, определяющий видимость меню для этого состояния
        /// </summary>
        /// <seealso cref="IConditionTree"/>
        private IConditionTree m_ContextMenuConditionTree
        {
            get { return GetField<IConditionTree>(KEY_CONTEXTMENUCONDITIONTREE); }
            set { SetField(KEY_CONTEXTMENUCONDITIONTREE, value); }
        }

        /// <summary>
        /// Состояние, которое другие состояния используют для описания
        /// условий отображения их собственных меню объектов
        /// </summary>
        private IState m_SourceStateForContextMenuConditionTree
        {
            get { return GetField<IState>(KEY_SOURCESTATEFORCONTEXTMENUCONDITIONTREE); }
            set { SetField(KEY_SOURCESTATEFORCONTEXTMENUCONDITIONTREE, value); }
        }

        private IState m_BaseState
        {
            get { return GetField<IState>(KEY_BASESTATE); }
            set { SetField(KEY_BASESTATE, value); }
        }

        /// <summary>
        /// Выравнивание ссылки на базовое состояние
        /// </summary>
        private void ForceSetBaseState()
        {
            // This is resolved only once; a cached base state is never looked up again. Root
            // states have no parent type lookup at all.
            if ((m_BaseState == null) &&
                (!IsRoot))
            {
                IMetadataType typeDecl = (IMetadataType)this.TypeDeclaration;

                // The parent type is assumed to be present for non-root states. If it is missing,
                // the lookups below throw NullReferenceException.
                IType inheritedTypeDecl = typeDecl.ParentType as IType;

                // When merging, the match is by local state code in the parent type first. The
                // lookup by stored parent ID is used only when that match finds nothing.
                if (IsMerging)
                {
                    m_BaseState = inheritedTypeDecl.States.FindByApplicationStateID(ApplicationStateID);
                }

                if (m_BaseState == null)
                {
                    m_BaseState = inheritedTypeDecl.States.FindByID(ParentStateID);
                }
            }
        }

        /// <summary>
        /// Предок в генеалогическом дереве состояний
        /// Property BaseState/ParentState Отношения классов обеспечивает работу 
        /// в конструкторе параметров создания состояний
        /// </summary>
        public IState ParentState
        {
            get
            {
                ForceSetBaseState();
                return m_BaseState;
            }
            internal set
            {
                m_BaseState = value;

                RaisePropertyChanged(() => this.ParentState);
            }
        }

        /// <summary>
        /// Базовое состояние в генеалогическом дереве состояний.
        /// Property BaseState/ParentState Отношения классов обеспечивает работу 
        /// в конструкторе параметров создания состояний 
        /// </summary>
        public IState BaseState
        {
            get
            {
                ForceSetBaseState();
                return m_BaseState;
            }
        }

        /// <summary>
        /// None is stored as an absent field, mirroring the tree ID field, and read back as None.
        /// </summary>
        private StateSystemName m_nSystemName
        {
            get
            {
                StateSystemName res = StateSystemName.None;
                object val = GetField(KEY_SYSTEMNAME);
                if (val != null)
                {
                    res = (StateSystemName)val;
                }
                return res;
            }
            set
            {
                if (value == StateSystemName.None)
                {
                    SetField(KEY_SYSTEMNAME, null);
                }
                else
                {
                    SetField(KEY_SYSTEMNAME, value);
                }
            }
        }

        /// <summary>
        /// Системное имя
        /// </summary>
        [RSavedProperty("P04SYSN")]
        public StateSystemName SystemName
        {
            get { CheckLoad(); return m_nSystemName; }
            set
            {
                if (m_nSystemName != value)
                {
                    m_nSystemName = value;

                    NotifyPropertyChanged(() => this.SystemName);
                }
            }
        }

        /// <summary>
        /// Корневое состояние в иерархии состояний
        /// </summary>
        public IState RootState
        {
            get
            {
                return GetRootState();
            }
        }

        /// <summary>
        /// This recurses through BaseState until it reaches a state with ParentStateID 0. A cycle
        /// in parent IDs would recurse without end.
        /// </summary>
        private IState GetRootState()
        {
            IState res = this;

            if (!IsRoot)
            {
                res = BaseState.RootState;
            }

            return res;
        }

        /// <summary>
        /// Получить новый идентификатор состояния
        /// </summary>
        /// <param name="pConnection">
        /// Данные подключения к СУБД
        /// </param>
        /// <param name="bStandard">создать стандартное состояние</param>
        /// <returns>Новый идентификатор состояния</returns>
        internal static decimal GetNextID(IRSaveProvider pConnection, bool bStandard)
        {
            decimal res = 0;

            // The standard flag is passed to the ID service, so standard and non-standard states
            // can receive IDs from different ranges.
            RGetNextStateIDService gss = new RGetNextStateIDService(bStandard);
            gss.Execute(pConnection);
            res = gss.StateID;

            return res;
        }

        /// <summary>
        /// Создан автоматически
        /// </summary>
        public bool IsAutoGenerated
        {
            get { return BitUtility.BitGet(Flags, RStateFlags.AutoGenerated); }
        }

        /// <summary>
        /// Временное состояние
        /// </summary>
        public bool IsTemporary
        {
            get { return BitUtility.BitGet(Flags, RStateFlags.Temporary); }
            set
            {
                Flags = BitUtility.SetFlag(Flags, RStateFlags.Temporary, value);

                NotifyPropertyChanged(() => this.IsTemporary);
            }
        }

        /// <summary>
        /// Использовать ли уже завершенные условия из другого состояния?
        /// </summary>
        /// <value>Использовать ли уже завершенные условия из другого состояния?</value>
        public bool IsUseLinkToContextMenuConditionTree
        {
            get { return BitUtility.BitGet(Flags, RStateFlags.UseLinkToContextMenuConditionTree); }
            set
            {
                Flags = BitUtility.SetFlag(Flags, RStateFlags.UseLinkToContextMenuConditionTree, value);

                NotifyPropertyChanged(() => this.IsUseLinkToContextMenuConditionTree);
                NotifyPropertyChanged(() => this.ContextMenuConditionTree);
                NotifyPropertyChanged(() => this.SourceStateForContextMenuConditionTree);
            }
        }

        /// <summary>
        /// Доступность признака стандартного объекта
        /// </summary>
        [XmlIgnore]
        public override bool IsStandardEnabled
        {
            get
            {
                // The standard flag can be edited only for root states; inherited states never
                // allow it, whatever the base class says.
                bool res = base.IsStandardEnabled;
                if (res)
                {
                    res = IsRoot;
                }
                return res;
            }
        }

        /// <summary>
        /// Истина, если объект нуждается в том, чтобы его сохранили
        /// </summary>
        /// <value>
        /// true - объект нуждается в том, чтобы его сохранили, 
        /// false - объекту это не требуется
        /// </value>
        [XmlIgnore]
        public override bool NeedToSave
        {
            get
            {
                bool bRes = base.NeedToSave;
                if ((!bRes) &&
                    (m_ContextMenuConditionTree != null))
                {
                    bRes = m_ContextMenuConditionTree.NeedToSave;
                }
                return bRes;
            }
        }


        /// <summary>
        /// Стандартный объект
        /// </summary>
        /// <value>Стандартный объект</value>
        [RSavedProperty("IsStandard")]
        public override bool IsStandard
        {
            get
            {
                // A state reads as standard only if its owning type is standard and its own bit is
                // set.
                bool bRes = IsStandardOwners;
                if (bRes)
                {
                    bRes = BitUtility.BitGet(Flags, RStateFlags.Standard);
                }
                return bRes;
            }
            set
            {
                // During XML loading the owner check is skipped, so the bit can be set before the
                // owning type is known.
                if (!this.IsLoadedFromXML)
                {
                    if (value && !IsStandardOwners)
                    {
                        throw new InvalidOperationException("Состояние не может быть стандартным, если тип нестандартный");
                    }
                }

                Flags = BitUtility.SetFlag(Flags, RStateFlags.Standard, value);
                NotifyPropertyChanged(() => this.IsStandard);
            }
        }

        /// <summary>
        /// Признак стандартности типа, которому принадлежит состояние
        /// </summary>
        protected override bool IsStandardOwners
        {
            get
            {
                return ((IDomain)TypeDeclaration).IsStandard;
            }
        }

        #endregion Вспомогательные свойства

        #region Реализация абстрактных методов базового объекта

        /// <summary>
        /// Установить начальные значения объекта
        /// </summary>
        protected override void Initialize()
        {
            // Инициализировать класс предка
            base.Initialize();

            // Установка признака типа объекта состояния для идентификации объекта
            SetTypeID(RObjectStandardTypes.State);

            // New states start with no flags and local code 0 until they are loaded or assigned.
            m_nFlags = RStateFlags.NoBits;
            m_nApplicationStateID = 0;
        }


        /// <summary>
        /// Построение
        /// </summary>
        public RState(IType typeDecl, bool editMode):
            base((IObject)typeDecl, editMode)
        {
            if (typeDecl != null)
            {
                // The owner's ID is stored up front, so TypeDeclarationID can still report it
                // without loading.
                m_nTypeDeclarationID = (long)typeDecl.ID;
            }
        }


        /// <summary>
        /// Построение
        /// </summary>
        /// <remarks>Создан для возможности десериализации через XML сериализатор</remarks>
        public RState()
            : base(false)
        { }

        /// <summary>
        /// Построение
        /// </summary>
        /// <param name="id">ИД</param>
        /// <param name="coerceTypeDecl">Объявление типа, к которому приводится состояние</param>
        /// <param name="editMode">true - объект открывается в режиме редактирования</param>
        internal RState(decimal id, IMetadataType coerceTypeDecl, bool editMode):
            base(editMode)
        {
            this.SetID(id);

            if (coerceTypeDecl != null)
            {
                m_nTypeDeclarationID = (long)coerceTypeDecl.ID;
            }

            // так как мы создаем неполноценный объект, то его заведомо загружать не надо
            _IsLoad = false;
        }

        /// <summary>
        /// Получить копию состояния
        /// </summary>
        public override object Clone()
        {
            object clone = base.Clone();
            RState c = clone as RState;
            // The base state is cleared so that the clone resolves its own base through
            // ForceSetBaseState, instead of sharing the original's reference.
            c.m_BaseState = null;
            return clone;
        }

        /// <summary>
        /// Создание потомка на основе объекта
        /// </summary>
        /// <param name="dest">уникальная безхозка, все права на которую долны достаться объекту-потомку</param>
        /// <returns>Потомок на основе объекта</returns>
        protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
        {
            RType ownedType = (RType)dest;
            RState cloneState = (RState)this.Clone();
            // New with ID 0 makes the next save insert a new row. ParentState is set to this
            // state, so the saved parent ID is this state's ID.
            cloneState.New = true;
            cloneState.SetID(0);
            cloneState.OwnedObject = ownedType;
            cloneState.ParentState = this;
            cloneState.Name = this.Name;
            cloneState.Flags = this.Flags;
            cloneState.ApplicationStateID = this.ApplicationStateID;
            cloneState.SystemName = this.SystemName;

            // The copy is registered in the destination type's states as part of creation, so
            // callers must not add it again.
            ownedType.ApplicationStates.Add(cloneState);

            return cloneState;
        }

        /// <summary>
        ///  Объединить текущий объект с указанным.
        ///  По сути нужно объединить состояния, чтобы вместо трех получилось одно с объединенным свойствами
        ///  Метод не унаследован, т.к. небходимо внести собственные свойства состояния... 
        ///  </summary>
        ///  <param name="source">Состояние, котрый необходимо объединить с текущим</param>
        ///  <param name="mode">режим слияния</param>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            base.VirtMerge(source, mode);

            RState anotherState = (RState)source;
            Name = anotherState.Name;
            Flags = anotherState.Flags;
            ApplicationStateID = anotherState.ApplicationStateID;
            // SystemName is copied only in the default merge mode; other modes keep this state's
            // own system name.
            if (mode == default(MergeMode))
            {
                SystemName = anotherState.SystemName;
            }
        }

        /// <summary>
        /// Виртуальный метод для операций с объектом  после загрузки объекта
        /// </summary>
        protected override void VirtRestoreReferencesAfterXMLLoading()
        {
            // загружаем состояние, в котором мы находимся
            ForceSetBaseState();
        }

        /// <summary>
        /// Сохранить объект в созданном подключении
        /// </summary>
        /// <param name="pConnection">параметры подключения к СУБД</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The tree is saved or deleted before the state row is written. A tree saved in this
            // call can then supply its ID through ContextMenuConditionTreeID when the state row is
            // built below.
            if (m_ContextMenuConditionTree != null)
            {
                // A state that links to another state's conditions keeps no tree of its own, so
                // any locally held tree is deleted.
                if (this.IsUseLinkToContextMenuConditionTree)
                {
                    m_ContextMenuConditionTree.Delete(pConnection);
                }
                else
                {
                    // производим очистку ненужных данных условий видимости контекстного меню
                    if (m_ContextMenuConditionTree.IsEmpty)
                    {
                        m_ContextMenuConditionTree.Delete(pConnection);
                        ContextMenuConditionTree = null;
                    }
                    else
                    {
                        (m_ContextMenuConditionTree as RObject).Name =
                            "Выбор контекстного меню для состояния " + ((IName)TypeDeclaration).Name + "." + this.Name;
                        m_ContextMenuConditionTree.Save(pConnection);
                    }
                }
            }

            // Если объект для сохранения в базе должен быть создан
            if ((New) || (Changed))
            {
                // Создаем сервис для вставки объекта в базу данных
                RErrorCollection errors = new RErrorCollection();
                RStateInsertService stateService = null;
                if (New)
                {
                    stateService = new RStateInsertService();
                }
                else
                {
                    stateService = new RStateUpdateService();
                }
                stateService.StateID = ID;                                  // Идентификатор состояния
                stateService.ApplicationStateID = ApplicationStateID;       // Идентификатор состояния для указанного типа
                stateService.Name = Name;                                   // Имя
                stateService.ParentStateID = ParentStateID;                 // Идентификатор состояния предка
                stateService.TypeDeclarationID = TypeDeclarationID;         // Идентификатор типа, для которого описывается состояние
                // The Standard bit is rewritten from IsStandard, which is false whenever the
                // owning type is not standard. The saved flags can therefore differ from the
                // in-memory Flags.
                RStateFlags flags = BitUtility.SetFlag(Flags, RStateFlags.Standard, IsStandard);
                stateService.Flags = (int)flags;                                // Атрибуты состояния
                stateService.TypeID = TypeID;                               // Идентификатор типа (состояния)
                stateService.SystemNameCode = (int)SystemName;              // системный код
                // Zero is written as a database NULL rather than 0, which is what VirtLoad maps
                // back to 0.
                stateService.ContextMenuConditionTreeID = null;             // Условия, определяющий видимость меню для этого состояния
                if (ContextMenuConditionTreeID != 0)
                {
                    stateService.ContextMenuConditionTreeID = (decimal)ContextMenuConditionTreeID; // Условия, определяющий видимость меню для этого состояния
                }
                // Stored as 1 when the state is not merged and 0 when it is.
                stateService.ForwardToChildren = Convert.ToDecimal(!IsMerged); // Признак переноса состояния в потомков

                stateService.Execute(pConnection);

                // Ошибки при вставке состояния
                if (New)
                {
                    // Если вставка прошла успешно, получаем идентификатор созданного объекта
                    SetID(stateService.StateID);
                }
                string serr = stateService.Errors;
                if (serr.Length > 0)
                {
                    string errParams = stateService.ErrorParameters;
                    errors.AddRange(new RErrorCollection(serr, errParams));
                }
                // Any error text from the service turns into an exception after the database call
                // has already run.
                if (errors.Count > 0)
                {
                    throw new
                        RDBSavedException(string.Empty, stateService.ServiceName, errors);
                }
            }
        }

        /// <summary>
        /// Удалить информацию об объекте из БД
        /// </summary>
        /// <param name="pConnection">параметры подключения к СУБД</param>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // пробуем удалить только сохраненный в БД объект
            if (!(this.New))
            {
                // Создаем сервис для удаления объекта из базы данных
                RStateDeleteService typeService = new RStateDeleteService();
                typeService.StateID = ID;
                typeService.Execute(pConnection);

                // Ошибки при удалении типа
                if (typeService.Errors.Length > 0)
                {
                    RErrorCollection errors = new
                        RErrorCollection(typeService.Errors, typeService.ErrorParameters);
                    if (errors.Count > 0)
                    {
                        throw new
                            RDBSavedException(string.Empty, typeService.ServiceName, errors);
                    }
                }
            }
        }

        #endregion Реализация абстрактных методов базового объекта

        #region Методы
        /// <summary>
        /// Завершающее состояние
        /// </summary>
        [XmlIgnore]
        public virtual bool IsFinish { get { return false; } }

        /// <summary>
        /// Стартовое состояние
        /// </summary>
        [XmlIgnore]
        public virtual bool IsStart { get { return false; } }

        /// <summary>
        /// Объявление типа, в котором описывается состояние
        /// </summary>
        public IType TypeDeclaration
        {
            get
            {
                IType res = OwnedObject as IType;
                if (res == null)
                {
                    // An owner found by ID is cached as OwnedObject, so the lookup happens once.
                    // If the lookup returns null, it is retried on every read.
                    res = RTypePull.GetTypeDeclaration(TypeDeclarationID);
                    this.OwnedObject = res;
                }
                return res;
            }
        }

        /// <summary>
        /// Производное состояние
        /// </summary>
        [XmlIgnore]
        public bool IsInherited
        {
            // A state counts as inherited exactly when its parent ID is non-zero, which also
            // depends on a resolved base state.
            get { return (ParentStateID != 0); }
        }

        /// <summary>
        /// Основное состояние
        /// </summary>
        [XmlIgnore]
        public override bool IsRoot
        {
            get { return !IsInherited; }
        }

        #endregion Методы

        #region Реализация методов работы с объектом

        /// <summary>
        /// Загрузка данных состояния из БД
        /// </summary>
        protected override void VirtLoad(IRSaveProvider provider)
        {
            // The load is filtered by both the state ID and the owning type ID.
            RStateLoadService stateLoadService = new RStateLoadService(ID, m_nTypeDeclarationID);

            // Читаем строки данных состояния
            using (IRDataReader dataReader = stateLoadService.GetDataReader(provider))
            {
                int nRecordCount = 0;
                while (dataReader.Read())
                {
                    Load(dataReader);
                    nRecordCount++;
                }

                // Exactly one row is expected for the ID. Zero rows and duplicate rows both throw,
                // after every row has already been passed to Load.
                if (nRecordCount > 1)
                {
                    throw new InvalidOperationException(string.Format("Для состояния {0} загружено {1} строк данных", ID, nRecordCount));
                }

                if (nRecordCount == 0)
                {
                    throw new RStateDeclarationNotFoundException(ID);
                }
            }
        }

        /// <summary>
        /// Заполнение данных объекта с помощью IDataRecord
        /// </summary>
        /// <param name="reader">подключение к базе</param>
        protected override void VirtLoad(IDataRecord reader)
        {
            // The reader indexes come from the ColumnPosition enum. The load service must return
            // columns in exactly that order, or every field shifts.
            SetID(reader.GetDecimal((int)RState.ColumnPosition.P04STID));
            Name = reader.GetString((int)RState.ColumnPosition.P04NAME);
            // The flag column arrives as a decimal and goes through Int32 before the cast to uint.
            // A value above Int32.MaxValue throws here instead of setting the high bit.
            Flags = (RStateFlags)((uint)Convert.ToInt32(reader.GetDecimal((int)RState.ColumnPosition.P04FLAG)));                           // Атрибуты состояния

            ParentStateID = reader.GetInt64((int)RState.ColumnPosition.P04PRID);                            // Идентификатор родительского состояния
            SetTypeID(reader.GetInt64((int)RState.ColumnPosition.P04TYPE));                               // Идентификатор типа (состояния)

            ApplicationStateID = Convert.ToInt32(reader.GetDecimal((int)RState.ColumnPosition.P04SCDE)); // Локальный идентификатор состояния для указанного типа

            TypeDeclarationID = reader.GetInt64((int)RState.ColumnPosition.P04TPID);

            // The defaults are assigned before the null checks, so a NULL column gives None or 0
            // rather than a value left over from an earlier load.
            SystemName = StateSystemName.None;
            if (!reader.IsDBNull((int)RState.ColumnPosition.P04SYSN))
            {
                SystemName = (StateSystemName)Convert.ToInt32(reader.GetDecimal((int)RState.ColumnPosition.P04SYSN)); // Системный код
            }

            ContextMenuConditionTreeID = 0;
            if (!reader.IsDBNull((int)RState.ColumnPosition.P04TREE))
            {
                ContextMenuConditionTreeID = reader.GetInt64((int)RState.ColumnPosition.P04TREE); // Условия, определяющий видимость меню для этого состояния
            }

            // The dynamic property marks are set only after all fields are assigned, and only for
            // editable objects.
            if (IsEditMode)
                // Если мы находимся в режиме редактирования, то устанавливаем признаки динамических свойств объекта
                this.SavedPropColl.SetDinProp(this);
        }

        /// <summary>
        /// Преобразование состояния к строке
        /// </summary>
        /// <returns>Строка, представляющая состояние</returns>
        public override string ToString()
        {
            return "Состояние: " + ID + ", " + Name;
        }

        #endregion Реализация методов работы с объектом

        #region Индексы колонок таблицы с данными состояния

        /// <summary>
        /// The member order must match the column order of the state load query. P04STAT keeps its
        /// position so that the later indexes stay correct.
        /// </summary>
        enum ColumnPosition
        {
            P04STID, P04NAME, P04TPID, P04PRID, P04TYPE,
            P04FLAG, P04STAT, P04SCDE, P04SYSN, P04TREE
        }

        #endregion

        /// <summary>
        /// Набор атрибутов состояния
        /// </summary>
        [FlagsAttribute()]
        enum RStateFlags : uint
        {
            /// <summary>
            /// Нет битов
            /// </summary>
            NoBits = 0x00,

            /// <summary>
            /// 0000000001 - Временное состояние
            /// </summary>
            Temporary = 0x01,

            /// <summary>
            /// 0000000010 - Стандартное состояние
            /// </summary>
            Standard = 0x02,

            /// <summary>
            /// 0000000100 - Автоматически созданное при создании типа состояние
            /// </summary>
            AutoGenerated = 0x04,

            /// <summary>
            /// 0000001000 - Использовать ли уже завершенные условия из другого состояния?
            /// </summary>
            UseLinkToContextMenuConditionTree = 0x08,

            /// <summary>
            /// Все биты
            /// </summary>
            AllBits = 0xFFFFFFFF
        }
    }
}
