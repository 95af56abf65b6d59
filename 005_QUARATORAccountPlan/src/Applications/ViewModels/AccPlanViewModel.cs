/*
 * Drives a WPF screen with two panels: a tree of standard objects holding group names
 * (RSimpleAcgn) and a list of accounting plan elements (RSimpleAccPlanAccount). Each panel keeps a
 * lightweight selected item and turns it into a full business object according to its own
 * WorkMode, so switching between Read, Edit and Create reloads that object. Commands change the
 * mode, ask the user to confirm, and save or delete inside a save-provider transaction. OnEvent
 * routes object events to handlers that patch the cached lightweight items and then call
 * CallVirtMainThreadMethod with null or a new item, the two cases VirtMainThreadMethod handles.
 */
namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using QUARATOR.AccountPlan;
    using QUARATOR.AccountPlan.Models;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.Event;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.PresentationCore.ViewModels;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// модель предаставления для плана счетов словаря
    /// </summary>
    public class AccPlanViewModel : ContextMenuViewModel
    {
        /// <summary>
        /// базовый тип группового имени
        /// </summary>
        private const long _AcgnBaseTypeID = 920L;
        /// <summary>
        /// базовый тип элемента плана счетов
        /// </summary>
        private const long _accPlanBaseTypeID = 940L;

        #region Групповые имена

        /// <summary>
        /// коллекция групповых имен
        /// </summary>
        private StdObjectWithAccountCollection _acgnHierarchyCollection;
        /// <summary>
        /// коллекция групповых имен
        /// </summary>
        public StdObjectWithAccountCollection AcgnHierarchyCollection
        {
            get
            {
                // Built on first read. The predicate hides non-active group names, and IsFiltered
                // copies the current IsFilteredAcgns flag, so a later change to that flag takes
                // effect only when OkFilterAcgn copies it again. Setting the backing field to
                // null, as RefreshAcgns does, makes the next read build a fresh collection.
                if (_acgnHierarchyCollection == null)
                {
                    _acgnHierarchyCollection = new StdObjectWithAccountCollection();
                    _acgnHierarchyCollection.Filter = new Predicate<object>(_filterAcgnNotActual);
                    _acgnHierarchyCollection.IsFiltered = IsFilteredAcgns;
                }
                return _acgnHierarchyCollection;
            }
            set
            {
                // Replaces the collection without raising PropertyChanged and without installing
                // the active-state predicate; bindings see the new instance only after a separate
                // AcgnHierarchyCollection notification.
                _acgnHierarchyCollection = value;
            }
        }

        /// <summary>
        /// элемент дерева групповых имен
        /// </summary>
        private object _selectedAcgnTreeItem = null;
        /// <summary>
        /// элемент дерева групповых имен
        /// </summary>
        public object SelectedAcgnTreeItem
        {
            get
            {
                // With nothing selected and a non-empty tree, the first root item is chosen
                // lazily. Reading this after assigning null, as RefreshAcgns and OkFilterAcgn do,
                // therefore yields the first node rather than null.
                if (_selectedAcgnTreeItem == null && AcgnHierarchyCollection != null && AcgnHierarchyCollection.Count > 0)
                {
                    _selectedAcgnTreeItem = AcgnHierarchyCollection[0];
                }
                return _selectedAcgnTreeItem;
            }
            set
            {
                // Uses reference comparison, so reassigning the same node raises nothing. A real
                // change raises the property and every property derived from it, because
                // SelectedStandartObject, SelectedAcgn, the ID, IsShowListAcgn and the context
                // menu are all computed from the selected node on read.
                if (_selectedAcgnTreeItem != value)
                {
                    _selectedAcgnTreeItem = value;
                    this.RaisePropertyChanged(() => SelectedAcgnTreeItem);
                    this.RaisePropertyChanged(() => SelectedStandartObject);
                    this.RaisePropertyChanged(() => SelectedAcgn);
                    this.RaisePropertyChanged(() => SelectedStandartObjectId);
                    this.RaisePropertyChanged(() => IsShowListAcgn);
                    this.RaisePropertyChanged(() => AcgnContextMenu);
                }
            }
        }

        /// <summary>
        /// выбранный стандартный объект
        /// </summary>
        private StdObjectWithAccount _selectedStandartObject = null;
        /// <summary>
        /// выбранный стандартный объект
        /// </summary>
        public StdObjectWithAccount SelectedStandartObject
        {
            get
            {
                // Recomputed on each read. A standard object node gives itself; a group name node
                // or no selection gives null. The field only mirrors the last result.
                if (SelectedAcgnTreeItem != null && SelectedAcgnTreeItem is StdObjectWithAccount)
                {
                    _selectedStandartObject = (SelectedAcgnTreeItem as StdObjectWithAccount);
                }
                else _selectedStandartObject = null;
                return _selectedStandartObject;
            }
        }

        /// <summary>
        /// ID of the selected standard object, or 0 when the selection is a group name or empty.
        /// InitializeParametersForExecutingConstructorChildOperation passes it as MBST when no
        /// group name is selected.
        /// </summary>
        public int SelectedStandartObjectId
        {
            get
            {
                if (SelectedStandartObject == null) return 0;
                return SelectedStandartObject.ID;
            }
        }

        /// <summary>
        /// выбранное групповое имя
        /// </summary>
        private RAccountType _selectedAcgn = null;
        /// <summary>
        /// IsSaldo value of the group name as it was loaded. OkAcgnExecute compares the edited flag
        /// against it to warn when balance keeping is being switched off.
        /// </summary>
        private bool _isSaldoOriginal = false;
        /// <summary>
        /// выбранное групповое имя
        /// </summary>
        public RAccountType SelectedAcgn
        {
            get
            {
                if (SelectedAcgnTreeItem != null && SelectedAcgnTreeItem is RSimpleAcgn)
                {
                    RSimpleAcgn sacgn = SelectedAcgnTreeItem as RSimpleAcgn;
                    // The full object is rebuilt only when nothing is cached, the mode changed
                    // since it was built, or another group name is selected. Example: item ID 7
                    // read in Read mode is cached; EditAcgnExecute switches to Edit, the mode
                    // check fails, and ID 7 is fetched again through CreateObject, giving an
                    // editable copy. Repeated reads with the same mode and selection return the
                    // same instance, which keeps unsaved edits.
                    if (_selectedAcgn == null || _oldAcgnWorkMode != AcgnWorkMode || _selectedAcgn.ID != sacgn.ID)
                    {
                        _selectedAcgn = _getAcgnFromSimpleAcgn(sacgn);
                        _oldAcgnWorkMode = AcgnWorkMode;
                        if(_selectedAcgn != null)
                        {
                            // Captured only when a fresh object is built, so re-reading the cached
                            // object mid-edit does not overwrite the original flag.
                            _isSaldoOriginal = _selectedAcgn.IsSaldo;
                        }
                    }
                }
                else _selectedAcgn = null;
                return _selectedAcgn;
            }
        }

        /// <summary>
        /// получение группового имени из простого с учетом AccountPlanWorkMode
        /// </summary>
        /// <param name="sacgn">простое групповое имя</param>
        /// <returns>групповое имя</returns>
        private RAccountType _getAcgnFromSimpleAcgn(RSimpleAcgn sacgn)
        {
            RAccountType acgn = null;
            if (sacgn != null)
            {
                // A positive ID means an existing record: Read gets the object through GetObject,
                // and Edit creates a separate instance for that ID. In Create mode a positive ID
                // matches no case, and the result is null.
                if (sacgn.ID > 0)
                {
                    switch (AcgnWorkMode)
                    {
                        case WorkMode.Read:
                            acgn = REnvironment.Current.BusinessObjectFactory.GetObject<RAccountType>(sacgn.ID);
                            break;
                        case WorkMode.Edit:
                            acgn = REnvironment.Current.BusinessObjectFactory.CreateObject<RAccountType>(sacgn.ID);
                            break;
                    }
                }
                else if (AcgnWorkMode == WorkMode.Create)
                {
                    // An ID that is not above zero marks the placeholder node made by
                    // CreateAcgnExecute. Only in Create mode does it become a new active object
                    // with a placeholder name. In Read or Edit mode such a node yields null.
                    acgn = REnvironment.Current.BusinessObjectFactory.CreateObject<RAccountType>();
                    acgn.New = true;
                    acgn.Name = "<Новое групповое имя>";
                    acgn.Sost = RAccountTypeState.Active;
                    // MemberType on the simple node is converted to long for the business object.
                    // The same value is used elsewhere as the ID of the parent standard object,
                    // which ties the new group name to the node it was created under.
                    acgn.MemberType = Convert.ToInt64(sacgn.MemberType);
                }
            }
            return acgn;
        }

        /// <summary>
        /// выделеное групповое имя в данный момент
        /// </summary>
        private RSimpleAcgn _SelectetGridAcgn = null;
        /// <summary>
        /// выделеное групповое имя в данный момент
        /// </summary>
        public RSimpleAcgn SelectedGridAcgn
        {
            get
            {
                return _SelectetGridAcgn;
            }
            set
            {
                // Tracks the highlighted grid row only. Unlike a double click through
                // DblClickListAcgnCommand, it does not move SelectedAcgnTreeItem.
                if (_SelectetGridAcgn != value)
                {
                    _SelectetGridAcgn = value;
                    NotifyPropertyChanged(() => SelectedGridAcgn);
                }
            }
        }

        /// <summary>
        /// показывает, открыто ли поле фильтра в данный момент
        /// </summary>
        private bool _isFilterAcgnOpen = false;
        /// <summary>
        /// Bound open state of the group-name filter panel. The setter always raises
        /// PropertyChanged, and CloseFilterAcgn sets it to false after OK or close.
        /// </summary>
        public bool IsFilterAcgnOpen
        {
            get
            {
                return _isFilterAcgnOpen;
            }
            set
            {
                _isFilterAcgnOpen = value;
                this.RaisePropertyChanged(() => IsFilterAcgnOpen);
            }
        }

        /// <summary>
        /// фильтрация по состоянию объекта
        /// </summary>
        private bool _isFilteredAcgns = false;
        /// <summary>
        /// фильтрация по состоянию объекта
        /// </summary>
        public bool IsFilteredAcgns
        {
            get
            {
                return _isFilteredAcgns;
            }
            set
            {
                // Setting the flag alone does not refilter the tree; OkFilterAcgn copies it into
                // AcgnHierarchyCollection.IsFiltered. VirtMainThreadMethod also reads it to decide
                // whether to reapply the filter.
                _isFilteredAcgns = value;
                this.RaisePropertyChanged(() => IsFilteredAcgns);
            }
        }

        /// <summary>
        /// The instance initializer can use the static template even though the template is
        /// declared after it, because static fields are initialised before any instance exists. The
        /// tooltip starts as the template filled with the all-items text.
        /// </summary>
        private string _filterAcgnToolTip = string.Format(_filterAcgnToolTipTemplate, "Все элементы.");
        private static readonly string _filterAcgnToolTipTemplate = "Фильтр.\nТекущий: {0}";
        /// <summary>
        /// Всплывающая подсказка для фильтрации по состоянию объекта
        /// </summary>
        public string FilterAcgnToolTip
        {
            get
            {
                return _filterAcgnToolTip;
            }
            set
            {
                _filterAcgnToolTip = value;
                NotifyPropertyChanged(() => FilterAcgnToolTip);
            }
        }

        /// <summary>
        /// предыдущий режим работы для отслеживания перехода между режимами.
        /// </summary>
        private WorkMode _oldAcgnWorkMode = WorkMode.Read;
        /// <summary>
        /// режим работы в данный момент
        /// </summary>
        private WorkMode _acgnWorkMode = WorkMode.Read;
        /// <summary>
        /// режим работы в данный момент
        /// </summary>
        public WorkMode AcgnWorkMode
        {
            get
            {
                return _acgnWorkMode;
            }
            set
            {
                // Changing the mode only notifies AcgnWorkMode. Callers follow it with a
                // SelectedAcgn notification, because that getter compares the mode against
                // _oldAcgnWorkMode and rebuilds the object for the new mode.
                if (_acgnWorkMode != value)
                {
                    _acgnWorkMode = value;
                    NotifyPropertyChanged(() => AcgnWorkMode);
                }
            }
        }

        /// <summary>
        /// всплывающее меню для работы с групповыми именами
        /// </summary>
        private ContextMenu _acgnContextMenu = null;
        /// <summary>
        /// всплывающее меню для работы с групповыми именами
        /// </summary>
        public ContextMenu AcgnContextMenu
        {
            get
            {
                // A new menu is built on every read. A selected group name gets Edit, a separator
                // and Create, each with the group name as parameter. A selected standard object
                // gets only Create, with itself as parameter. With no selection the property
                // returns null, so no menu is shown.
                ContextMenu acgnContextMenu = null;
                if (SelectedAcgn != null)
                {
                    acgnContextMenu = new ContextMenu();
                    MenuItem acgnMenu = new MenuItem();
                    acgnMenu.Header = "Редактировать";
                    acgnMenu.Command = EditAcgnCommand;
                    acgnMenu.CommandParameter = SelectedAcgn;
                    acgnContextMenu.Items.Add(acgnMenu);
                    acgnContextMenu.Items.Add(new Separator());
                    acgnMenu = new MenuItem();
                    acgnMenu.Header = "Создать";
                    acgnMenu.Command = CreateAcgnCommand;
                    acgnMenu.CommandParameter = SelectedAcgn;
                    acgnContextMenu.Items.Add(acgnMenu);
                }
                else if (SelectedStandartObject != null)
                {
                    acgnContextMenu = new ContextMenu();
                    MenuItem acgnMenu = new MenuItem();
                    acgnMenu = new MenuItem();
                    acgnMenu.Header = "Создать";
                    acgnMenu.Command = CreateAcgnCommand;
                    acgnMenu.CommandParameter = SelectedStandartObject;
                    acgnContextMenu.Items.Add(acgnMenu);
                }
                return acgnContextMenu;
            }
        }

        /// <summary>
        /// Builds WPF menu items for the group-name panel from the base class's business-object
        /// transition items.
        /// </summary>
        private List<object> _GetAcgnMenuItemsFromMetaData()
        {
            if (m_SelectedObjectsForContextMenu == null)
            {
                m_SelectedObjectsForContextMenu = new List<IBDObjectReference>();
            }
            // Clearing first keeps the inherited selection list down to the current group name.
            // The transition query takes no arguments, so the selection and base type are staged
            // in these inherited fields just before it. _AcgnBaseTypeID is the fallback when no
            // group name is selected.
            m_SelectedObjectsForContextMenu.Clear();
            m_CurrentBaseTypeID = _AcgnBaseTypeID;
            if (SelectedAcgn != null)
            {
                m_SelectedObjectsForContextMenu.Add(SelectedAcgn);
                m_CurrentBaseTypeID = SelectedAcgn.TypeID;
            }
            var itms = GetBusinessObjectTransitionsContextMenuItems();
            List<object> menuItemsList = new List<object>();
            foreach (var itm in itms)
            {
                menuItemsList.Add(_GetMenuItemFromViewModelMenuItem(itm));
            }
            return menuItemsList;
        }

        private List<object> _GetAcgnMenuItemsFromReportTransitions()
        {
            List<object> objs = new List<object>();

            return objs;
        }

        /// <summary>
        /// Converts one view-model menu item. Separators become Separator; other items copy header,
        /// enabled state, command and parameter, and their children are converted recursively, so
        /// the nesting of the result matches the input.
        /// </summary>
        private object _GetMenuItemFromViewModelMenuItem(IViewModelMenuItem itm)
        {
            if (itm.IsSeparator)
            {
                return new Separator();
            }
            MenuItem mi = new MenuItem();
            mi.Header = itm.Header;
            mi.IsEnabled = itm.Enabled;
            mi.Command = itm.ItemCommand;
            mi.CommandParameter = itm.ItemCommandParameter;
            if (itm.ChildrenItems != null && itm.ChildrenItems.Count > 0)
            {
                foreach (var chitm in itm.ChildrenItems)
                {
                    mi.Items.Add(_GetMenuItemFromViewModelMenuItem(chitm));
                }
            }
            return mi;

        }

        #region Групповые имена

        /// <summary>
        /// проверка на действующее на дату групповое имя
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool _filterAcgnNotActual(object obj)
        {
            // Nodes that are not group names, such as standard objects, always pass, so the tree
            // keeps its roots. A group name passes only when SostId equals the Active state value.
            bool ok = true;
            RSimpleAcgn simpleAcgn = obj as RSimpleAcgn;
            if (simpleAcgn != null)
            {
                // действующие - простая проверка на состояние
                ok = ((int)RAccountTypeState.Active == simpleAcgn.SostId);
            }
            return ok;
        }

        /// <summary>
        /// новое групповое имя (запомним объект что бы позиционироваться на него)
        /// </summary>
        private RAccountType _newAcgn = null;

        /// <summary>
        /// обработка событий групповых имен
        /// </summary>
        /// <param name="e">Событие - результат изменения объекта</param>
        private void _OnEventRAccountType(IEvent e)
        {
            // Each event object is handled according to the event's type; event types not listed
            // here are ignored.
            foreach (IEventObject eObj in e.Objects)
            {
                switch (e.EventType)
                {

                    case REventType.Modified:
                    case REventType.Deleted:
                        // Modified and Deleted share this path. The business object is fetched by
                        // ID and reloaded, and its fields are copied onto the matching cached
                        // simple item, so the tree shows the new values without rebuilding. When
                        // the factory returns null, nothing is done.
                        RAccountType edtAcgn = REnvironment.Current.BusinessObjectFactory.GetObject<RAccountType>(eObj.ObjectID);
                        if (edtAcgn != null)
                        {
                            edtAcgn.Load();
                            // найдём такого в коллекции
                            SimpleAcgnCollection edtColl = SimpleAcgnCollection.GetSimpleAcgnCollection();
                            // FirstOrDefault gives null when the shared group-name collection has
                            // no item with this ID; then no attributes are copied and no refresh
                            // runs.
                            RSimpleAcgn edtSAcgn = edtColl.FirstOrDefault(itm => itm.ID == edtAcgn.ID);
                            if (edtSAcgn != null)
                            {
                                // заменим атоирбуты
                                edtSAcgn.Name = edtAcgn.Name;
                                edtSAcgn.SostId = edtAcgn.SostId;
                                edtSAcgn.Comment = edtAcgn.Comment;
                                edtSAcgn.MemberType = edtAcgn.MemberType;
                                edtSAcgn.TypeDescription = edtAcgn.TypeDescription;
                                edtSAcgn.IsKeepBilling = edtAcgn.IsKeepBilling;
                                edtSAcgn.IsSaldo = edtAcgn.IsSaldo;
                                edtSAcgn.IsValidateResidues = edtAcgn.IsValidateResidues;
                                edtSAcgn.OpenAuto = edtAcgn.OpenAuto;
                                edtSAcgn.OpenAlter = edtAcgn.OpenAlter;
                                edtSAcgn.IsTech = edtAcgn.IsTech;
                                edtSAcgn.IsCashAccount = edtAcgn.IsCashAccount;
                                edtSAcgn.NameCategory = edtAcgn.NameCategory;
                                edtSAcgn.NameParentAccountType = edtAcgn.NameParentAccountType;
                            }
                            // A state value above 1 is treated as no longer active.
                            // CallVirtMainThreadMethod is called with null, the case
                            // VirtMainThreadMethod handles by reapplying the active filters, so
                            // the item can drop out of the tree.
                            if (edtSAcgn != null && edtSAcgn.SostId > 1)
                            {
                                // объект не действующий - нужно перечитать
                                CallVirtMainThreadMethod(null);
                            }
                            // Raised for every modified or deleted group name the factory returns,
                            // so bindings on the selected node re-read even when the change was to
                            // a different item.
                            this.NotifyPropertyChanged(() => SelectedAcgnTreeItem);
                        }
                        break;
                    case REventType.New:
                        // For a new record, the collection is fetched with the true argument and
                        // then searched for the new ID; First expects that ID to be present.
                        RAccountType newAcgn = (RAccountType.GetAccountType(eObj.ObjectID) as RAccountType);
                        if (newAcgn != null)
                        {
                            // найдём такого в коллекции
                            SimpleAcgnCollection newColl = SimpleAcgnCollection.GetSimpleAcgnCollection(true);
                            RSimpleAcgn newSAcgn = newColl.First(itm => itm.ID == newAcgn.ID);
                            // Selection jumps to the new item only when this view model saved it:
                            // OkAcgnExecute stores the created object in _newAcgn, and the names
                            // are compared. Example: saving a new group name named X in Create
                            // mode and then receiving a New event for an item named X selects that
                            // item. An item created elsewhere under another name leaves the
                            // selection alone.
                            if (newSAcgn != null)
                            {
                                // это по просьбе заказчика, чтобы курсор прыгал на созданный счёт
                                if (_newAcgn != null && newSAcgn.Name == _newAcgn.Name)
                                {
                                    // обработка события нового счета 
                                    CallVirtMainThreadMethod(newSAcgn);
                                }
                            }
                        }
                        break;
                }
            }
        }

        #region RefreshAcgnsCommand
        /// <summary>
        /// команда обновления списка групповых имен
        /// </summary>
        public ICommand RefreshAcgnsCommand
        {
            get
            {
                // Each read of the property returns a new command instance, with no CanExecute
                // check.
                return new RDelegateCommand(
                              () => RefreshAcgns());
            }
        }

        /// <summary>
        /// выполняет обновление списка групповых имен с сохранением позиционирования
        /// </summary>
        private void RefreshAcgns()
        {
            // Order matters. The position is saved while the old tree still exists, the selection
            // is cleared, and the backing collection is dropped so the next read rebuilds it with
            // the filter. Then the shared group-name list is refreshed and bindings are told. Only
            // after that is the saved position looked up in the new tree.
            _saveSelectedAcgnStack();
            SelectedAcgnTreeItem = null;
            _acgnHierarchyCollection = null;
            SimpleAcgnCollection.RefreshAcgnCollection();
            NotifyPropertyChanged(() => AcgnHierarchyCollection);
            _restoreSelectedAcgnStack();
            // If restoring found nothing, falls back to the first root. The lazy getter would pick
            // the same node, but assigning it here also raises the dependent notifications.
            if (SelectedAcgnTreeItem == null && AcgnHierarchyCollection.Count > 0)
            {
                SelectedAcgnTreeItem = AcgnHierarchyCollection[0];
            }
        }
        #endregion

        #region Сохранение и восстановление позиционирования в групповых именах

        /// <summary>
        /// Group name that was selected when _saveSelectedAcgnStack ran, or null when a standard
        /// object was selected.
        /// </summary>
        private RSimpleAcgn _selAcgn = null;
        private RSimpleAcgn _selPrevAcgn = null;
        private RSimpleAcgn _selNextAcgn = null;
        /// <summary>
        /// Standard object that was selected, or that holds the selected group name.
        /// </summary>
        private StdObjectWithAccount _selStdObj = null;

        /// <summary>
        /// Сохранение позиционирования в дереве групповых имен
        /// </summary>
        private void _saveSelectedAcgnStack()
        {
            // For a selected group name, both the item and its parent standard object (found
            // through MemberType) are remembered; First expects that parent to be in the tree.
            // When the selection is neither type, the fields keep their previous values.
            if (SelectedAcgnTreeItem is RSimpleAcgn)
            {
                _selAcgn = SelectedAcgnTreeItem as RSimpleAcgn;
                _selStdObj = AcgnHierarchyCollection.First(obj => obj.ID == _selAcgn.MemberType);
                return;
            }
            if (SelectedAcgnTreeItem is StdObjectWithAccount)
            {
                _selAcgn = null;
                _selStdObj = SelectedAcgnTreeItem as StdObjectWithAccount;
            }
        }

        /// <summary>
        /// Восстановление позиционирования в дереве групповых имен
        /// </summary>
        private void _restoreSelectedAcgnStack()
        {
            // A saved group name is looked up under the parent standard object with the same ID in
            // the rebuilt tree.
            if (_selAcgn != null)
            {
                StdObjectWithAccount stdObj = AcgnHierarchyCollection.First(itm => itm.ID == _selAcgn.MemberType);
                if (stdObj != null)
                {
                    RSimpleAcgn foundAcgn = null;
                    // The loop stops at the same ID or at the first item whose name sorts after
                    // the saved name; if neither is met, foundAcgn is left on the last item.
                    // Example: saved name B with children A and C gives C; with A as the only
                    // child, it gives A. The parent itself is selected only when it has no
                    // children.
                    foreach (RSimpleAcgn itm in stdObj.AcgnCollection)
                    {
                        foundAcgn = itm;
                        if (foundAcgn.ID == _selAcgn.ID || foundAcgn.Name.CompareTo(_selAcgn.Name) > 0)
                        {
                            break;
                        }
                    }
                    if (foundAcgn != null)
                    {
                        SelectedAcgnTreeItem = foundAcgn;
                        return;
                    }
                    SelectedAcgnTreeItem = stdObj;
                }
            }
            else if (_selStdObj != null)
            {
                // With only a standard object saved, the node with the same ID is reselected. If
                // that node is gone, the selection stays unset, and the getter falls back to the
                // first root.
                foreach (StdObjectWithAccount itm in AcgnHierarchyCollection)
                {
                    if (itm.ID == _selStdObj.ID)
                    {
                        SelectedAcgnTreeItem = itm;
                        break;
                    }
                }
            }
        }
        #endregion

        #region EditAcgnCommand

        /// <summary>
        /// команда открытия режима редактирования
        /// </summary>
        public ICommand EditAcgnCommand
        {
            get
            {
                // A new command is created on each read. The parameter is expected to be the full
                // group name object, which is what AcgnContextMenu passes (SelectedAcgn).
                return new RDelegateCommand(
                              obj => EditAcgnExecute(obj), obj => EditAcgnCanExecute(obj));
            }
        }
        /// <summary>
        /// может ли отработать команда открытия режима карточки/редактирования
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool EditAcgnCanExecute(object obj)
        {
            // Only an active group name can be edited. Standard object nodes never
            // enable this command.
            bool ok = (obj is RAccountType);

            if (ok)
            {
                RAccountType acgn = obj as RAccountType;
                ok = (acgn.Sost == RAccountTypeState.Active);
            }
            return ok;
        }
        /// <summary>
        /// выполняет открыте режима карточки/редактирования
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void EditAcgnExecute(object obj)
        {
            // Switching to Edit and then notifying SelectedAcgn makes the getter see a mode change
            // and fetch an editable instance through CreateObject.
            AcgnWorkMode = WorkMode.Edit;
            NotifyPropertyChanged(() => SelectedAcgn);
        }
        #endregion

        #region CancelAcgnCommand
        /// <summary>
        /// команда переводит в режим простого чтения
        /// </summary>
        public ICommand CancelAcgnCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => CancelAcgnExecute(obj), obj => CancelAcgnCanExecute(obj));
            }
        }
        /// <summary>
        /// может ли отработать команда переводу в режим простого чтения
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool CancelAcgnCanExecute(object obj)
        {
            // Cancelling is offered only for a full group name while creating or editing.
            return ((obj is RAccountType) && (AcgnWorkMode == WorkMode.Create || AcgnWorkMode == WorkMode.Edit));
        }
        /// <summary>
        /// выполняет отмену действий и перевод в режим просмотра
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void CancelAcgnExecute(object obj)
        {
            bool ok = true;
            RAccountType acgn = (obj as RAccountType);

            // Unsaved changes require a Yes from the user; answering No keeps the current mode and
            // the edited object. Without changes, the mode returns to Read at once. The
            // SelectedAcgn notification then makes the getter rebuild a read-only object, which
            // discards the edited copy.
            if (acgn != null && acgn.NeedToSave)
            {
                ok = true;
                MessageBoxServiceResult result = ShowMessageWindow("Есть не сохраненные изменения. Вы действительно хотите прервать редактирование?", "Подтверждение операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                if (result == MessageBoxServiceResult.No) ok = false;
                if (ok)
                {
                    AcgnWorkMode = WorkMode.Read;
                    NotifyPropertyChanged(() => SelectedAcgn);
                }
            }
            else
            {
                AcgnWorkMode = WorkMode.Read;
                NotifyPropertyChanged(() => SelectedAcgn);
            }
        }
        #endregion

        #region OkAcgnCommand

        /// <summary>
        /// команда сохранения изменений в базу
        /// </summary>
        public ICommand OkAcgnCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => OkAcgnExecute(obj), obj => OkAcgnCanExecute(obj));

            }
        }

        /// <summary>
        /// может ли отработать команда сохранения изменений в базу
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool OkAcgnCanExecute(object obj)
        {
            // Saving is offered only for a group name with pending changes and no validation
            // errors, and only while the panel is in Create or Edit mode. Validate runs each time
            // CanExecute is queried.
            bool ok = ((obj is RAccountType)
                        && (obj as RAccountType).NeedToSave
                        && ((obj as RAccountType).Validate().Count == 0)
                        && (AcgnWorkMode == WorkMode.Create || AcgnWorkMode == WorkMode.Edit));
            return ok;
        }

        /// <summary>
        /// выполняет сохранения изменений в базу
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void OkAcgnExecute(object obj)
        {
            RAccountType baseObj = (obj as RAccountType);
            if (baseObj != null && baseObj.NeedToSave)
            {
                bool ok = true;
                // Warns only when balance keeping was on at load and is now off. An original true
                // with an edited false asks for extra confirmation; an original false with an
                // edited true goes straight to the normal confirmation. A No to either prompt
                // skips saving.
                if (_isSaldoOriginal && _isSaldoOriginal != baseObj.IsSaldo)
                {
                    // групповое имя вести остаток - изменен флаг 
                    MessageBoxServiceResult result = ShowMessageWindow("Внимание!\nВы поменяли значение флага 'Вести остаток'.\nОстатки и обороты по счетам этого группового имени расчитываться не будут.\nВы уверенны в своих действиях?", "Групповое имя счёта. Расчет оборотов.", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Warning);
                    ok = (result == MessageBoxServiceResult.Yes);
                }
                if (ok)
                {
                    MessageBoxServiceResult result = ShowMessageWindow("Вы действительно хотите сохранить изменения в Групповом имени?", "Подтверждение операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                    ok = (result == MessageBoxServiceResult.Yes);
                }
                if (ok)
                {
                    // The save runs on a pooled provider disposed by using, inside a transaction
                    // started with ScriptState. On any exception the transaction is rolled back,
                    // the error is shown, and _newAcgn keeps its previous value.
                    using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        try
                        {
                            prov.BeginTransaction(ScriptState);
                            baseObj.Save(prov);
                            prov.Commit();
                            // Remembering the saved object in Create mode lets
                            // _OnEventRAccountType recognise the New event by name and move the
                            // selection to the created item. Any other mode clears the reference,
                            // so later New events are not matched.
                            if (AcgnWorkMode == WorkMode.Create)
                            {
                                // обработка события нового счета (!запомним объект что бы позиционироваться на него)
                                _newAcgn = baseObj;
                            }
                            else
                            {
                                _newAcgn = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            prov.Rollback();
                            REnvironment.Current.ShowExceptionMessage(ex);
                        }
                    }
                }

                // Whatever the outcome, including a declined prompt or a failed save, the panel
                // returns to Read. SelectedAcgn is rebuilt as a read-only object, so unsaved edits
                // are dropped.
                AcgnWorkMode = WorkMode.Read;
                NotifyPropertyChanged(() => SelectedAcgn);
            }
            AcgnWorkMode = WorkMode.Read;
            NotifyPropertyChanged(() => SelectedAcgn);
        }

        #endregion

        #region DeleteAcgnCommand
        /// <summary>
        /// команда удаления существующего групового имени
        /// </summary>
        public ICommand DeleteAcgnCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => DeleteAcgnExecute(obj), obj => DeleteAcgnCanExecute(obj));
            }
        }
        /// <summary>
        /// может ли отработать команда удаления существующего групового имени
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool DeleteAcgnCanExecute(object obj)
        {
            // Deletion, like editing, is allowed only for a group name in the Active state.
            bool ok = (obj is RAccountType);

            if (ok)
            {
                RAccountType acgn = obj as RAccountType;
                ok = (acgn.Sost == RAccountTypeState.Active);
            }

            return ok;
        }
        /// <summary>
        /// выполняет удаление существующего групового имени
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void DeleteAcgnExecute(object obj)
        {
            RAccountType baseObj = (obj as RAccountType);
            if (baseObj != null)
            {
                bool ok = true;
                string s = "Вы действительно хотите удалить Групповое имя?";
                
                // Declining the prompt skips the transaction but still resets the mode below.
                MessageBoxServiceResult result = ShowMessageWindow(s, "Подтверждение операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                ok = (result == MessageBoxServiceResult.Yes);
                
                if (ok)
                {
                    using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        try
                        {
                            prov.BeginTransaction(ScriptState);
                            // Deletion goes through DeleteAccountType inside a transaction; a
                            // failure is rolled back and the error shown. Nothing in the tree is
                            // changed by this method itself.
                            baseObj.DeleteAccountType(prov);
                            prov.Commit();
                        }
                        catch (Exception ex)
                        {
                            prov.Rollback();
                            REnvironment.Current.ShowExceptionMessage(ex);
                        }
                    }
                }
                AcgnWorkMode = WorkMode.Read;
                NotifyPropertyChanged(() => SelectedAcgn);
            }
            AcgnWorkMode = WorkMode.Read;
            NotifyPropertyChanged(() => SelectedAcgn);
        }
        #endregion

        #region CreateAcgnCommand
        /// <summary>
        /// команда создания нового группового имени
        /// </summary>
        public ICommand CreateAcgnCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => CreateAcgnExecute(obj), obj => CreateAcgnCanExecute(obj));
            }
        }
        /// <summary>
        /// может ли отработать команда создания нового группового имени
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool CreateAcgnCanExecute(object obj)
        {
            // Enabled for a full group name or a standard object node; either way, the new item is
            // placed under the same standard object.
            return (obj is RAccountType || obj is StdObjectWithAccount);
        }
        /// <summary>
        /// выполняет создание нового группового имени
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void CreateAcgnExecute(object obj)
        {
            // From a group name, the new placeholder takes that group name's MemberType, so it
            // lands under the same standard object; from a standard object node, the node's ID is
            // used. The mode must be Create before the placeholder is selected, because the
            // selection change makes SelectedAcgn build a new object only in Create mode.
            if (obj is RAccountType)
            {
                RAccountType acgn = (obj as RAccountType);
                AcgnWorkMode = WorkMode.Create;
                RSimpleAcgn sAcgn = new RSimpleAcgn();
                sAcgn.MemberType = acgn.MemberType;
                SelectedAcgnTreeItem = sAcgn;
            }
            else if (obj is StdObjectWithAccount)
            {
                StdObjectWithAccount stdObj = (obj as StdObjectWithAccount);
                AcgnWorkMode = WorkMode.Create;
                RSimpleAcgn sAcgn = new RSimpleAcgn();
                sAcgn.MemberType = stdObj.ID;
                SelectedAcgnTreeItem = sAcgn;
            }
        }
        #endregion

        #region DblClickListAcgnCommand
        /// <summary>
        /// команда двойного щелчка - выбор группового имени
        /// </summary>
        public ICommand DblClickListAcgnCommand
        {
            get
            {
                return new RDelegateCommand(
                              (parameter) => DblClickListAcgn(parameter));
            }
        }

        /// <summary>
        /// команда двойного щелчка - выбор группового имени
        /// </summary>
        /// <param name="parameter">выбранное групповое имя</param>
        private void DblClickListAcgn(object parameter)
        {
            // Only group names can be selected this way; other parameters are ignored.
            RSimpleAcgn selAcgn = parameter as RSimpleAcgn;
            if (selAcgn != null)
            {
                SelectedAcgnTreeItem = selAcgn;
            }
        }

        #endregion

        #region SaveFileAcgnCommand
        /// <summary>
        /// команда сохранения в файл группового имени
        /// </summary>
        public ICommand SaveFileAcgnCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => SaveFilehAcgnsExecute(obj), obj => SaveFilehAcgnsCanExecute(obj));
            }
        }

        /// <summary>
        /// может ли отработать команда сохранения в файл группового имени
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool SaveFilehAcgnsCanExecute(object obj)
        {
            // Export works from the simple tree item, so it is enabled for any group name
            // parameter, regardless of state or mode.
            bool ok = false;
            RSimpleAcgn sAcgn = obj as RSimpleAcgn;
            ok = sAcgn != null;

            return ok;
        }

        /// <summary>
        /// выполняет сохранения в файл группового имени
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void SaveFilehAcgnsExecute(object obj)
        {
            // выбранный групповой счёт
            RSimpleAcgn sAcgn = obj as RSimpleAcgn;
            if (sAcgn == null) return;

            // покажем диалог
            string shrtFileName = string.Format("{0}_{1}.RAccountTypeXML", sAcgn.ID, sAcgn.Name);
            // The suggested name is built from ID and name (for example, ID 12 and name Cash give
            // 12_Cash.RAccountTypeXML) and is passed through Helper.GetCorrectFileName by the
            // dialog helper. An empty result means the dialog was cancelled, and nothing runs.
            string fileName = _getFileNameSave(shrtFileName);
            if (!string.IsNullOrEmpty(fileName))
            {
                // на сохранение объекта
                ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.RAccountType_Save);

                // The draft documents name the objects for the save operation: first the group
                // name itself, with _AcgnBaseTypeID as its base type.
                ICollection<IDraftOperationDocument> draftDocuments = new List<IDraftOperationDocument>();
                IDraftOperationDocument draftDoc = ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
                draftDoc.PrimaryObjectID = sAcgn.ID;
                draftDoc.PrimaryObjectBaseTypeID = _AcgnBaseTypeID;
                draftDocuments.Add(draftDoc);

                // The full object is obtained through the current AcgnWorkMode. When that yields
                // null, or the object has no Metric, only the group name document is sent;
                // otherwise the metric is added with its own TypeID.
                RAccountType acgn = _getAcgnFromSimpleAcgn(sAcgn);
                if (acgn != null && acgn.Metric != null)
                {
                    draftDoc = ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
                    draftDoc.PrimaryObjectID = acgn.Metric.ID;
                    draftDoc.PrimaryObjectBaseTypeID = acgn.Metric.TypeID;
                    draftDocuments.Add(draftDoc);
                }

                // свойства для сохранения/выгрузки объекта
                INamedNullableValueList inputParameters = new RNamedNullableValueList();

                // Сохранять в одну сессию
                RNamedNullableValue inputParam = new RNamedNullableValue("СохранятьВОдинФайл", new NumberWrapper(1));
                // The operation receives two named values: a numeric flag of 1 and the full path
                // chosen in the dialog.
                inputParameters.Add(inputParam);

                // Путь для сохранения сессии на локальном диске.
                inputParam = new RNamedNullableValue("ИмяФайла", new StringWrapper(fileName));
                inputParameters.Add(inputParam);

                // Выполнения операции
                OperationEngineHelper.StartServiceBankOperation(this, typicalOperation, inputParameters, draftDocuments);
            }
        }

        /// <summary>
        /// вызывает стандартный диалог сохранения файла
        /// </summary>
        /// <param name="shrtFileName">короткое имя файл</param>
        /// <returns></returns>
        private string _getFileNameSave(string shrtFileName)
        {
            // Returns the full path chosen in the dialog, or an empty string on cancel or close.
            // ShowDialog returns a nullable bool, and only an explicit true counts as a choice.
            string s = shrtFileName;
            SaveFileDialog sfd = new SaveFileDialog();

            // The filter string pairs labels with patterns separated by the vertical bar. It
            // offers the group-name export extension first, then a wider pattern, plain XML and
            // all files.
            sfd.Filter = "Файлы выгрузки групповых имен|*.RAccountTypeXML|Файлы выгрузок|*.*?XML|XML-файлы|*.xml|Все файлы|*.*";
            sfd.DefaultExt = "*.RAccountTypeXML";
            sfd.FileName = Helper.GetCorrectFileName(shrtFileName);
            sfd.Title = "Выгрузка группового имени.";
            // The dialog is owned by the application's main window.
            bool? res = sfd.ShowDialog(Application.Current.MainWindow);
            if (res.HasValue && res.Value)
            {
                s = sfd.FileName;
            }
            else s = string.Empty;
            return s;
        }
        #endregion

        #region LoadFileAcgnCommand
        /// <summary>
        /// команда загрузки из файла группового имени
        /// </summary>
        public ICommand LoadFileAcgnCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => LoadFilehAcgnsExecute(obj), obj => LoadFilehAcgnsCanExecute(obj));
            }
        }

        /// <summary>
        /// может ли отработать команда загрузки из файла группового имени
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool LoadFilehAcgnsCanExecute(object obj)
        {
            // Import is always available; no selection is needed.
            return true;
        }

        /// <summary>
        /// выполняет выгрузки из файла группового имени
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void LoadFilehAcgnsExecute(object obj)
        {
            // Runs the load operation with an empty parameter list and an empty draft document
            // list.
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.RAccountType_Load);

            ICollection<IDraftOperationDocument> draftDocuments = new List<IDraftOperationDocument>();
            IDraftOperationDocument draftDoc = ServiceLocator.Instance.Resolve<IDraftOperationDocument>();

            // свойства для сохранения/выгрузки объекта
            INamedNullableValueList inputParameters = new RNamedNullableValueList();

            // Выполнения операции
            OperationEngineHelper.StartServiceBankOperation(this, typicalOperation, inputParameters, draftDocuments);
        }
        #endregion

        #region OkFilterAcgnCommand
        /// <summary>
        /// команда применения фильтра
        /// </summary>
        public ICommand OkFilterAcgnCommand
        {
            get
            {
                return new RDelegateCommand(
                              () => OkFilterAcgn());
            }
        }

        /// <summary>
        /// выполняет применения фильтра
        /// </summary>
        private void OkFilterAcgn()
        {
            // Same save-and-restore as RefreshAcgns, but without rebuilding. The position is
            // saved, the selection cleared, the collection's IsFiltered switched to the panel flag
            // and the tooltip updated; then the position is restored in the refiltered tree and
            // the panel closed. When the saved name is now hidden, restoring lands on the next
            // name in sort order.
            _saveSelectedAcgnStack();
            SelectedAcgnTreeItem = null;
            AcgnHierarchyCollection.IsFiltered = IsFilteredAcgns;
            if (IsFilteredAcgns)
            {
                FilterAcgnToolTip = "Только действующие.";
            }
            else
            {
                FilterAcgnToolTip = "Все элементы.";
            }
            _restoreSelectedAcgnStack();
            CloseFilterAcgn();
        }

        #endregion

        #region CloseFilterAcgnCommand
        /// <summary>
        /// команда закрытия фильтра для групповых имен
        /// </summary>
        public ICommand CloseFilterAcgnCommand
        {
            get
            {
                return new RDelegateCommand(
                              () => CloseFilterAcgn());
            }
        }
        /// <summary>
        /// выполняет закрытие фильтра для групповых имен
        /// </summary>
        private void CloseFilterAcgn()
        {
            // Only hides the panel. IsFilteredAcgns is not reverted, and the tree follows the flag
            // only after OkFilterAcgn.
            IsFilterAcgnOpen = false;
        }
        #endregion

        #endregion

        #region Счета плана счетов

        /// <summary>
        /// предыдущий фильтр представления
        /// </summary>
        private Predicate<object> _oldFilter = null;

        /// <summary>
        /// коллекция счетов плана счетов
        /// </summary>
        public ICollectionView AccCollection
        {
            get
            {
                // Every read builds a new view over the shared simple account collection, so each
                // AccCollection notification gives bindings a freshly filtered and sorted view.
                ICollectionView view = RSimpleAccPlanAccountCollection.GetSimpleAccPlanCollection().CreateView();
                // The view's existing filter is stored in _oldFilter before CustomFilter replaces
                // it.
                _oldFilter = view.Filter;
                view.Filter = new Predicate<object>(CustomFilter);
                // Top-level items are sorted by Name in ascending order.
                view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                // Resets the date filter on each read. Delegate equality compares target and
                // method, so assigning the same method again is not a change for the FilterAcc
                // setter, and no extra AccCollection notification is raised from inside this
                // getter.
                FilterAcc = _filterNotActualAcc;
                return view;
            }
        }

        /// <summary>
        /// Raises AccCollection so bindings fetch a new view. With IsRefreshChild true, it also
        /// walks the top-level items of a freshly built view and asks each one to refresh its child
        /// collection. VirtMainThreadMethod passes false when only a top-level item changed.
        /// </summary>
        public void NotifyAccPlanCollection(bool IsRefreshChild = true)
        {
            NotifyPropertyChanged("AccCollection");
            if (IsRefreshChild)
            {
                foreach (RSimpleAccPlanAccount itm in AccCollection)
                {
                    itm.NotifyAccPlanCollection();
                }
            }
        }

        /// <summary>
        /// фильтр представления: элементы верхнего уровня с учетом фильтра действующих
        /// </summary>
        /// <param name="obj">элемент</param>
        /// <returns>признак отображения</returns>
        private bool CustomFilter(object obj)
        {
            bool ok = true;
            if (_oldFilter != null)
            {
                ok = _oldFilter(obj);
            }
            RSimpleAccPlanAccount simpleAcc = obj as RSimpleAccPlanAccount;
            // Only top-level items, those with IdParent of -1, pass at this level; children are
            // reached through each item's own collection.
            ok = simpleAcc != null && simpleAcc.IdParent == -1;
            // The date filter applies only when IsFiltered is on and a predicate is set; otherwise
            // every top-level item is shown.
            bool isFiltered = _isFiltered && _filterAcc != null;
            if (ok)
            {
                if (isFiltered)
                {
                    ok = _filterAcc(obj);
                }
            }
            return ok;
        }

        #region isFiltered
        /// <summary>
        /// применять ли фильтр
        /// </summary>
        private bool _isFiltered = false;
        /// <summary>
        /// применять ли фильтр
        /// </summary>
        public bool IsFiltered
        {
            get { return _isFiltered; }
            set
            {
                // Each change notifies AccCollection, which rebuilds the view and so re-runs
                // CustomFilter with the new flag.
                _isFiltered = value;
                NotifyPropertyChanged("AccCollection");
            }
        }
        #endregion

        /// <summary>
        /// фильтр
        /// </summary>
        private Predicate<object> _filterAcc = null;
        /// <summary>
        /// фильтр
        /// </summary>
        public Predicate<object> FilterAcc
        {
            get { return _filterAcc; }
            set
            {
                // Notifies only when the predicate actually changes, is not null and filtering is
                // on. Setting it while IsFiltered is off takes effect at the next rebuild.
                if (_filterAcc != value)
                {
                    _filterAcc = value;
                    if (_filterAcc != null && _isFiltered)
                    {
                        NotifyPropertyChanged("AccCollection");
                    }
                }
            }
        }

        /// <summary>
        /// проверка на действующий на дату счет плана счетов
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool _filterNotActualAcc(object obj)
        {
            // Objects that are not accounting elements always pass.
            bool ok = true;
            RSimpleAccPlanAccount simpleAcc = obj as RSimpleAccPlanAccount;
            // An item counts as current on FilteredDate when it started on or before that day and
            // ends strictly after it; a missing date on either side counts as open. Example: begin
            // and end both on day D give false on day D, since the end is not after D. Time of day
            // is dropped from both dates.
            if (simpleAcc != null)
            {
                // действующие датам - начало счета меньше или равно дате операционного дня и конец больше даты операционного дня
                ok = (!simpleAcc.BeginDate.HasValue || simpleAcc.BeginDate.Value.Date <= FilteredDate) && (!simpleAcc.EndDate.HasValue || simpleAcc.EndDate.Value.Date > FilteredDate);
            }
            return ok;
        }

        /// <summary>
        /// актуальная на дату
        /// </summary>
        public DateTime FilteredDate
        {
            // Raises only FilteredDate. The account view is filtered against the new date when
            // AccCollection is next notified and rebuilt.
            get
            {
                return _filteredDate;
            }
            set
            {
                _filteredDate = value;
                this.RaisePropertyChanged(() => FilteredDate);
            }
        }
        #endregion

        #region Выбранный счет

        /// <summary>
        /// выбран ли элемент плана счетов брал
        /// </summary>
        private bool _isSelectedAccPlan = false;
        /// <summary>
        /// выбран ли элемент плана счетов брал
        /// </summary>
        public bool IsSelectedAccPlan
        {
            get
            {
                return _isSelectedAccPlan;
            }
            set
            {
                if (_isSelectedAccPlan != value)
                {
                    _isSelectedAccPlan = value;
                    this.RaisePropertyChanged(() => IsSelectedAccPlan);
                    // Dependent properties are raised only when the panel becomes selected, so
                    // switching to it re-reads the element and its menu.
                    if (_isSelectedAccPlan)
                    {
                        this.RaisePropertyChanged(() => SelectedElement);
                        this.RaisePropertyChanged(() => AccPlanContextMenu);
                    }
                }
            }
        }

        /// <summary>
        /// выбранный счет плана счетов
        /// </summary>
        private RSimpleAccPlanAccount _selectedAcc = null;
        /// <summary>
        /// выбранный счет плана счетов
        /// </summary>
        public RSimpleAccPlanAccount SelectedAcc
        {
            get
            {
                // When nothing is selected, lazily takes the first non-null top-level item of a
                // newly built view. Since each read of AccCollection builds a view, this runs on
                // every read while the selection is null.
                if (_selectedAcc == null && !AccCollection.IsEmpty)
                {
                    foreach (RSimpleAccPlanAccount itm in AccCollection)
                    {
                        if (itm != null)
                        {
                            _selectedAcc = itm;
                            break;
                        }
                    }
                }
                return _selectedAcc;
            }
            set
            {
                // SelectedAccount and the menus are derived from this, so they are raised with it.
                if (_selectedAcc != value)
                {
                    _selectedAcc = value;
                    this.RaisePropertyChanged(() => SelectedAcc);
                    this.RaisePropertyChanged(() => SelectedAccount);
                    this.RaisePropertyChanged(() => AccPlanContextMenu);
                }
            }
        }

        /// <summary>
        /// выбранный счет плана счетов
        /// </summary>
        private RAccountingPlanAccount _selectedAccount = null;
        /// <summary>
        /// выбранный счет плана счетов
        /// </summary>
        public RAccountingPlanAccount SelectedAccount
        {
            get
            {
                if (SelectedAcc != null)
                {
                    RSimpleAccPlanAccount sacc = SelectedAcc;
                    // Same caching as SelectedAcgn: the element is rebuilt on a change of
                    // selection, mode or ID. In Read the factory is asked through GetObject, in
                    // Edit through CreateObject for the same ID.
                    if (_selectedAccount == null || _oldAccWorkMode != AccWorkMode || _selectedAccount.ID != sacc.ID)
                    {
                        _selectedAccount = _getAccountingCBFromSimpleAccount(sacc);
                        _oldAccWorkMode = AccWorkMode;
                    }
                }
                else _selectedAccount = null;
                return _selectedAccount;
            }
        }

        /// <summary>
        /// получение элемента плана счетов из простого с учетом режима работы
        /// </summary>
        /// <param name="sacc">простой элемент плана счетов</param>
        /// <returns>элемент плана счетов</returns>
        private RAccountingPlanAccount _getAccountingCBFromSimpleAccount(RSimpleAccPlanAccount sacc)
        {
            RAccountingPlanAccount acc = null;
            if (sacc != null)
            {
                // A positive ID in Create mode, or an ID not above zero outside Create mode,
                // matches no branch, and the result is null.
                if (sacc.ID > 0)
                {
                    switch (AccWorkMode)
                    {
                        case WorkMode.Read:
                            acc = REnvironment.Current.BusinessObjectFactory.GetObject<RAccountingPlanAccount>(sacc.ID);
                            break;
                        case WorkMode.Edit:
                            acc = REnvironment.Current.BusinessObjectFactory.CreateObject<RAccountingPlanAccount>(sacc.ID);
                            break;
                    }
                }
                else if (AccWorkMode == WorkMode.Create)
                {
                    // A new element starts with status 1, the value the edit and delete checks
                    // here require. It takes the parent and level held by the placeholder from
                    // CreateAccExecute, the plan from IDAccountingPlan, and the operational date
                    // as its begin date.
                    acc = REnvironment.Current.BusinessObjectFactory.CreateObject<RAccountingPlanAccount>();
                    acc.New = true;
                    acc.IntAccountStatus = 1;
                    acc.ParentAccountId = sacc.IdParent;
                    acc.IntElementLevel = sacc.IntElementLevel;
                    acc.AccountingPlanId = IDAccountingPlan;
                    acc.AccountNodeBeginDate = REnvironment.Current.OperDate;
                }
            }
            return acc;
        }
        #endregion

        #region OkFilterCommand
        /// <summary>
        /// команда применения фильтра счетов 
        /// </summary>
        public ICommand OkFilterCommand
        {
            get
            {
                return new RDelegateCommand(
                              () => OkFilter());
            }
        }

        /// <summary>
        /// выполняет применения фильтра счетов
        /// </summary>
        private void OkFilter()
        {
            // The accounts panel's OK only closes the panel; the account view is filtered through
            // IsFiltered and FilterAcc.
            CloseFilter();
        }
        #endregion

        #region CloseFilterCommand
        /// <summary>
        /// команда закрытия фильтра счетов 
        /// </summary>
        public ICommand CloseFilterCommand
        {
            get
            {
                return new RDelegateCommand(
                              () => CloseFilter());
            }
        }
        /// <summary>
        /// выполняет закрытие фильтра
        /// </summary>
        private void CloseFilter()
        {
            IsFilterOpen = false;
        }
        #endregion

        /// <summary>
        /// показывает, открыто ли поле фильтра в данный момент
        /// </summary>
        private bool _isFilterOpen = false;
        /// <summary>
        /// Open state of the accounts filter panel; the setter always raises PropertyChanged, even
        /// when the value is unchanged.
        /// </summary>
        public bool IsFilterOpen
        {
            get
            {
                return _isFilterOpen;
            }
            set
            {
                _isFilterOpen = value;
                this.RaisePropertyChanged(() => IsFilterOpen);
            }
        }

        #region FilteredElements
        /// <summary>
        /// признак применения фильтрации по структуре плана счетов
        /// </summary>
        private bool _isFilteredElements = false;
        /// <summary>
        /// признак применения фильтрации по структуре плана счетов
        /// </summary>
        public bool IsFilteredElements
        {
            get
            {
                return _isFilteredElements;
            }
            set
            {
                // Raises only its own change. VirtMainThreadMethod reads the flag to decide
                // whether to run OkFilter.
                _isFilteredElements = value;
                this.RaisePropertyChanged(() => IsFilteredElements);
            }
        }

        /// <summary>
        /// Текст подсказки для фильтра
        /// </summary>
        private string _filterToolTip = string.Format(_filterToolTipTemplate, "Все элементы.");
        /// <summary>
        /// Same template as the group-name panel; being static, it is ready before the instance
        /// initializer above formats it.
        /// </summary>
        private static readonly string _filterToolTipTemplate = "Фильтр.\nТекущий: {0}";
        /// <summary>
        /// Текст подсказки для фильтра
        /// </summary>
        public string FilterToolTip
        {
            get
            {
                return _filterToolTip;
            }
            set
            {
                _filterToolTip = value;
                NotifyPropertyChanged(() => FilterToolTip);
            }
        }
        #endregion

        /// <summary>
        /// актуальная на дату
        /// </summary>
        private DateTime _filteredDate = REnvironment.Current.OperDate;

        /// <summary>
        /// предыдущий режим работы для отслеживания перехода между режимами.
        /// </summary>
        private WorkMode _oldAccWorkMode = WorkMode.Read;
        /// <summary>
        /// режим работы в данный момент
        /// </summary>
        private WorkMode _accWorkMode = WorkMode.Read;
        /// <summary>
        /// режим работы в данный момент
        /// </summary>
        public WorkMode AccWorkMode
        {
            get
            {
                return _accWorkMode;
            }
            set
            {
                // As with AcgnWorkMode, callers follow a change with a SelectedAccount
                // notification, so the cached element is rebuilt for the new mode.
                if (_accWorkMode != value)
                {
                    _accWorkMode = value;
                    NotifyPropertyChanged(() => AccWorkMode);
                }
            }
        }

        /// <summary>
        /// всплывающее меню для работы с счетами плана счетов
        /// </summary>
        private ContextMenu _accContextMenu = null;
        /// <summary>
        /// всплывающее меню для работы с счетами плана счетов
        /// </summary>
        public ContextMenu AccContextMenu
        {
            get
            {
                // Built on every read: Edit bound to the current SelectedAccount, a separator, and
                // a Create submenu of element levels.
                ContextMenu accContextMenu = new ContextMenu();

                MenuItem accMenu = new MenuItem();
                accMenu.Header = "Редактировать";
                accMenu.Command = EditAccCommand;
                accMenu.CommandParameter = SelectedAccount;
                accContextMenu.Items.Add(accMenu);

                accContextMenu.Items.Add(new Separator());

                accMenu = new MenuItem();
                accMenu.Header = "Создать";
                accContextMenu.Items.Add(_getCreateMenuItem());
                return accContextMenu;
            }
        }

        private MenuItem _getCreateMenuItem()
        {
            MenuItem createMenu = new MenuItem();
            createMenu.Header = "Создать";
            // Uses levels with ID above zero, ordered by ShortName as strings. Each entry shows
            // StringID and passes the level ID to CreateAcсCommand, whose CanExecute decides which
            // levels are enabled for the current selection.
            var itms = RAccountingPlanAccount.ElementLevels.Where(itm => itm.ID > 0).OrderBy(itm => itm.ShortName);
            foreach (var itm in itms)
            {
                MenuItem mi = new MenuItem();
                mi.Header = itm.StringID;
                mi.Command = CreateAcсCommand;
                mi.CommandParameter = itm.ID;
                createMenu.Items.Add(mi);
            }
            return createMenu;
        }

        /// <summary>
        /// обработка событий элементов плана счетов
        /// </summary>
        /// <param name="e">Событие - результат изменения объекта</param>
        private void _OnEventRAccointingPlanAccount(IEvent e)
        {
            // Same pattern as _OnEventRAccountType, applied to accounting plan elements.
            foreach (IEventObject eObj in e.Objects)
            {
                switch (e.EventType)
                {
                    case REventType.Modified:
                    case REventType.Deleted:
                        // The reloaded element's values, including its begin and end dates, are
                        // copied onto the cached simple element, so the date filter sees the new
                        // period.
                        RAccountingPlanAccount edtAcc = REnvironment.Current.BusinessObjectFactory.GetObject<RAccountingPlanAccount>(eObj.ObjectID);
                        if (edtAcc != null)
                        {
                            edtAcc.Load();
                            // найдём такой в коллекции
                            RSimpleAccPlanAccountCollection edtColl = RSimpleAccPlanAccountCollection.GetSimpleAccPlanCollection();
                            RSimpleAccPlanAccount edtSAcc = edtColl.FirstOrDefault(itm => itm.ID == edtAcc.ID);
                            if (edtSAcc != null)
                            {
                                // заменим атоирбуты
                                edtSAcc.Name = edtAcc.Name;
                                edtSAcc.Description = edtAcc.Description;
                                edtSAcc.IntAccountStatus = edtAcc.IntAccountStatus;
                                edtSAcc.ActivePassiveState = edtAcc.ActivePassiveState;
                                edtSAcc.BeginDate = edtAcc.AccountNodeBeginDate;
                                edtSAcc.EndDate = edtAcc.AccountNodeEndDate;
                                edtSAcc.IsPhisical = edtAcc.IsPhisical;
                                edtSAcc.IsJuridical = edtAcc.IsJuridical;
                                edtSAcc.IsOnlyRub = edtAcc.IsOnlyRub;
                                edtSAcc.RezidentStatus = edtAcc.RezidentStatus;
                                edtSAcc.IntElementLevel = edtAcc.IntElementLevel;
                            }
                            // Any status other than 1 triggers CallVirtMainThreadMethod with null,
                            // the case that reapplies filters in VirtMainThreadMethod.
                            if (edtSAcc != null && edtSAcc.IntAccountStatus != 1)
                            {
                                // объект не действующий - нужно перечитать
                                CallVirtMainThreadMethod(null);
                            }
                        }
                        break;
                    case REventType.New:
                        RAccountingPlanAccount newAcc = REnvironment.Current.BusinessObjectFactory.GetObject<RAccountingPlanAccount>(eObj.ObjectID);
                        if (newAcc != null)
                        {
                            // найдём такой в коллекции
                            RSimpleAccPlanAccountCollection newColl = RSimpleAccPlanAccountCollection.GetSimpleAccPlanCollection(true);
                            // The collection fetched with the true argument is expected to contain
                            // the new ID for First. The selection moves only when the name matches
                            // the element this view model just created, which OkAccExecute stores
                            // in _newAcc.
                            RSimpleAccPlanAccount newSAcc = newColl.First(itm => itm.ID == newAcc.ID);
                            if (newSAcc != null)
                            {
                                // это по просьбе заказчика, чтобы курсор прыгал на созданный счёт
                                if (_newAcc != null && newSAcc.Name == _newAcc.Name)
                                {
                                    // обработка события нового счета
                                    CallVirtMainThreadMethod(newSAcc);
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// новый счёт (запомним объект что бы позиционироваться на него)
        /// </summary>
        private RAccountingPlanAccount _newAcc = null;

        #region EditAccCommand
        /// <summary>
        /// команда
        /// </summary>
        public ICommand EditAccCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => EditAccExecute(obj), obj => EditAccCanExecute(obj));
            }
        }
        /// <summary>
        /// может ли отработать команда
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool EditAccCanExecute(object obj)
        {
            // Only elements with status 1 are editable.
            return (obj is RAccountingPlanAccount && (obj as RAccountingPlanAccount).IntAccountStatus == 1 );
        }
        /// <summary>
        /// выполняет команду
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void EditAccExecute(object obj)
        {
            // Switching to Edit makes SelectedAccount fetch an editable instance on its next read.
            AccWorkMode = WorkMode.Edit;
            NotifyPropertyChanged(() => SelectedAccount);
        }
        #endregion

        #region CancelAccCommand
        /// <summary>
        /// команда
        /// </summary>
        public ICommand CancelAccCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => CancelAccExecute(obj), obj => CancelAccCanExecute(obj));
            }
        }
        /// <summary>
        /// может ли отработать команда
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool CancelAccCanExecute(object obj)
        {
            return ((obj is RAccountingPlanAccount) && (AccWorkMode == WorkMode.Create || AccWorkMode == WorkMode.Edit));
        }
        /// <summary>
        /// выполняет команду
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void CancelAccExecute(object obj)
        {
            RAccountingPlanAccount acc = (obj as RAccountingPlanAccount);
            bool changes = true;
            // Unsaved changes need a Yes from the user. Without changes, the panel returns to Read
            // immediately, and SelectedAccount then reloads a read-only element, which drops the
            // edited copy.
            if (acc != null && acc.NeedToSave)
            {
                MessageBoxServiceResult result = ShowMessageWindow("Есть не сохраненные изменения. Вы действительно хотите прервать редактирование?", "Подтверждение операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                if (result == MessageBoxServiceResult.No) changes = false;
            }
            if (changes)
            {
                AccWorkMode = WorkMode.Read;
                NotifyPropertyChanged(() => SelectedAccount);
            }
        }
        #endregion

        #region OkAccCommand
        /// <summary>
        /// команда
        /// </summary>
        public ICommand OkAccCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => OkAccExecute(obj), obj => OkAccCanExecute(obj));

            }
        }
        /// <summary>
        /// может ли отработать команда
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool OkAccCanExecute(object obj)
        {
            // Validation is not part of this check. OkAccExecute validates and lists the errors
            // instead, so the command stays enabled while the data is invalid.
            return ((obj is RAccountingPlanAccount) && (obj as RAccountingPlanAccount).NeedToSave && (AccWorkMode == WorkMode.Create || AccWorkMode == WorkMode.Edit));
        }
        /// <summary>
        /// выполняет команду
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void OkAccExecute(object obj)
        {
            RAccountingPlanAccount baseObj = (obj as RAccountingPlanAccount);
            if (baseObj != null && baseObj.NeedToSave)
            {
                bool ok = true;
                string s = string.Empty;
                MessageBoxServiceResult result;

                // Both modes validate first and show the error list, returning before any prompt
                // or mode change, so the user stays in the form. Only the wording of the
                // confirmation differs between Edit and Create.
                switch (AccWorkMode)
                {
                    case WorkMode.Edit:
                        if (baseObj.NeedToSave)
                        {
                            var errors = baseObj.Validate();
                            if (errors.Count > 0)
                            {
                                ShowErrors(errors);
                                return;
                            }
                            s = "Вы действительно хотите сохранить изменения Элемента плана счетов?";
                            result = ShowMessageWindow(s, "Подтверждение операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                            ok = (result == MessageBoxServiceResult.Yes);
                        }
                        break;
                    case WorkMode.Create:
                        if (baseObj.NeedToSave)
                        {
                            var errors = baseObj.Validate();
                            if (errors.Count > 0)
                            {
                                ShowErrors(errors);
                                return;
                            }
                            s = "Вы действительно хотите создать новый Элемент плана счетов?";
                            result = ShowMessageWindow(s, "Подтверждение операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                            ok = (result == MessageBoxServiceResult.Yes);
                        }
                        break;
                }
                if (ok)
                {
                    using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        try
                        {
                            prov.BeginTransaction(ScriptState);
                            baseObj.Save(prov);
                            prov.Commit();
                            // In Create mode the saved element is remembered, so the New event
                            // handler can select it by name; otherwise the reference is cleared.
                            if (AccWorkMode == WorkMode.Create)
                            {
                                // обработка события нового счета
                                _newAcc = baseObj;
                            }
                            else
                            {
                                _newAcc = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            prov.Rollback();
                            REnvironment.Current.ShowExceptionMessage(ex);
                        }
                    }
                }
            }
            // Reached after a save, a declined prompt or a failure, but not after validation
            // errors, which return early and leave the form in its mode.
            AccWorkMode = WorkMode.Read;
            NotifyPropertyChanged(() => SelectedAccount);
        }

        #endregion

        #region DeleteAccCommand
        /// <summary>
        /// команда
        /// </summary>
        public ICommand DeleteAccCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => DeleteAccExecute(obj), obj => DeleteAccCanExecute(obj));
            }
        }
        /// <summary>
        /// может ли отработать команда
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool DeleteAccCanExecute(object obj)
        {
            bool ok = (obj is RAccountingPlanAccount);
            if (ok)
            {
                RAccountingPlanAccount acc = obj as RAccountingPlanAccount;
                ok = (acc.IntAccountStatus == 1);
            }
            return ok;
        }
        /// <summary>
        /// выполняет команду
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void DeleteAccExecute(object obj)
        {
            RAccountingPlanAccount baseObj = (obj as RAccountingPlanAccount);
            if (baseObj != null)
            {
                bool ok = true;
                string s = string.Empty;
                // Counts direct children with status 1 through Elements; any open child blocks
                // deletion with an error message. Example: a parent with one open and two closed
                // children gives 1 and is refused.
                int c = baseObj.Elements.Count((RAccountingPlanAccount elem) => elem.IntAccountStatus == 1);
                if (c > 0)
                {
                    s = string.Format("Невозможно удалить элемент плана счетов \"{0}\". Существуют открытые дочерние элементы плана счетов.", baseObj.AccountNumberAndName);
                    ShowMessageWindow(s, "Ошибка удаления элемента плана счетов", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                    ok = false;
                }
                else
                {
                    s = "Вы действительно хотите удалить Элемент плана счетов?";
                    MessageBoxServiceResult result = ShowMessageWindow(s, "Подтверждение операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                    ok = (result == MessageBoxServiceResult.Yes);
                }
                if (ok)
                {
                    using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        try
                        {
                            prov.BeginTransaction(ScriptState);
                            // Deletion runs in a transaction; on failure it is rolled back and the
                            // error shown.
                            baseObj.Delete(prov);
                            prov.Commit();
                        }
                        catch (Exception ex)
                        {
                            prov.Rollback();
                            REnvironment.Current.ShowExceptionMessage(ex);
                        }
                    }
                }
            }
            // The mode is reset even when deletion was refused or declined.
            AccWorkMode = WorkMode.Read;
            NotifyPropertyChanged(() => SelectedAccount);
        }
        #endregion

        #region CreateAcсCommand
        /// <summary>
        /// команда
        /// </summary>
        public ICommand CreateAcсCommand
        {
            get
            {
                return new RDelegateCommand(
                              obj => CreateAccExecute(obj), obj => CreateAccCanExecute(obj));
            }
        }
        /// <summary>
        /// может ли отработать команда
        /// </summary>
        /// <param name="obj">параметр команды</param>
        /// <returns></returns>
        private bool CreateAccCanExecute(object obj)
        {
            // The parameter is a level ID. Anything that is not a boxed int, including null,
            // counts as level 1, which is always allowed.
            int elemLevel = 1;
            if (obj != null && obj is int)
            {
                elemLevel = Convert.ToInt32(obj);
            }
            if (elemLevel == 1)
            {
                return true;
            }
            // Other levels need a selected element whose level ShortName sorts before the
            // requested level's ShortName, compared as strings. Example: selected level 2 and
            // requested level 3 give a negative comparison, so creation is allowed; a requested 2
            // or 1 is refused. As strings, 10 sorts before 9.
            RStandardCollectionItem intElemLevel = RAccountingPlanAccount.ElementLevels.FindByID(elemLevel);
            RSimpleAccPlanAccount curAcc = SelectedAcc;
            if (curAcc == null)
            {
                return false;
            }
            return String.Compare(curAcc.ElementLevel.ShortName, intElemLevel.ShortName) < 0;
        }
        /// <summary>
        /// выполняет команду
        /// </summary>
        /// <param name="obj">параметр команды</param>
        private void CreateAccExecute(object obj)
        {
            int elemLevel = 1;
            if (obj != null && obj is int)
            {
                elemLevel = Convert.ToInt32(obj);
            }
            RStandardCollectionItem intElemLevel = RAccountingPlanAccount.ElementLevels.FindByID(elemLevel);
            // The root case is chosen by the level's ShortName being 1. The placeholder gets
            // IdParent -1, so it becomes a top-level element.
            if (intElemLevel.ShortName == "1")
            {
                // на корень
                RSimpleAccPlanAccount newSAcc = new RSimpleAccPlanAccount();
                newSAcc.IdParent = -1;
                newSAcc.IntElementLevel = intElemLevel.ID;
                // The mode must be Create before SelectedAcc changes. The setter raises
                // SelectedAccount, and the getter builds a new element for an item whose ID is not
                // above zero only in Create mode.
                AccWorkMode = WorkMode.Create;
                SelectedAcc = newSAcc;
                return;
            }
            // Any other level becomes a child of the currently selected element; with nothing
            // selected, nothing happens.
            RSimpleAccPlanAccount curAcc = SelectedAcc;
            if (curAcc != null)
            {
                RSimpleAccPlanAccount newSAcc = new RSimpleAccPlanAccount();
                newSAcc.IdParent = curAcc.ID;
                newSAcc.IntElementLevel = intElemLevel.ID;
                AccWorkMode = WorkMode.Create;
                SelectedAcc = newSAcc;
            }
        }
        #endregion

        #region RefreshAccsCommand
        /// <summary>
        /// команда обновления списка счетов параметр плана и группового имени
        /// </summary>
        public ICommand RefreshAccsCommand
        {
            get
            {
                return new RDelegateCommand(
                              () => RefreshAccs());
            }
        }

        /// <summary>
        /// выполняет команду обновления списка счетов параметр плана и группового имени
        /// </summary>
        private void RefreshAccs()
        {
            // узнаем текущи счёт
            RSimpleAccPlanAccount selAcc = SelectedAcc;
            // The selected element is captured before the notification and then looked up by ID in
            // the shared collection. If it no longer exists, SelectedAcc becomes null, and the
            // getter falls back to the first top-level item.
            NotifyAccPlanCollection();

            if (selAcc != null)
            {
                RSimpleAccPlanAccountCollection _accCollection = RSimpleAccPlanAccountCollection.GetSimpleAccPlanCollection();
                SelectedAcc = _accCollection.FirstOrDefault(itm => itm.ID == selAcc.ID);
            }
        }
        #endregion

        /// <summary>
        /// DblClickListAccsCommand
        /// </summary>
        public ICommand DblClickListAccsCommand
        {
            get
            {
                return new RDelegateCommand(
                              (parameter) => DblClickListAccs(parameter));
            }
        }

        /// <summary>
        /// команда двойного щелчка - выбор счёта
        /// </summary>
        /// <param name="parameter">выбранный счёт</param>
        private void DblClickListAccs(object parameter)
        {
            // Only accounting elements are selected this way; other parameters are ignored.
            RSimpleAccPlanAccount selAcc = parameter as RSimpleAccPlanAccount;
            if (selAcc != null)
            {
                SelectedAcc = selAcc;
            }
        }

        #region Сохранение и восстановления позиционирования в плане счетов

        /// <summary>
        /// Chain from the selected element up to its root, filled by _saveSelectedStack.
        /// </summary>
        private Stack _selectedStack = new Stack();

        /// <summary>
        /// Сохранине стека позиционирования
        /// </summary>
        private void _saveSelectedStack()
        {
            _selectedStack.Clear();
            RSimpleAccPlanAccount sel = SelectedAcc;
            _selectedStack.Push(sel);
            // Walks parent links until IdParent is -1, so the root ends on top of the stack.
            // Example: element 30 under 20 under root 10 gives the pushes 30, 20, 10. It needs a
            // selection and every parent present in the shared collection.
            while (sel.IdParent > -1)
            {
                var simpleAccs = RSimpleAccPlanAccountCollection.GetSimpleAccPlanCollection();
                sel = simpleAccs.First(acc => acc.ID == sel.IdParent);
                _selectedStack.Push(sel);
            }
        }

        private void _restoreSelectedStack()
        {
            if (_selectedStack == null) return;
            // Pops every saved entry, leaving the stack empty.
            while (_selectedStack.Count > 0)
            {
                _selectedStack.Pop();
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// выбран ли групповой счет
        /// </summary>
        private bool _isSelectedAcgn = true;

        /// <summary>
        /// Стартовый конструктор
        /// </summary>
        /// <param name="activity">деятельность</param>
        public AccPlanViewModel(IActivity activity)
            : base(activity)
        {
            // The title comes from the running typical operation. Reading SelectedElement here
            // loads the elements for the current IDAccountingPlan, which starts at 0, and the
            // suffix is added only when that load returns at least one element.
            this.Title = ScriptState.BankOperation.TypicalOperation.Name;
            if (SelectedElement != null)
            {
                this.Title = string.Format("{0} - {1}", Title, "План счетов ЦБ РФ");
            }
        }

        private decimal _idAccountingPlan = 0;
        /// <summary>
        /// выбранный план счетов
        /// </summary>
        public decimal IDAccountingPlan
        {
            get
            {
                return _idAccountingPlan;
            }

            set
            {
                // A new plan ID drops both caches, so Elements reloads for that plan and
                // SelectedElement picks its first element on the next read.
                if (_idAccountingPlan != value)
                {
                    _idAccountingPlan = value;

                    // Перечитаем
                    _elements = null;
                    _selectedElement = null;
                    NotifyPropertyChanged(() => Elements);
                    this.RaisePropertyChanged(() => SelectedElement);
                    this.RaisePropertyChanged(() => AccPlanContextMenu);
                }

            }
        }

        private RElementsAccPlanCollection _elements = null;
        /// <summary>
        /// План счетов для выбранного плана счетов
        /// </summary>
        public RElementsAccPlanCollection Elements
        {
            get
            {
                if (this._elements == null)
                {
                    // Loaded on first read for the current plan, with -1 as the second argument.
                    _elements = new RElementsAccPlanCollection(_idAccountingPlan, -1);
                    _elements.Load();
                }

                return _elements;
            }

            set
            {
                this._elements = value;
            }
        }

        private RAccountingPlanAccount _selectedElement = null;
        /// <summary>
        /// выбранный элемент плана счетов
        /// </summary>
        public RAccountingPlanAccount SelectedElement
        {
            get
            {

                // Lazily picks the first element whenever the plan has any, so SelectedElement
                // reads null only while the plan has no elements, even after null is assigned.
                if (this.Elements.Count > 0 && this._selectedElement == null)
                {
                    this._selectedElement = this.Elements.FirstOrDefault();
                }

                return _selectedElement;
            }

            set
            {
                if (_selectedElement != value)
                {
                    _selectedElement = value;
                    this.RaisePropertyChanged(() => SelectedElement);
                    this.RaisePropertyChanged(() => AccPlanContextMenu);
                }
            }
        }

        /// <summary>
        /// Признак отладки
        /// </summary>
        public bool IsDebug
        {
            get { return REnvironment.Current.IsDebug; }
        }

        /// <summary>
        /// выбран ли групповой счет
        /// </summary>
        public bool IsSelectedAcgn
        {
            get
            {
                return _isSelectedAcgn;
            }
            set
            {
                // As with IsSelectedAccPlan, dependents are raised only when the group-name panel
                // becomes selected.
                if (_isSelectedAcgn != value)
                {
                    _isSelectedAcgn = value;
                    this.RaisePropertyChanged(() => IsSelectedAcgn);
                    if (_isSelectedAcgn)
                    {
                        this.RaisePropertyChanged(() => SelectedAcgnTreeItem);
                        this.RaisePropertyChanged(() => AcgnContextMenu);
                    }
                }
            }
        }

        private RAccountTypeCollection _allAcgnCollection = null;
        public RAccountTypeCollection AllAcgnCollection
        {
            get
            {
                // Cached on first read from RAccountTypeCollection.AccountTypeCollection;
                // RefreshAcgns does not clear this cache.
                if (_allAcgnCollection == null)
                {
                    _allAcgnCollection = RAccountTypeCollection.AccountTypeCollection;
                }
                return _allAcgnCollection;
            }
        }

        /// <summary>
        /// True when a standard object node is selected; raised together with SelectedAcgnTreeItem.
        /// </summary>
        public bool IsShowListAcgn
        {
            get { return SelectedStandartObject != null; }
        }


        /// <summary>
        /// Поиск элемента плана счетов по ID
        /// </summary>
        /// <param name="elements">Родительский элемент</param>
        /// <param name="idSearch">искомый ID</param>
        /// <param name="isLoad">Требуется ли загружать данные рекурсивно при поиске</param>
        /// <returns>найденный элемент</returns>
        private RAccountingPlanAccount SearchElementByID(RElementsAccPlanCollection elements, decimal idSearch, bool isLoad = false)
        {
            // Depth-first search: each element is checked, then its subtree, stopping at the first
            // match. With isLoad false, only collections already loaded are searched, and unloaded
            // branches yield null. With isLoad true, each collection is loaded on the way down.
            RAccountingPlanAccount elementAccountPlan = null;
            if (elements != null)
            {
                if (isLoad)
                {
                    elements.Load();
                }

                if (elements.IsLoad)
                {
                    foreach (var elem in elements)
                    {
                        if (elem.ID == idSearch)
                        {
                            elementAccountPlan = elem;
                            break;
                        }

                        elementAccountPlan = SearchElementByID(elem.GetElementsNotLoad(), idSearch, isLoad);
                        if (elementAccountPlan != null)
                        {
                            break;
                        }

                    }
                }
            }

            return elementAccountPlan;
        }

        /// <summary>
        /// Проверка на возможность выполнения операции
        /// </summary>
        /// <param name="param">Параметры запуска команды - в данном случае RExecuteTransitionParameter</param>
        /// <returns>признак возможности выполнения операции</returns>
        protected override bool VirtOnCanExecuteTransitionCommand(object param)
        {
            // The base answer stands when the group-name panel is selected, and also when neither
            // panel is selected or no plan element is chosen.
            bool canExecuteTransition = base.VirtOnCanExecuteTransitionCommand(param);
            if (IsSelectedAcgn)
            {
                return canExecuteTransition;
            }

            // For the accounting plan panel, the result starts false and is recomputed only for
            // RExecuteTransitionParameter arguments. Просмотр is always disabled; edit needs the
            // base answer plus an element with no pending changes and status 1; delete needs the
            // base answer plus status 1. Other transitions keep the base answer, and edit and
            // delete match by display name or system name.
            if (IsSelectedAccPlan && SelectedElement != null)
            {
                canExecuteTransition = false;
                RExecuteTransitionParameter transiotionParam = param as RExecuteTransitionParameter;
                if (transiotionParam != null)
                {
                    canExecuteTransition = base.VirtOnCanExecuteTransitionCommand(param);

                    if (transiotionParam.TransitionName == "Просмотр")
                    {
                        canExecuteTransition = false;
                    }
                    else if (transiotionParam.TransitionName == "Редактирование"
                       || transiotionParam.TransitionSystemNameID == TransitionSystemName.Edit)
                    {
                        canExecuteTransition = (canExecuteTransition && _canEditSelectedElement());
                    }
                    else if (transiotionParam.TransitionName == "Удалить"
                        || transiotionParam.TransitionSystemNameID == TransitionSystemName.Delete)
                    {
                        canExecuteTransition = (canExecuteTransition && _canDeleteSelectedElement());
                    }
                }
            }
            return canExecuteTransition;
        }

        /// <summary>
        /// Status is compared against decimal 1, the same active value the account commands check.
        /// </summary>
        private bool _canEditSelectedElement()
        {
            return !SelectedElement.NeedToSave && (SelectedElement.IntAccountStatus == new decimal(1));
        }

        private bool _canDeleteSelectedElement()
        {
            return (SelectedElement.IntAccountStatus == new decimal(1));
        }

        /// <summary>
        /// Adds one parameter for a child constructor operation, depending on the active panel.
        /// MBST carries the selected group name's MemberType or, without one, the selected standard
        /// object's ID, which is 0 when nothing is selected. IdAccountingPlan carries the current
        /// plan ID. With neither panel selected, only the base parameters are returned.
        /// </summary>
        protected override ActivityParameters InitializeParametersForExecutingConstructorChildOperation()
        {
            var parameters = base.InitializeParametersForExecutingConstructorChildOperation();

            if (IsSelectedAcgn)
            {
                decimal id = 0;
                if (SelectedAcgn != null)
                {
                    id = SelectedAcgn.MemberType;
                }
                else
                {
                    id = SelectedStandartObjectId;
                }
                var idWrapper = new NumberWrapper(id);
                var prm = new RNamedNullableValue("MBST", idWrapper);
                parameters.Add(prm);
            }
            else if (IsSelectedAccPlan)
            {
                var idWrapper = new NumberWrapper(_idAccountingPlan);
                var prm = new RNamedNullableValue("IdAccountingPlan", idWrapper);
                parameters.Add(prm);
            }
            return parameters;
        }

        /// <summary>
        /// команда оперделения действий случае изменения объекта - перезаполнение контролов карточки, неоходимости остействия после обработки события по объекту
        /// </summary>
        /// <param name="obj">параметры события</param>
        protected override void VirtMainThreadMethod(object obj)
        {
            // Null is the refresh request sent by the event handlers when an item became inactive.
            // Filters whose flags are on are reapplied, and nothing else is selected.
            if (obj == null)
            {
                // применение фильтра.
                if (IsFilteredAcgns)
                {
                    OkFilterAcgn();
                }

                // применение фильтра.
                if (IsFilteredElements)
                {
                    OkFilter();
                }

                return;

            }
            // A group name item first makes its parent standard object (found through MemberType)
            // refresh its child list, so the item is present there, and is then selected.
            if (obj is RSimpleAcgn)
            {
                RSimpleAcgn sAcgn = obj as RSimpleAcgn;
                // MemberTypeID - родительский профиль активов
                StdObjectWithAccount sAwa = AcgnHierarchyCollection.First(itm => itm.ID == sAcgn.MemberType);
                if (sAwa != null)
                {
                    sAwa.NotifyAcgnCollection();
                }
                SelectedAcgnTreeItem = obj;
            }
            // For an accounting element, a top-level item needs only the top view rebuilt. A
            // nested one also needs every top-level item to refresh its children before it is
            // selected.
            if (obj is RSimpleAccPlanAccount)
            {
                RSimpleAccPlanAccount sAcc = obj as RSimpleAccPlanAccount;
                if (sAcc.IdParent == -1)
                {
                    NotifyAccPlanCollection(false);
                }
                else
                {
                    NotifyAccPlanCollection();
                }
                SelectedAcc = sAcc;
            }
        }

        /// <summary>
        /// обработка события - передача обработчику по типу объекта
        /// </summary>
        /// <param name="e">событие</param>
        protected override void OnEvent(IEvent e)
        {
            // Group name and accounting plan element events go to their handlers before the base
            // class processes the event; other object types go only to the base.
            switch (e.ObjectType)
            {
                case RObjectStandardTypes.RAccountType:
                    _OnEventRAccountType(e);
                    break;
                case RObjectStandardTypes.RAccointingPlanAccount:
                    _OnEventRAccointingPlanAccount(e);
                    break;
            }
            base.OnEvent(e);
        }

        /// <summary>
        /// всплывающее меню для работы с планом счетов
        /// </summary>
        public ContextMenu AccPlanContextMenu
        {
            get
            {
                // Items come from transition metadata, and a separator directly after another
                // separator is dropped. Example: Sep, Sep, Item, Sep gives Sep, Item, Sep. A
                // leading or trailing separator is kept.
                ContextMenu cm = new ContextMenu();
                var menuList = _GetAccPlanMenuItemsFromMetaData();
                object oldObj = null;
                
                foreach(var itm in menuList)
                {
                    if (oldObj != null
                        && oldObj is Separator
                        && itm is Separator){
                        oldObj = itm;
                        continue;
                    }
                    oldObj = itm;
                    cm.Items.Add(itm);
                }

                return cm;
            }
        }

        private List<object> _GetAccPlanMenuItemsFromMetaData()
        {
            if (m_SelectedObjectsForContextMenu == null)
            {
                m_SelectedObjectsForContextMenu = new List<IBDObjectReference>();
            }
            m_SelectedObjectsForContextMenu.Clear();
            // With no element selected, the base type falls back to _accPlanBaseTypeID and the
            // staged list stays empty. Otherwise the selected element and its TypeID are staged in
            // the inherited fields before the transition query, which takes no arguments.
            m_CurrentBaseTypeID = _accPlanBaseTypeID;
            if (SelectedElement != null)
            {
                m_SelectedObjectsForContextMenu.Add(SelectedElement);
                m_CurrentBaseTypeID = SelectedElement.TypeID;
            }
            var itms = GetBusinessObjectTransitionsContextMenuItems();
            List<object> menuItemsList = new List<object>();
            foreach (var itm in itms)
            {
                menuItemsList.Add(_GetMenuItemFromViewModelMenuItem(itm));
            }
            return menuItemsList;
        }
    }
}
