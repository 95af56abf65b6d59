/*
 * Builds a WPF context menu as an observable collection of menu items in two parts. The static
 * part holds section headings, the user menu and constructor items loaded for a base type. The
 * dynamic part is loaded from the state of the selected objects. BuildMenu joins the two parts in
 * that order and rebuilds the static part only while IsStaticPartMenuChanged is set: several
 * setters and changes to the user menu set it, and BuildStaticPartMenu clears it. Menu items fire
 * one of three lazily created commands. Each builds an executer from the clicked item and the
 * current environment and passes it to formOpList, which runs it inside a save-provider
 * transaction.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.BankOperation;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection.FilterComparators;
using QUARATOR.Common;
using QUARATOR.Common.DbDriver;
using QUARATOR.Core;
using QUARATOR.Core.FilterComparators;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Data;
using QUARATOR.Integration.UpdateDatasetIntegration;
using QUARATOR.Integration.UpdateDatasetIntegration.Internal.Service;
using QUARATOR.PresentationCore;
using QUARATOR.ViewModel.Core;

using QUARATOR.PresentationCore.RViewModelResources;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Change notifications come from ObservableObject's RaisePropertyChanged. Only the
    /// collections, the base type and the order number raise them; the boolean flags change
    /// silently.
    /// </summary>
    public class RContextMenuBuilder : ObservableObject
    {
        private bool m_isRegionHeaderExists;
        private bool m_IsUserMenuExists;
        private bool m_IsStaticPartMenuExists;
        private bool m_IsDynamicPartMenuExists;
        /// <summary>
        /// Marks the cached static part as stale. It is set by the constructor, by the BaseTypeId,
        /// UserContextMenu, IsRegionHeaderExists and IsUserMenuExists setters, and by changes to a
        /// user menu assigned through UserContextMenu. It is cleared only at the end of
        /// BuildStaticPartMenu.
        /// </summary>
        private bool m_IsStaticPartMenuChanged;
        System.Collections.ObjectModel.ObservableCollection<RBankOperation> m_bankOperationList;
        Decimal m_nBaseTypeID;
        /// <summary>
        /// A zero-based index into the current state's context menus, truncated to int when
        /// BuildDynamicPartMenu reads it. For example, 1 selects the second menu of the state.
        /// </summary>
        Decimal m_ordNumberTypicalMenu;
        /// <summary>
        /// Идентификатор базового типа, для которого несем создание
        /// </summary>
        public Decimal BaseTypeId
        {
            get
            {
                return m_nBaseTypeID;
            }
            set
            {
                // A new base type changes which constructor items BuildStaticPartMenu loads, so
                // the static part is marked for rebuild on the next BuildMenu.
                m_nBaseTypeID = value;
                IsStaticPartMenuChanged = true;
                RaisePropertyChanged("BaseTypeId");
            }
        }

        public ICommand ConstructorMenuItemCommand
        {
            get
            {
                // The command is created on first read unless the second constructor already
                // supplied one. A supplied command therefore replaces ConstructorMenuItemAction
                // for every constructor item built afterwards.
                if (m_constructorMenuItemCommand == null)
                {
                    m_constructorMenuItemCommand = new RDelegateCommand(ConstructorMenuItemAction);
                }
                return m_constructorMenuItemCommand;
            }
        }

        public ICommand MenuItemCommand
        {
            get
            {
                // Uses the same lazy pattern: a command passed to the second constructor is used
                // instead of MenuItemAction.
                if (m_menuItemCommand == null)
                {
                    m_menuItemCommand = new RDelegateCommand(MenuItemAction);
                }
                return m_menuItemCommand;
            }
        }
        public ICommand AgreeMenuItemCommand
        {
            get
            {
                // Neither constructor sets this field, so the getter wraps AgreeMenuItemAction.
                if (m_agreeMenuItemCommand == null)
                {
                    m_agreeMenuItemCommand = new RDelegateCommand(AgreeMenuItemAction);
                }
                return m_agreeMenuItemCommand;
            }
        }
        public Decimal OrderNumberTypicalMenu
        {
            get
            {
                return m_ordNumberTypicalMenu;
            }
            set
            {
                m_ordNumberTypicalMenu = value;
                // No stale flag is needed here, because BuildDynamicPartMenu reads the index every
                // time it runs.
                RaisePropertyChanged("OrderNumberTypicalMenu");
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> ContextMenu
        {
            get
            {
                return m_contextMenu;
            }
            set
            {
                // BuildAgreeMenu goes through this setter. BuildMenu assigns the field directly
                // and raises the same notification itself.
                m_contextMenu = value;
                RaisePropertyChanged("ContextMenu");
            }
        }

        /// <summary>
        /// Содержит список всех банковских операций для организации меню банковских операций
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<RBankOperation> BankOperationList
        {
            get
            {
                return m_bankOperationList;
            }
            set
            {
                m_bankOperationList = value;
                RaisePropertyChanged("BankOperationList");
            }
        }
        private System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> m_contextMenu;
        private System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem>
                m_userContextMenu,
                m_staticPartContextMenu, 
                m_dynamicPartContextMenu;

        /// <summary>
        /// Пользовательское меню
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> UserContextMenu
        {
            get
            {
                return m_userContextMenu;
            }
            set
            {
                m_userContextMenu = value;
                IsStaticPartMenuChanged = true;
                // Only a collection assigned here gets the CollectionChanged subscription; the
                // collection passed to a constructor is stored without it. A collection that is
                // replaced keeps this handler attached.
                if (m_userContextMenu != null) m_userContextMenu.CollectionChanged += staticCollectionIsChanged;
                RaisePropertyChanged("UserContextMenu");
            }
        }

        /// <summary>
        /// Типовое контекстное меню объекта
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> StaticPartContextMenu
        {
            get
            {
                return m_staticPartContextMenu;
            }
            set
            {
                m_staticPartContextMenu = value;
                RaisePropertyChanged("StaticPartContextMenu");
            }
        }

        /// <summary>
        /// Контекстное меню объекта, в зависимости от его состояния
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> DynamicPartContextMenu
        {
            get
            {
                return m_dynamicPartContextMenu;
            }
            set
            {
                m_dynamicPartContextMenu = value;
                RaisePropertyChanged("DynamicPartContextMenu");
            }
        }

        /// <summary>
        /// Флаг, указывающий нужно ли добавлять в контекстное меню заголовки разделов
        /// </summary>
        public bool IsRegionHeaderExists
        {
            get
            {
                return m_isRegionHeaderExists;
            }
            set
            {
                // Headings live in the static part, so toggling them marks that part for rebuild.
                IsStaticPartMenuChanged = true;
                m_isRegionHeaderExists = value;
            }
        }

        /// <summary>
        /// Флаг, указывающий нужно ли добавлять в контекстное меню пользовательское меню
        /// </summary>
        public bool IsUserMenuExists
        {
            get
            {
                return m_IsUserMenuExists;
            }
            set
            {
                IsStaticPartMenuChanged = true;
                m_IsUserMenuExists = value;
            }
        }

        /// <summary>
        /// Флаг, указывающий нужно ли добавлять в контекстное меню статическую часть меню объекта
        /// </summary>
        public bool IsStaticPartMenuExists
        {
            get
            {
                return m_IsStaticPartMenuExists;
            }
            set
            {
                // Unlike the setters above, this one leaves the stale flag alone. BuildMenu and
                // BuildStaticPartMenu test this value directly on each call.
                m_IsStaticPartMenuExists = value;
            }
        }

        /// <summary>
        /// Флаг, указывающий нужно ли добавлять в контекстное меню динамическую часть меню объекта
        /// </summary>
        public bool IsDynamicPartMenuExists
        {
            get
            {
                return m_IsDynamicPartMenuExists;
            }
            set
            {
                // BuildDynamicPartMenu reads this on every run; when it is false, the dynamic part
                // is only cleared.
                m_IsDynamicPartMenuExists = value;
            }
        }

        /// <summary>
        /// Флаг, сообщающий о том, что статическая часть меню была изменена
        /// И ее нужно пересобрать
        /// </summary>
        public bool IsStaticPartMenuChanged
        {
            get
            {
                return m_IsStaticPartMenuChanged;
            }
            set
            {
                m_IsStaticPartMenuChanged = value;
            }
        }

        #region Constructors

        /// <summary>
        /// Первый конструктор, который создает новый конструктор контекстных меню
        /// с указанным пользовательским меню
        /// </summary>
        /// <param name="baseTypeID">Базовый тип, относитель которого собираем меню (на основании класификатора)</param>
        /// <param name="userContextMenu">Пользовательское меню</param>
        public RContextMenuBuilder(Decimal baseTypeID, Decimal ordNumberTypicalMenu, System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> userContextMenu)
        {
            // The user menu is stored by reference. All four section flags start true and the
            // static part is marked stale, so the first BuildMenu builds it.
            m_nBaseTypeID = baseTypeID;
            m_bankOperationList = new System.Collections.ObjectModel.ObservableCollection<RBankOperation>();
            m_userContextMenu = userContextMenu;
            m_ordNumberTypicalMenu = ordNumberTypicalMenu;
            m_contextMenu = new System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem>();
            m_staticPartContextMenu = new System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem>();
            m_dynamicPartContextMenu = new System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem>();

            m_isRegionHeaderExists = true;
            m_IsStaticPartMenuExists = true;
            m_IsUserMenuExists = true;
            m_IsDynamicPartMenuExists = true;
            IsStaticPartMenuChanged = true;
        }

        /// <summary>
        /// Второй конструктор, который создает новый конструктор контекстных меню
        /// с указанным пользовательским меню,а также командами для обработки динамических пунктов меню
        /// </summary>
        /// <param name="baseTypeID">Базовый тип, относитель которого собираем меню (на основании класификатора)</param>
        /// <param name="userContextMenu">Пользовательское меню</param>
        /// <param name="constructorMICommand">Команда для обработки пунктов меню, возвращающих конструктор</param>
        /// <param name="MICommand">Команда для обработки пунктов меню, возвращающих транзакцию</param>
		public RContextMenuBuilder(Decimal baseTypeID, Decimal ordNumberTypicalMenu, System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> userContextMenu, ICommand constructorMICommand, ICommand MICommand)
			: this(baseTypeID, ordNumberTypicalMenu, userContextMenu)
        {
            // These are stored before either command getter runs, so the menus built later are
            // bound to these commands instead of the built-in actions.
            m_constructorMenuItemCommand = constructorMICommand;
            m_menuItemCommand = MICommand;
        }

        #endregion

        private void staticCollectionIsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset on a tracked user menu forces a rebuild of the static part
            // on the next BuildMenu.
            IsStaticPartMenuChanged = true;
        }

        /// <summary>
        /// Rebuilds the static part in this order: the first heading and a "--" item, the user menu
        /// and a "--" item, the constructor items and a "--" item, then the second heading and a
        /// "--" item. A section with no items adds nothing, not even its "--" item. Headings appear
        /// only while IsRegionHeaderExists is true.
        /// </summary>
        public void BuildStaticPartMenu()
        {
            RConstructorMenuItems constructorMenues = new RConstructorMenuItems();
            RActionedSimpleTransitionMenu typicalConstructorContextMenu = null;

            // Clearing empties the instance that StaticPartContextMenu last returned. The
            // concatenations below then replace the field with new collections without raising
            // StaticPartContextMenu.
            m_staticPartContextMenu.Clear();
            
            // Формируем статическую часть меню
            if (IsStaticPartMenuExists)
            {
                #region Клссификационное меню
                // Формируем классификационное контекстное меню
                try
                {
                    // A base type of zero or less skips loading and leaves
                    // typicalConstructorContextMenu null, so the constructor section is left out.
                    // For example, a builder created with baseTypeID 0 shows only the headings and
                    // the user menu.
                    if (m_nBaseTypeID > 0)
                    {
                        constructorMenues.BaseType = m_nBaseTypeID;
                        // Load fills the collection for BaseType. Each loaded item is then copied
                        // into a fresh RTypicalMenu, which is wrapped together with
                        // ConstructorMenuItemCommand and the base type.
                        constructorMenues.Load();

                        RTypicalMenu typicalConstructorMenu = new RTypicalMenu();
                        typicalConstructorMenu.New = true;
                        typicalConstructorMenu.Items = new RTypicalMenuItems();
                        foreach (RTypicalMenuItem item in constructorMenues)
                        {
                                typicalConstructorMenu.Items.Add(item);
                        }

                        typicalConstructorContextMenu = new RActionedSimpleTransitionMenu(typicalConstructorMenu, ConstructorMenuItemCommand, m_nBaseTypeID);
                    }
                }
                catch (Exception ex)
                {
                    // A load failure is shown in a message box, and the build continues without
                    // the constructor section.
                    MessageBox.Show(ex.ToString());
                }
                #endregion


                if (IsRegionHeaderExists)
                {
                    // Здесь должен быть раздел типовых операций объекта
                    RTypicalMenuItem regionHeading1 = new RTypicalMenuItem();
                    regionHeading1.New = true;
                    regionHeading1.Name = "Общие операции";
                    // A heading is added as an ordinary RActionedTransitionMenuItem wrapping an
                    // item that has only a name.
                    m_staticPartContextMenu.Add(new RActionedTransitionMenuItem(regionHeading1));

                    // Формируем первый заголовок
                    RTypicalMenuItem mi1 = new RTypicalMenuItem();
                    mi1.New = true;
                    mi1.Name = "--";
                    m_staticPartContextMenu.Add(new RActionedTransitionMenuItem(mi1));
                }

                #region Пользовательское меню
                // Формируем пользовательское контекстное меню
                if (m_userContextMenu != null && m_userContextMenu.Count != 0)
                {
                    // The user menu is appended through ConcatObservableCollectionsRACMI, so an
                    // item that is already present is not added twice. The result is a new
                    // collection assigned back to the field.
                    m_staticPartContextMenu = ConcatObservableCollectionsRACMI(m_staticPartContextMenu, m_userContextMenu);

                    RTypicalMenuItem mi1 = new RTypicalMenuItem();
                    mi1.New = true;
                    mi1.Name = "--";
                    m_staticPartContextMenu.Add(new RActionedTransitionMenuItem(mi1));
                }
                
                #endregion
                
                #region Иерархический контекст
                // Формируем меню предопределенных конструкторов
                if (typicalConstructorContextMenu != null && typicalConstructorContextMenu.ObservableMenu != null && typicalConstructorContextMenu.ObservableMenu.Count != 0)
                {
                    // The constructor section follows the user menu and uses the wrapper's
                    // ObservableMenu, which the condition above requires to be non-null and
                    // non-empty.
                    m_staticPartContextMenu = ConcatObservableCollectionsRACMI(m_staticPartContextMenu, typicalConstructorContextMenu.ObservableMenu);

                    RTypicalMenuItem mi1 = new RTypicalMenuItem();
                    mi1.New = true;
                    mi1.Name = "--";
                    m_staticPartContextMenu.Add(new RActionedTransitionMenuItem(mi1));
                }
                #endregion

                if (IsRegionHeaderExists)
                {
                    // Здесь должен быть раздел для операций для групп объектов
                    RTypicalMenuItem regionHeading1 = new RTypicalMenuItem();
                    regionHeading1.New = true;
                    regionHeading1.Name = "Операции c выбранными объектами";
                    RActionedTransitionMenuItem actionedRH = new RActionedTransitionMenuItem(regionHeading1);
                    m_staticPartContextMenu.Add(actionedRH);

                    // Формируем первый заголовок
                    RTypicalMenuItem mi1 = new RTypicalMenuItem();
                    mi1.New = true;
                    mi1.Name = "--";
                    m_staticPartContextMenu.Add(new RActionedTransitionMenuItem(mi1));

                }
            }

            #region Лог
            // Writes each entry currently held in ContextMenu to the debug protocol, with its
            // index, type name and Header. Each entry must be castable to RViewModelMenuItem to
            // read its Header.
            string mess = "Сформировали пункты меню:\n";
            int i = 0;
            foreach (RBaseVisualViewModelTreeItem item in ContextMenu)
            {
                mess += i.ToString() + ")" + item.GetType().Name + "   " + ((RViewModelMenuItem)item).Header + "\n";
                i++;

            }
            REnvironment.Current.Protocol.PutDebugMessage(mess);
            #endregion
            // The flag is reset only after a complete build, so BuildMenu skips this method until
            // a tracked setter or a user-menu change sets the flag again.
            IsStaticPartMenuChanged = false;
        }

        /// <summary>
        /// Chooses one menu for the selection. It uses the state's context menu at index
        /// OrderNumberTypicalMenu when the first selected object has a known state with context
        /// menus, and otherwise the general transition menu. selectedObjects must not be null,
        /// because its Count is read before any check. An empty list leaves the dynamic part empty.
        /// </summary>
        public void BuildDynamicPartMenu(System.Collections.Generic.IList<IBDObjectReference> selectedObjects)
        {
            REnvironment.Current.Protocol.PutDebugMessage("BuildDynamicPartMenu    Objects.Count " + selectedObjects.Count);
            RComplexTransitionsMenuItems menuItems = new RComplexTransitionsMenuItems();

            RActionedObjectCombineMenu itemsObjectContextMenu = null;
            RActionedSimpleTransitionMenu typicalContextMenu = null;
            m_dynamicPartContextMenu.Clear();
            if (IsDynamicPartMenuExists)
            {
                // Формируем динамическую часть меню
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // Any exception inside this block is discarded. Both menus then stay null and
                    // the dynamic part remains empty.
                    try
                    {
                        if (selectedObjects.Count > 0)
                        {
                            // The whole selection is passed to RFillSelectedService before any
                            // state is read.
                            RFillSelectedService fillSelectedService = new
                                RFillSelectedService(selectedObjects);
                            fillSelectedService.Execute(saveProvider);
                            if (selectedObjects != null)
                            {
                                // Only the first selected object decides the state, and therefore
                                // the menu, for the whole selection.
                                IObject selectedObject = selectedObjects[0] as IObject;
                                IState currentState = null;                                
                                // The checker looks up the state by this object's ID and type ID.
                                // A StateID of -1 is handled as having no state.
                                RObjectStateChecker checker=new RObjectStateChecker();                                     
                                    checker.ID = selectedObject.ID;
                                    checker.TypeID = selectedObject.TypeID;
                                   checker.Execute(saveProvider);                                    
                                               

                                if (checker.StateID != -1)
                                {
                                    // The application state ID is narrowed to int for the lookup
                                    // among the object's metadata states.
                                    currentState = selectedObject.MetadataObject.
                                        States.FindByApplicationStateID((int)checker.StateID);
                                    ITransitionCollection stateTransitions = currentState.Transitions;
                                    IObjectContextMenues objectContextMenues = currentState.StateContextMenues;
                                    if (objectContextMenues.Count > 0)
                                    {
                                        // For example, with OrderNumberTypicalMenu 1 and three
                                        // state menus, the second menu is used. An index outside
                                        // the range throws, which the catch absorbs.
                                        itemsObjectContextMenu =
                                            new RActionedObjectCombineMenu(objectContextMenues[(int)m_ordNumberTypicalMenu] as RObjectContextMenu, MenuItemCommand);
                                    }
                                }
                                // This is the fallback when no state was found or the state has no
                                // context menus. When StateID is -1, the first test
                                // short-circuits, so currentState is not dereferenced while it is
                                // null.
                                if (checker.StateID == -1 || currentState.StateContextMenues.Count < 1)
                                {
                                    menuItems.Load();
                                    RTypicalMenu typicalMenu = new RTypicalMenu();
                                    typicalMenu.New = true;
                                    typicalMenu.Items = new RTypicalMenuItems();

                                    foreach (RTypicalMenuItem item in menuItems)
                                    {
                                        typicalMenu.Items.Add(item);
                                    }

                                    typicalContextMenu = new RActionedSimpleTransitionMenu(typicalMenu, MenuItemCommand);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Формируем меню групповых операций
                // Проверяем, было ли сформировано меню контекстных операций
                if (itemsObjectContextMenu != null)
                {
                    // The state menu takes priority: once it is built, the method returns and the
                    // general menu is not added. Both branches assign the field a new collection
                    // without raising DynamicPartContextMenu.
                    m_dynamicPartContextMenu =
                                ConcatObservableCollectionsRACMI(m_dynamicPartContextMenu, itemsObjectContextMenu.ObservableMenu);
                    return;
                }
                if (typicalContextMenu != null)
                {
                    m_dynamicPartContextMenu =
                                ConcatObservableCollectionsRACMI(m_dynamicPartContextMenu, typicalContextMenu.ObservableMenu);
                }
            }
        }

        /// <summary>
        /// Строит контекстное меню для указанного объекта
        /// </summary>
        /// <param name="selected">Объект, для которого формируем полное контекстное меню</param>
        public void BuildMenu(Object selected)
        {
            // Normalises the argument. Null skips the dynamic part, a single RObject becomes a
            // one-item list, and a List<RObject> is used as it is. Any other object gives an empty
            // list, which clears the dynamic part without loading anything.
            System.Collections.Generic.List<RObject> selectedObjects = null;
            if (selected != null)
            {
                selectedObjects = new System.Collections.Generic.List<RObject>();
                RObject selectedObject = selected as RObject;
                if (selectedObject != null)
                {
                    selectedObjects.Add(selectedObject);
                }
                else
                {
                    if (selected is System.Collections.Generic.List<RObject>)
                        selectedObjects = selected as System.Collections.Generic.List<RObject>;
                }
            }
            // Cast and ToList build a new list, so the overload below never changes the caller's
            // List<RObject>.
            BuildMenu(selectedObjects == null ? null : selectedObjects.Cast<IBDObjectReference>().ToList());
        }

        /// <summary>
        /// Строит контекстное меню для указанного объекта
        /// </summary>
        /// <param name="selectedObjects">Объекты, для которых формируем полное контекстное меню</param>
        public void BuildMenu(System.Collections.Generic.IList<IBDObjectReference> selectedObjects)
        {
            // Empties the instance that ContextMenu last exposed before a replacement collection
            // is built.
            m_contextMenu.Clear();

            if (IsStaticPartMenuExists)
            {
                // The static part is kept between calls and rebuilt only when it is marked stale.
                // The dynamic part is rebuilt on every call that has a selection.
                if (IsStaticPartMenuChanged)
                {
                    BuildStaticPartMenu();
                }

                // Объединяем в 1 меню статическую и динамическую часться меню
                m_contextMenu = ConcatObservableCollectionsRACMI(m_contextMenu, m_staticPartContextMenu);
            }
            // A null selection leaves the dynamic part out of the menu and does not call
            // BuildDynamicPartMenu.
            if (selectedObjects != null)
            {
                BuildDynamicPartMenu(selectedObjects);
                // Объединяем в 1 меню статическую и динамическую часться меню
                m_contextMenu = ConcatObservableCollectionsRACMI(m_contextMenu, m_dynamicPartContextMenu);
            }
            // The field was replaced with new collections above, so this notification is what
            // makes bindings read the new menu.
            RaisePropertyChanged("ContextMenu");
        }


        /// <summary>
        /// Builds the full menu for an agreement object with the agreement operations placed first.
        /// agreeMenu stays null when agreeID is zero or less, so then only the full menu is built.
        /// </summary>
        private void BuildAgreeMenu(decimal agreeID, long agreeTypeID)
        {
            // The agreement is wrapped as an RObject so that it goes through RFillSelectedService
            // here and the ordinary BuildMenu path below.
            RObject selectedObject = new RObject(agreeID, agreeTypeID, "Объект договора");
            decimal[] selectedID = new decimal[1];
            decimal[] selectedTypeID = new decimal[1];
            selectedID[0] = agreeID;
            selectedTypeID[0] = agreeTypeID;

            RActionedSimpleTransitionMenu agreeMenu = null;
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                if (agreeID > 0)
                {
                    // Информация по выбранным объектам
                    System.Collections.Generic.List<IBDObjectReference> selectedObjexctIds
                        = new System.Collections.Generic.List<IBDObjectReference>();
                    selectedObjexctIds.Add(selectedObject);
                    RFillSelectedService fillSelectedService = new
                        RFillSelectedService(selectedObjexctIds);
                    fillSelectedService.Execute(saveProvider);

                    // Agreement items are loaded by AgreeId and bound to AgreeMenuItemCommand
                    // instead of the transition command.
                    RBaseAgreeMenuItems agreeMenuItems = new RBaseAgreeMenuItems();
                    agreeMenuItems.AgreeId = agreeID;
                    agreeMenuItems.Load();

                    RTypicalMenu typicalMenu = new RTypicalMenu();
                    typicalMenu.New = true;
                    typicalMenu.Items = new RTypicalMenuItems();

                    foreach (RTypicalMenuItem item in agreeMenuItems)
                    {
                        typicalMenu.Items.Add(item);
                    }

                    agreeMenu =
                        new RActionedSimpleTransitionMenu(typicalMenu, AgreeMenuItemCommand);
                }
            }
            // Builds the usual static and dynamic parts for the agreement first. ContextMenu is
            // then replaced with the agreement items placed ahead of them, and the setter raises a
            // second change notification.
            BuildMenu(selectedObject);
            if (agreeMenu != null)
                ContextMenu = ConcatObservableCollectionsRACMI(agreeMenu.ObservableMenu, m_contextMenu);
        }

        /// <summary>
        /// Формирует новую коллекцию, состоящую из объектов part1 и part2,
        /// без дублирования.
        /// Сначала идут элементы part1, а затем part2. Без пересортировки.
        /// </summary>
        /// <param name="part1">Первая часть контекстного меню</param>
        /// <param name="part2">Вторая часть контекстного меню</param>
        /// <returns>Возвращает объединенную коллекцию из part1 и part2</returns>
        private System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> ConcatObservableCollectionsRACMI(System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> part1,
            System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem> part2)
        {
            // Union yields part1's items, then part2's, skipping any item that equals one already
            // yielded under the default comparer, so duplicates inside part1 also collapse to one.
            // Neither input is modified, and both must be non-null or Union throws
            // ArgumentNullException. Example: part1 [A, B] and part2 [B, C] give [A, B, C].
            var totalCollection = new System.Collections.ObjectModel.ObservableCollection<IViewModelMenuItem>();
            foreach (var item in part1.Union(part2))
            {
                totalCollection.Add(item);
            }
            return totalCollection;
        }

        #region Commands
        /// <summary>
        /// Команда для обработки пункта меню, связанного с конструктором.
        /// </summary>

        ICommand m_constructorMenuItemCommand;
        /// <summary>
        /// Команда, вызываемая при активации пункта меню, возвращающего конструктор.
        /// </summary>
        /// <param name="trfso">Объект, переданный из представления(RTransitionForSelectedObjects содержащий информацию о пункте меню)</param>
        private void ConstructorMenuItemAction(object trfso)
        {
            // The parameter is expected to be an RTransitionForSelectedObjects whose
            // ContMenuElement is an RActionedTransitionMenuItem. An item without a transition does
            // nothing.
            RTransitionForSelectedObjects res = trfso as RTransitionForSelectedObjects;

            RActionedTransitionMenuItem item = res.ContMenuElement as RActionedTransitionMenuItem;
            if (item.Transition != null)
            {
                ITransition transition = (ITransition)item.Transition;
                string transitionName = transition.Name;

                try
                {
                    // The created type ID comes from the item's TagObject and is unboxed as
                    // decimal, so it must hold a boxed decimal or an InvalidCastException is
                    // raised.
                    decimal createdTypeID = (Decimal)(((item.Item as RTypicalMenuItem).TagObject));
                    ConstructorTransitionsExecuter executer = new ConstructorTransitionsExecuter()
                    {
                        IdCreatedType = createdTypeID,
                        TransitionName = transitionName,
                        IdPerson = REnvironment.Current.User.ID,
                        IdWorkplace = REnvironment.Current.Workstation.ID,
                        IdDepartment = REnvironment.Current.Department.ID,
                        OperDate = REnvironment.Current.OperDate
                    };
                    // The executer carries the type to create, the transition name, and the
                    // environment's current user, workstation, department and operation date.
                    formOpList(executer);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        // Метод, совершающий формирование операций
        private void formOpList(QUARATOR.Common.RExecServiceAdapter exAdapter)
        {
            // Runs the adapter's service call inside one transaction on a pooled save provider,
            // then loads the operation ID list. The transaction is committed only when both steps
            // succeed and the list is empty; otherwise it is rolled back.
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Starts true and is cleared only in the catch block, which is how the finally
                // block tells success from failure.
                bool committed = true;
                OperationIdListGetter OIDgetter = new OperationIdListGetter();

                // The transaction is opened before Execute, so the service's changes can still be
                // rolled back.
                saveProvider.BeginTransaction(null);

                try
                {
                    exAdapter.Execute(saveProvider);

                    OIDgetter.Load();
                    foreach (var id in OIDgetter)
                    {
                        // If any operation ID is returned, this throws before the commit, so the
                        // transaction is rolled back.
                        throw new InvalidProgramException("Устаревшая функциональность");
                    }
                }
                catch (Exception)
                {
                    // The transaction is rolled back and the exception is passed to the caller.
                    committed = false;
                    throw;
                }
                finally
                {
                    if (committed)
                    {
                        // Commit and Rollback run in the finally block, so the transaction is
                        // settled before the using block disposes the provider.
                        saveProvider.Commit();
                    }
                    else
                    {
                        saveProvider.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// Команда, вызываемая при активации пункта меню, возвращающего транзакцию.
        /// </summary>
        /// <param name="trfso">Объект, переданный из представления(RTransitionForSelectedObjects содержащий информацию о пункте меню)</param>
        private void MenuItemAction(object trfso)
        {
            RTransitionForSelectedObjects res = trfso as RTransitionForSelectedObjects;

            RActionedTransitionMenuItem item = res.ContMenuElement as RActionedTransitionMenuItem;
            if (item.Transition != null)
            {
                ITransition transition = (ITransition)item.Transition;
                string transitionName = transition.Name;

                // Unlike the constructor action, no type ID is taken from the item; only the
                // transition name and the environment values are sent.
                TransitionExecuter executer = new TransitionExecuter()
                {
                    TransitionName = transitionName,
                    IdPerson = REnvironment.Current.User.ID,
                    IdWorkplace = REnvironment.Current.Workstation.ID,
                    IdDepartment = REnvironment.Current.Department.ID,
                    OperDate = REnvironment.Current.OperDate
                };

                formOpList(executer);
            }
        }


        private void AgreeMenuItemAction(object trfso)
        {
            RTransitionForSelectedObjects res = trfso as RTransitionForSelectedObjects;

            RActionedTransitionMenuItem item = res.ContMenuElement as RActionedTransitionMenuItem;
            if (item.Transition != null)
            {
                ITransition transition = (ITransition)item.Transition;
                string transitionName = transition.Name;

                try
                {
                    // The operation ID is read from the clicked item's OperationID rather than
                    // from the transition, which here only has to be non-null.
                    decimal operationID = (Decimal)(((item.Item as RTypicalMenuItem).OperationID));


                    AgreeTransitionExecuter executer = new AgreeTransitionExecuter()
                    {
                        OperationId = operationID,
                        IdPerson = REnvironment.Current.User.ID,
                        IdWorkplace = REnvironment.Current.Workstation.ID,
                        IdDepartment = REnvironment.Current.Department.ID,
                        OperDate = REnvironment.Current.OperDate
                    };
                    formOpList(executer);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Backing field for MenuItemCommand, set either by the second constructor or on the first
        /// read of the property.
        /// </summary>
        ICommand m_menuItemCommand;

        // Команда вызывается при активации пункта меню договора
        ICommand m_agreeMenuItemCommand;
        #endregion
    }
}
