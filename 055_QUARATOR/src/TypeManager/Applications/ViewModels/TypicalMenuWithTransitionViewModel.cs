/*
 * Lets the user choose which context menus are attached to one state or one report, and which of
 * the owner's transitions are bound to the leaf items of each attached menu. The constructor loads
 * the owner and wraps its attached menus. It then builds three lists: the attached menus, the
 * typical menus still available to attach, and the transitions not yet bound in the current menu.
 * Commands move typical menus between the attached and available lists and bind or unbind
 * transitions. They change only the in-memory owner collections, and they record removed records
 * that were already saved in two deletion lists. saveMenu writes the menus, the binding lists and
 * the pending deletions inside one provider transaction. Events for menu type IDs 210 and 1108
 * rebuild the lists on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using QUARATOR.TypeManager.Applications.Activities;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Core.Event;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using System.Windows.Threading;
using QUARATOR.PresentationCore;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.BusinessFactory;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// Works on a single owner, State or Report. Most methods choose between them with a State !=
    /// null test, so after construction the Report branch is taken whenever no state was loaded.
    /// </summary>
    public class TypicalMenuWithTransitionViewModel : ContextMenuViewModel
    {
        private RActionedObjectMenu m_CurrentMenu;
        private RActionedTransitionMenuItem m_CurrentMenuItem;
        private RActionedTransitionItem m_CurrentTransitionItem;
        private RActionedTypicalMenuItem m_CurrentTypicalMenuItem;
        private IState m_State;
        private IReport m_Report;
        private IType m_TypeObject;
        private ObservableCollection<RActionedTransitionItem> m_Transitions;
        private ObservableCollection<RActionedTypicalMenuItem> m_TypicalMenuItems;
        /// <summary>
        /// Each wrapper holds one RObjectContextMenu from the owner's menu collection;
        /// moveElementUp and moveElementDown add to and remove from this list and the owner
        /// collection together so the two stay in step.
        /// </summary>
        private ObservableCollection<RActionedObjectMenu> m_ObjectContextMenues;
        /// <summary>
        /// Only menus that are not New are added here, by moveElementDown; moveElementUp takes a
        /// menu back out when the same main menu is attached again before saving, so it is reused
        /// instead of deleted.
        /// </summary>
        private RObjectContextMenues m_MenuesForDeleting;
        /// <summary>
        /// moveElementDown adds every binding record of a detached menu, and
        /// unbindElementFromMenuItem adds a record that is not New. bindElementToMenuItem and
        /// moveElementUp take matching records back out. saveMenu deletes the records left here and
        /// clears the list only after the commit.
        /// </summary>
        private RObjectContextMenuItems m_MenuTransitionItemsForDeleting;//Коллекция элементов, привязку которых к меню следуетр удалить из БД		

        /// <summary>
        /// Reads the owner's ID and type ID from the activity; a missing wrapper or a missing value
        /// both become -1, so an activity with no type ID opens objectID as a state.
        /// </summary>
        public TypicalMenuWithTransitionViewModel(IActivity activity) : base(activity)
        {
            m_MenuesForDeleting = new RObjectContextMenues();
            m_MenuTransitionItemsForDeleting = new RObjectContextMenuItems();
            ObjectContextMenuItems = new ObservableCollection<RActionedObjectMenu>();
            TypicalMenuWithTransitionsActivity act = Activity as TypicalMenuWithTransitionsActivity;
            decimal objectID = act.ObjectID == null ? -1m : act.ObjectID.Value ?? -1m;
            decimal objectTypeID = act.ObjectTypeID == null ? -1m : act.ObjectTypeID.Value ?? -1m;
            IObjectContextMenues objectContextMenuItems = null;
            // A type ID of zero or below, including the -1 default, treats objectID as a state ID;
            // any positive type ID loads a report through the business object factory instead.
            if (objectTypeID <= 0 || objectTypeID == -5m)
            {
                try
                {
                    State = new RState(objectID, null, false);
                    var transitions = State.Transitions;
                    var stateContextMenues = State.StateContextMenues;
                    // The as-cast leaves TypeObject null when the state's type declaration is not
                    // an RType.
                    TypeObject = State.TypeDeclaration as RType;
                    objectContextMenuItems = State.StateContextMenues;
                }
                catch (Exception error)
                {
                    // The failure is turned into one RGeneralException: a missing state
                    // declaration gets a message naming the ID, an RGeneralException is shown as
                    // it is, and any other exception is wrapped with an empty error collection
                    // before the activity is terminated.
                    RErrorCollection errors = new RErrorCollection();
                    RGeneralException ge = null;
                    if (error is RStateDeclarationNotFoundException)
                    {
                        ge = new RGeneralException("Состояния с данным идентификатором не существует id= " + objectID.ToString() + ". Продолжение работы с этапом невозможно.");
                    }
                    else if (error is RGeneralException)
                    {
                        ge = error as RGeneralException;
                    }
                    else
                    {
                        ge = new RGeneralException(errors, error);
                    }

                    ShowErrors(ge.ErrorCollection);
                    if (Activity != null)
                    {
                        Activity.Terminate();
                    }
                }
            }
            else
            {
                // The type ID is narrowed to long for the factory; the report's metadata object
                // becomes TypeObject and its ReportContextMenues become the attached menus.
                Report = RBusinessObjectFactory.Current.GetObject(objectID, (long)objectTypeID) as CydaLixReport;
                TypeObject = ((IObjectReference)this.Report).MetadataObject;
                objectContextMenuItems = this.Report.ReportContextMenues;
            }
            // If the state lookup failed, Terminate has already left the constructor by throwing on
            // the starting thread, so objectContextMenuItems is set here.
            foreach (RObjectContextMenu item in objectContextMenuItems)
            {
                // Each attached menu is wrapped with MenuCommand for clicks on its items and
                // ChangeStandardOfObjectMenuItemCommand for its standard flag.
                RActionedObjectMenu newOne = new RActionedObjectMenu(item, MenuCommand, ChangeStandardOfObjectMenuItemCommand);
                ObjectContextMenuItems.Add(newOne);
            }
            // Sorting runs before StandardListsInitialization selects index 0, so the first menu
            // selected is the first type 1108 menu by name, or the first type 210 menu when there
            // is no 1108 one.
            orderTypicalMenuesForObject();
            StandardListsInitialization();
            RResourceDictionary.Init();
            // The title names the state with its ID and its type declaration's name and ID, or,
            // for a report, its name and short name.
            Title = "Настройка меню для " + (State != null ? "состояния " + State.Name + " (" + State.ID + ") объекта " + State.TypeDeclaration.Name + " (" + State.TypeDeclaration.ID + ")" : "отчёта " + Report.Name + " (" + Report.ShortName + ") ");
        }

        /// <summary>
        /// Setting a non-null menu rebuilds Transitions before the change is announced.
        /// IsObjectMenuStandartEnabled is announced too because it reads CurrentMenu. The code
        /// often assigns CurrentMenu to itself only to trigger this rebuild and the notifications.
        /// </summary>
        public RActionedObjectMenu CurrentMenu
        {
            set
            {
                m_CurrentMenu = value;
                if (m_CurrentMenu != null)
                {
                    formListOfTransitions();
                }
                RaisePropertyChanged(() => CurrentMenu);
                RaisePropertyChanged(() => IsObjectMenuStandartEnabled);
            }
            get
            {
                return m_CurrentMenu;
            }
        }

        /// <summary>
        /// Set through MenuItemsAction, which also moves the Checked mark from the previous item to
        /// the new one.
        /// </summary>
        public RActionedTransitionMenuItem CurrentMenuItem
        {
            set
            {
                m_CurrentMenuItem = value;
                RaisePropertyChanged(() => CurrentMenuItem);
            }
            get
            {
                return m_CurrentMenuItem;
            }
        }

        public RActionedTransitionItem CurrentAvailableTransitionItem
        {
            set
            {
                m_CurrentTransitionItem = value;
                RaisePropertyChanged(() => CurrentAvailableTransitionItem);
            }
            get
            {
                return m_CurrentTransitionItem;
            }
        }

        public RActionedTypicalMenuItem CurrentTypicalMenuItem
        {
            set
            {
                m_CurrentTypicalMenuItem = value;
                RaisePropertyChanged(() => CurrentTypicalMenuItem);
            }
            get
            {
                return m_CurrentTypicalMenuItem;
            }
        }

        /// <summary>
        /// The getter creates the collection on first use so formListOfTransitions can clear it
        /// before anything has been assigned.
        /// </summary>
        public ObservableCollection<RActionedTransitionItem> Transitions
        {
            set
            {
                m_Transitions = value;
                RaisePropertyChanged("Transitions");
            }
            get
            {
                if (m_Transitions == null)
                {
                    m_Transitions = new ObservableCollection<RActionedTransitionItem>();
                }
                return m_Transitions;
            }
        }

        /// <summary>
        /// Null until loadTypicalMenuesList runs in the constructor; loadTypicalMenuesList and
        /// orderTypicalMenues replace the whole collection rather than editing it.
        /// </summary>
        public ObservableCollection<RActionedTypicalMenuItem> TypicalMenuItems
        {
            set
            {
                m_TypicalMenuItems = value;
                RaisePropertyChanged(() => TypicalMenuItems);
            }
            get
            {
                return m_TypicalMenuItems;
            }
        }

        /// <summary>
        /// orderTypicalMenuesForObject replaces this collection with a new sorted instance, so a
        /// reference held to the old list stops tracking the view.
        /// </summary>
        public ObservableCollection<RActionedObjectMenu> ObjectContextMenuItems
        {
            set
            {
                m_ObjectContextMenues = value;
                RaisePropertyChanged(() => ObjectContextMenuItems);
            }
            get
            {
                return m_ObjectContextMenues;
            }
        }

        public IState State
        {
            set
            {
                m_State = value;
                RaisePropertyChanged(() => State);
            }
            get
            {
                return m_State;
            }
        }

        public IType TypeObject
        {
            set
            {
                m_TypeObject = value;
                RaisePropertyChanged(() => TypeObject);
            }
            get
            {
                return m_TypeObject;
            }
        }

        public IReport Report
        {
            set
            {
                m_Report = value;
                RaisePropertyChanged(() => this.Report);
            }
            get
            {
                return m_Report;
            }
        }

        /// <summary>
        /// True only when the constructor loaded a state; IsNotStateMenu is its negation for the
        /// report case.
        /// </summary>
        public bool IsStateMenu
        {
            get
            {
                return State != null;
            }
        }

        public bool IsNotStateMenu
        {
            get
            {
                return !IsStateMenu;
            }
        }

        public bool IsEditableStandartnessForMenuForObject
        {
            get
            {
                if (State != null)
                {
                    Boolean isStandard = State.IsStandard;
                }
                else
                {
                    if (Report != null)
                    {
                        Boolean isStandard = Report.IsStandard;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// False unless the environment is in developer mode, a menu is selected, and that menu's
        /// main menu is marked IsStandart; with no selection it is false.
        /// </summary>
        public bool IsObjectMenuStandartEnabled
        {
            get
            {
                return (REnvironment.Current.IsDeveloper && CurrentMenu != null && CurrentMenu.ObjectContextMenu != null && CurrentMenu.ObjectContextMenu.MainMenu.IsStandart);
            }
        }

        /// <summary>
        /// Every get creates a new RDelegateCommand; MenuCommand and MenuItemCommand both route the
        /// clicked item to MenuItemsAction.
        /// </summary>
        public ICommand MenuCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { MenuItemsAction(curItem); });
            }
        }

        public ICommand MenuItemCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { MenuItemsAction(curItem); });
            }
        }

        public ICommand AvailableTransitionItemCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { availableTransitionItemAction(curItem); });
            }
        }

        public ICommand ListTypicalMenuCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { ListTypicalMenuAction(curItem); });
            }
        }

        public ICommand BindElementToMenuItemCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { bindElementToMenuItem(curItem); });
            }
        }

        public ICommand UnbindElementFromMenuItemCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { unbindElementFromMenuItem(curItem); });
            }
        }

        public ICommand MoveElementDownCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { moveElementDown(curItem); });
            }
        }

        public ICommand MoveElementUpCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { moveElementUp(curItem); });
            }
        }

        /// <summary>
        /// canSaveMenu serves as the can-execute test, so the command is enabled only while
        /// something is unsaved or pending deletion.
        /// </summary>
        public ICommand SaveMenuCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { saveMenu(curItem); }, (curItem) => { return canSaveMenu(curItem); });
            }
        }

        public ICommand ShowTypicalMenuCollectionCommand
        {
            get
            {
                return new RDelegateCommand(() => { showTypicalMenuCollection(); });
            }
        }

        public ICommand ChangeStandardOfObjectMenuItemCommand
        {
            get
            {
                return new RDelegateCommand(() => { changeStandardOfObjectMenuItem(); });
            }
        }

        /// <summary>
        /// loadTypicalMenuesList must run before formListOfTypicalMenu, because the latter removes
        /// the already attached menus from the list the former builds. The final self-assignment of
        /// CurrentMenu rebuilds Transitions and raises notifications for the selection.
        /// </summary>
        private void StandardListsInitialization()
        {
            if (CurrentMenu != null)
            {
                var observableMenu = CurrentMenu.ObservableMenu;
            }
            else
            {
                // With no current menu the first attached menu is selected; if none are attached
                // CurrentMenu stays null and formListOfTransitions lists every transition of the
                // owner.
                if (m_ObjectContextMenues != null && m_ObjectContextMenues.Count != 0)
                {
                    CurrentMenu = m_ObjectContextMenues[0];
                }
            }
            loadTypicalMenuesList();
            formListOfTransitions();
            formListOfTypicalMenu();
            CurrentMenu = CurrentMenu;
        }

        /// <summary>
        /// Rebuilds the available list from two sources: the individual menus loaded for this
        /// owner's ID and type ID, followed by every menu of the collection loaded for type ID 210.
        /// </summary>
        private void loadTypicalMenuesList()
        {
            TypicalMenuItems = new ObservableCollection<RActionedTypicalMenuItem>();
            RIndividualMenuCollection oColl = new RIndividualMenuCollection(State != null ? State.ID : Report.ID, (decimal)(State != null ? State.TypeID : Report.TypeID));
            oColl.Load();
            foreach (RTypicalMenu item in oColl)
            {
                TypicalMenuItems.Add(new RActionedTypicalMenuItem(item, ListTypicalMenuCommand));
            }
            RTypicalMenuCollectionByTypeID oTypMenColl = new RTypicalMenuCollectionByTypeID(210);
            oTypMenColl.Load();
            foreach (RTypicalMenu item in oTypMenColl)
            {
                TypicalMenuItems.Add(new RActionedTypicalMenuItem(item, ListTypicalMenuCommand));
            }
        }

        /// <summary>
        /// Lists the owner's transitions whose ID is not bound by any item of the current menu. For
        /// example, if the owner has transitions 5, 6 and 7 and the current menu binds 6,
        /// Transitions shows 5 and 7. With no current menu nothing is excluded.
        /// </summary>
        private void formListOfTransitions()
        {
            Transitions.Clear();
            List<IBaseTransition> allTransitions = new List<IBaseTransition>();
            if (State != null)
            {
                foreach (IBaseTransition item in State.Transitions)
                {
                    allTransitions.Add(item);
                }
            }
            else
            {
                foreach (IBaseTransition item in Report.Transitions)
                {
                    allTransitions.Add(item);
                }
            }
            bool add;
            foreach (IBaseTransition tran in allTransitions)
            {
                add = true;
                if (m_CurrentMenu != null)
                {
                    foreach (RObjectContextMenuItem item in m_CurrentMenu.ObjectContextMenu.ListObjectContextMenuItems)
                    {
                        if (tran.ID == item.Transition.ID)
                        {
                            add = false;
                            break;
                        }
                    }
                }
                if (add)
                {
                    Transitions.Add(new RActionedTransitionItem(tran, AvailableTransitionItemCommand));
                }
            }
        }

        /// <summary>
        /// For each attached menu, the first available typical menu with the same main menu ID is
        /// removed, then the scan stops for that menu; attached menus with no match in the list
        /// remove nothing.
        /// </summary>
        private void formListOfTypicalMenu()
        {
            IObjectContextMenues sct = (State != null ? State.StateContextMenues : Report.ReportContextMenues);
                       
            foreach (RObjectContextMenu menu in sct)
            {
                for (int i = 0; i < TypicalMenuItems.Count; i++)
                {
                    RActionedTypicalMenuItem item = TypicalMenuItems[i];
                    if (menu.MainMenu.ID == item.Menu.ID)
                    {
                        TypicalMenuItems.Remove(item);
                        break;
                    }
                }
            }     
        }

        /// <summary>
        /// Does nothing unless a menu item and an available transition are selected and the item
        /// has no transition yet. After that the item must be a leaf, must not be a separator or
        /// have the header --, and a non-standard transition may not go to a standard menu. Each
        /// failed rule shows its own error.
        /// </summary>
        private void bindElementToMenuItem(object parameter)
        {
            if (CurrentMenuItem != null && CurrentAvailableTransitionItem != null && CurrentMenuItem.Transition == null)
            {
                if (CurrentMenuItem.ChildrenItems == null || CurrentMenuItem.ChildrenItems.Count == 0)
                {
                    if (CurrentMenuItem.Header != "--" && !CurrentMenuItem.IsSeparator)
                    {
                        if (!CurrentAvailableTransitionItem.Transition.IsStandard && CurrentMenu.ObjectContextMenu.IsStandart)
                        {
                            ShowErrors(new RGeneralException("Привязка нестандартных переходов к стандартному меню не допускается").ErrorCollection);
                            return;
                        }
                        // The transition is assigned only after every check has passed, so a
                        // rejected bind leaves the item unbound.
                        CurrentMenuItem.Transition = CurrentAvailableTransitionItem.Transition;
                        RObjectContextMenuItem oldMenuItem = null;
                        // A record for the same menu item and transition that was queued for
                        // deletion is taken back instead of creating a new one, so binding the
                        // pair again before saving cancels the deletion.
                        foreach (RObjectContextMenuItem item in m_MenuTransitionItemsForDeleting)
                        {
                            if (item.MenuItem.ID == CurrentMenuItem.Item.ID && item.Transition.ID == CurrentMenuItem.Transition.ID)
                            {
                                oldMenuItem = item;
                                break;
                            }
                        }
                        if (oldMenuItem == null)
                        {
                            oldMenuItem = new RObjectContextMenuItem();
                            oldMenuItem.New = true;
                            oldMenuItem.MenuItem = CurrentMenuItem.Item as RTypicalMenuItem;
                            oldMenuItem.Transition = CurrentMenuItem.Transition;
                        }
                        else
                        {
                            m_MenuTransitionItemsForDeleting.Remove(oldMenuItem);
                        }
                        // After the record is added, CurrentMenu is reassigned so the newly bound
                        // transition drops out of the available list, and NameWithTranName is
                        // reassigned to itself in the same way to push the change through its
                        // setter.
                        CurrentMenu.ObjectContextMenu.ListObjectContextMenuItems.Add(oldMenuItem);
                        CurrentMenu = CurrentMenu;
                        CurrentMenuItem.NameWithTranName = CurrentMenuItem.NameWithTranName;
                        return;
                    }
                    ShowErrors(new RGeneralException("Привязка перехода к разделителю не допускается").ErrorCollection);
                    return;
                }
                ShowErrors(new RGeneralException("Привязка перехода возможна только к конечному узлу").ErrorCollection);
            }
        }

        /// <summary>
        /// Finds the current menu's record by transition ID alone and returns without any change
        /// when none is found. A record that is New is simply dropped from the menu, while a saved
        /// one is queued for deletion. Afterwards CurrentMenu is reassigned so the transition
        /// appears again in Transitions.
        /// </summary>
        private void unbindElementFromMenuItem(object parameter)
        {
            if (CurrentMenuItem != null && CurrentMenuItem.Transition != null)
            {
                RObjectContextMenuItem removeMenuItemTran = null;
                foreach (RObjectContextMenuItem item in m_CurrentMenu.ObjectContextMenu.ListObjectContextMenuItems)
                {
                    if (item.Transition.ID == CurrentMenuItem.Transition.ID)
                    {
                        removeMenuItemTran = item;
                        break;
                    }
                }
                if (removeMenuItemTran == null)
                {
                    return;
                }
                m_CurrentMenuItem.Transition = null;
                // A record for this transition was found in the current menu above.
                if (!removeMenuItemTran.New)
                {
                    m_MenuTransitionItemsForDeleting.Add(removeMenuItemTran);
                }
                m_CurrentMenu.ObjectContextMenu.ListObjectContextMenuItems.Remove(removeMenuItemTran);
                CurrentMenuItem.NameWithTranName = CurrentMenuItem.NameWithTranName;
                CurrentMenu = CurrentMenu;
            }
        }

        /// <summary>
        /// Attaches the typical menu passed in. It first looks for an existing RObjectContextMenu
        /// with the same main menu ID in the owner's menus and then in the pending deletions, and a
        /// match in the pending deletions replaces one from the owner. Without a match a new menu
        /// marked New is created for State or Report.
        /// </summary>
        private void moveElementUp(object parameter)
        {
            if (parameter != null)
            {
                RActionedTypicalMenuItem par = parameter as RActionedTypicalMenuItem;
                RObjectContextMenu oldMenu = null;
                IObjectContextMenues str = (State != null ? State.StateContextMenues : Report.ReportContextMenues);
                foreach (RObjectContextMenu curMenu in str)
                {
                    if (curMenu.MainMenu.ID == par.Menu.ID)
                    {
                        oldMenu = curMenu;
                        break;
                    }
                }
                foreach (RObjectContextMenu curMenu in m_MenuesForDeleting)
                {
                    if (curMenu.MainMenu.ID == par.Menu.ID)
                    {
                        oldMenu = curMenu;
                        break;
                    }
                }
                if (oldMenu != null)//Ищем связок транзиций элементов старого меню с одинкаовым ИД
                {
                    // Binding records of the found menu, matched by transition ID and record ID,
                    // are withdrawn from the deletion list so the restored menu keeps them. i is
                    // decreased after Remove so the element that shifts into index i is still
                    // checked: removing at index 2 sets i to 1, and the loop then tests index 2
                    // again.
                    for (int i = 0; i < m_MenuTransitionItemsForDeleting.Count; i++)
                    {
                        RObjectContextMenuItem curMenuTran = m_MenuTransitionItemsForDeleting[i];
                        foreach (RObjectContextMenuItem item in oldMenu.ListObjectContextMenuItems)
                        {
                            if (curMenuTran.Transition.ID == item.Transition.ID && curMenuTran.ID == item.ID)
                            {
                                m_MenuTransitionItemsForDeleting.Remove(curMenuTran);
                                i--;
                                break;
                            }
                        }
                    }
                }
                if (oldMenu == null)
                {
                    oldMenu = new RObjectContextMenu();
                    oldMenu.New = true;
                    oldMenu.MainMenu = par.Menu;
                    if (State != null)
                    {
                        oldMenu.OwnerObject = State;
                    }
                    else
                    {
                        oldMenu.OwnerObject = Report;
                    }
                }
                else
                {
                    m_MenuesForDeleting.Remove(oldMenu);
                }
                RActionedObjectMenu newMenu = new RActionedObjectMenu(oldMenu, MenuCommand, ChangeStandardOfObjectMenuItemCommand);
                ObjectContextMenuItems.Add(newMenu);
                if (State != null)
                {
                    State.StateContextMenues.Add(oldMenu);
                }
                else
                {
                    Report.ReportContextMenues.Add(oldMenu);
                }
                // The new menu becomes current only when it is the only attached menu; otherwise
                // the existing selection is kept.
                if (ObjectContextMenuItems.Count == 1)
                {
                    CurrentMenu = newMenu;
                }
                ObjectContextMenuItems = ObjectContextMenuItems;
                // The typical menu leaves the available list, and the attached list is then sorted
                // again, which replaces ObjectContextMenuItems with a new collection.
                TypicalMenuItems.Remove(par);
                orderTypicalMenuesForObject();
            }
        }

        private void orderTypicalMenues()
        {

            foreach (RActionedTypicalMenuItem item in TypicalMenuItems)
            {
                String name = item.Menu.Name;
            }

            // Only type IDs 1108 and 210 are kept: 1108 menus sorted by name come first, then 210
            // menus sorted by name, and entries with any other type ID are left out. For example,
            // B (210), C (1108) and A (1108) become A, C, B.
            IOrderedEnumerable<RActionedTypicalMenuItem> defaultList = from cur in TypicalMenuItems where cur.Menu.TypeID == 210m orderby cur.Menu.Name select cur;
            IOrderedEnumerable<RActionedTypicalMenuItem> odinaryList = from cur in TypicalMenuItems where cur.Menu.TypeID == 1108m orderby cur.Menu.Name select cur;
            ObservableCollection<RActionedTypicalMenuItem> orderedList = new ObservableCollection<RActionedTypicalMenuItem>();
            foreach (RActionedTypicalMenuItem item in odinaryList)
            {
                orderedList.Add(item);
            }
            foreach (RActionedTypicalMenuItem item in defaultList)
            {
                orderedList.Add(item);
            }
            TypicalMenuItems = orderedList;
        }
        private void orderTypicalMenuesForObject()
        {
            foreach (RActionedObjectMenu item in ObjectContextMenuItems)
            {
                String name = item.ObjectContextMenu.MainMenu.Name;
            }

            // Uses the same two-group ordering on the attached menus, reading each wrapper's main
            // menu type ID and name.
            ObservableCollection<RActionedObjectMenu> orderedList = new ObservableCollection<RActionedObjectMenu>();
            {
                IOrderedEnumerable<RActionedObjectMenu> odinaryList = from cur in ObjectContextMenuItems where cur.ObjectContextMenu.MainMenu.TypeID == 1108m orderby cur.ObjectContextMenu.MainMenu.Name select cur;
                foreach (RActionedObjectMenu item in odinaryList)
                {
                    orderedList.Add(item);
                }
            }
            {
                IOrderedEnumerable<RActionedObjectMenu> defaultList = from cur in ObjectContextMenuItems where cur.ObjectContextMenu.MainMenu.TypeID == 210m orderby cur.ObjectContextMenu.MainMenu.Name select cur;
                foreach (RActionedObjectMenu item in defaultList)
                {
                    orderedList.Add(item);
                }
            }
            ObjectContextMenuItems = orderedList;                                      
        }

        /// <summary>
        /// Detaches the attached menu passed in. Its main menu returns to the available list, which
        /// is sorted again. The menu is queued for deletion when it is not New, and every binding
        /// record it holds is queued whether New or not. The menu is removed from the view list and
        /// from the owner collection. The last remaining attached menu then becomes current, or
        /// null when none are left.
        /// </summary>
        private void moveElementDown(object parameter)
        {
            if (parameter != null)
            {
                RActionedObjectMenu par = parameter as RActionedObjectMenu;
                RObjectContextMenu oldMenu = par.ObjectContextMenu;
                RActionedTypicalMenuItem newTypMenu = new RActionedTypicalMenuItem(oldMenu.MainMenu, ListTypicalMenuCommand);
                TypicalMenuItems.Add(newTypMenu);
                orderTypicalMenues();
                if (!oldMenu.New)//Если меню не новое, значит его и его связки надо будет удалить из базы
                {
                    m_MenuesForDeleting.Add(oldMenu);
                }
                foreach (RObjectContextMenuItem item in oldMenu.ListObjectContextMenuItems)
                {
                    m_MenuTransitionItemsForDeleting.Add(item);//Добавляем все связки на удаление  
                }
                ObjectContextMenuItems.Remove(par);
                if (State != null)
                {
                    State.StateContextMenues.Remove(oldMenu);
                }
                else
                {
                    Report.ReportContextMenues.Remove(oldMenu);
                }
                CurrentMenu = ObjectContextMenuItems.Count == 0 ? null : ObjectContextMenuItems[ObjectContextMenuItems.Count - 1];
                TypicalMenuItems = TypicalMenuItems;
            }
        }

        public bool canSaveMenu(object curItem)
        {
            // Scans for unsaved state and stops at the first hit: a view menu or owner menu with
            // NeedToSave, a binding list marked Changed, or a binding record with NeedToSave.
            bool canSave = (ObjectContextMenuItems.FirstOrDefault(cur => cur.ObjectContextMenu.NeedToSave) != null);
            IObjectContextMenues mt = (State != null ? State.StateContextMenues : Report.ReportContextMenues);
            foreach (RObjectContextMenu menu in mt)
            {
                canSave = canSave || menu.NeedToSave;
                if (canSave) break;
            }
            IObjectContextMenues sct = (State != null ? State.StateContextMenues : Report.ReportContextMenues);
            foreach (RObjectContextMenu menu in sct)
            {
                canSave = canSave || menu.ListObjectContextMenuItems.Changed;
                if (canSave) break;
                foreach (RObjectContextMenuItem item in menu.ListObjectContextMenuItems)
                {
                    canSave = canSave || item.NeedToSave;
                    if (canSave) break;
                }
            }
            // Pending deletions alone are enough to enable saving, even when no attached menu or
            // binding has changed.
            if (m_MenuesForDeleting.Count > 0 || m_MenuTransitionItemsForDeleting.Count > 0)//Сохранять нужно, если есть объекты для удаления
            {
                canSave = true;
            }
            return canSave;
        }

        /// <summary>
        /// Takes a save provider from the pool and runs every write inside one transaction begun
        /// with ScriptState. The deletion lists are cleared only after Commit succeeds, so after a
        /// rollback they still hold the same entries for the next attempt. Exceptions that are not
        /// RGeneralException are wrapped with an empty message before being shown.
        /// </summary>
        private void saveMenu(object parameter)
        {
            IRSaveProvider provider = null;
            provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(ScriptState);
                saveMenuList(provider);
                // Each pending binding record is flagged Deleted before its Delete call, and these
                // deletions run after saveMenuList has written the menus.
                foreach (RObjectContextMenuItem item in m_MenuTransitionItemsForDeleting)
                {
                    item.Deleted = true;
                    item.Delete(provider);
                }
                provider.Commit();
                m_MenuTransitionItemsForDeleting.Clear();
                m_MenuesForDeleting.Clear();
            }
            catch (RGeneralException error)
            {
                provider.Rollback();
                ShowErrors(error.ErrorCollection);
            }
            catch (Exception error)
            {
                provider.Rollback();
                RGeneralException errorExp = new RGeneralException(String.Empty, error);
                ShowErrors(errorExp.ErrorCollection);
            }
        }

        /// <summary>
        /// Menus are saved before their binding lists; the saved objects clear their New flags on
        /// commit, so a later save updates the rows instead of inserting them again; detached menus
        /// are deleted last.
        /// </summary>
        private void saveMenuList(IRSaveProvider provider)
        {
            // Every menu now attached to the owner is saved first, including menus just created by
            // moveElementUp.
            IObjectContextMenues mt = (State != null ? State.StateContextMenues : Report.ReportContextMenues);
            foreach (RObjectContextMenu menu in mt)
            {
                menu.Save(provider);
            }
            IObjectContextMenues sct = (State != null ? State.StateContextMenues : Report.ReportContextMenues);
            // Binding lists are written only after all of their menus have been saved in the same
            // transaction.
            foreach (RObjectContextMenu menu in sct)
            {
                menu.ListObjectContextMenuItems.Save(provider);
            }
            // Detached menus are deleted here, before saveMenu deletes the pending binding
            // records; all of this happens in the caller's transaction, so a failure rolls back
            // every step.
            foreach (RObjectContextMenu menu in m_MenuesForDeleting)
            {
                menu.Deleted = true;
                menu.Delete(provider);
            }
        }

        /// <summary>
        /// Moves the Checked mark from the previous menu item to the clicked one, then reassigns
        /// CurrentMenu to rebuild the transition list and raise notifications.
        /// </summary>
        private void MenuItemsAction(object parameter)
        {
            if (parameter != null)
            {
                if (CurrentMenuItem != null)
                {
                    CurrentMenuItem.Checked = false;
                }
                CurrentMenuItem = parameter as RActionedTransitionMenuItem;
                CurrentMenuItem.Checked = true;
                CurrentMenu = CurrentMenu;
            }
        }

        /// <summary>
        /// Only records the selected transition; bindElementToMenuItem reads it later.
        /// </summary>
        private void availableTransitionItemAction(object parameter)
        {
            if (parameter != null)
            {
                CurrentAvailableTransitionItem = parameter as RActionedTransitionItem;
            }
        }

        private void availableTypicalMenuesAction(object parameter)
        {
            if (parameter != null)
            {
                CurrentMenu = parameter as RActionedObjectMenu;
            }
        }

        /// <summary>
        /// Only records the selected typical menu; GetBusinessObjectTransitionsContextMenuItems
        /// uses it to decide whether to offer menu actions.
        /// </summary>
        private void ListTypicalMenuAction(object parameter)
        {
            if (parameter != null)
            {
                CurrentTypicalMenuItem = parameter as RActionedTypicalMenuItem;
            }
        }

        /// <summary>
        /// Starts the typical menu control operation as a child; readTypicalMenuListAgain runs when
        /// it terminates. A failure to start it shows either the RGeneralException's own errors or
        /// the full text of any other exception.
        /// </summary>
        private void showTypicalMenuCollection()
        {
            try
            {
                StartChildOperation(TypicalOperationSystemName.TypicalMenuContorl, new TerminateEventHandler(readTypicalMenuListAgain), null);
            }
            catch (RGeneralException error)
            {
                ShowErrors(error.ErrorCollection);
            }
            catch (Exception error)
            {
                ShowErrors(new RGeneralException(error.ToString()).ErrorCollection);
            }
        }

        /// <summary>
        /// The reload runs only when the child finished with an Ok status. Dispatcher.Invoke runs
        /// it on the application's dispatcher thread and waits for it to finish. The available list
        /// is rebuilt and the menus already attached are then removed from it again.
        /// </summary>
        private void readTypicalMenuListAgain(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.Ok)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        (Action)(() => { loadTypicalMenuesList(); formListOfTypicalMenu(); }));
            }
        }

        /// <summary>
        /// Starts from the base context menu, then keeps only the item whose header matches the
        /// editing text and the child item for creating a separate menu, both matched by exact
        /// header text. If neither a menu nor a typical menu is selected, the result is empty.
        /// </summary>
        protected override ObservableCollection<IViewModelMenuItem> GetBusinessObjectTransitionsContextMenuItems()
        {
            ObservableCollection<IViewModelMenuItem> retVal = base.GetBusinessObjectTransitionsContextMenuItems();
            IViewModelMenuItem editionMenu = retVal.FirstOrDefault(cur => cur.Header == "Редактирование");
            IViewModelMenuItem operationMenu = retVal.FirstOrDefault(cur => cur.Header == "Операции с выбранными объектами");
            IViewModelMenuItem subOperationMenu = null;
            if(operationMenu!=null)
            {
                subOperationMenu = operationMenu.ChildrenItems.FirstOrDefault(cur => cur.Header == "Создание отдельного меню");
            }          
            retVal.Clear();
            if ((CurrentMenu != null || CurrentTypicalMenuItem != null))
            {
                retVal.Add(editionMenu);
                retVal.Add(subOperationMenu);
            }
            return retVal;
        }

        protected override void OnEvent(IEvent e)
        {
            // An update of a type 1108 menu reloads the lists and reselects the menu that was
            // current by its ID, or leaves none selected when none was current. The work is queued
            // once for each object in the event.
            if(e.ObjectTypeID == 1108m && e.EventType == REventType.Update)
            {
                foreach (IEventObject item in e.Objects)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(
                        DispatcherPriority.Normal,
                        (Action)(() =>
                        {
                            decimal? menuID = CurrentMenu != null ? CurrentMenu.ObjectContextMenu.MainMenu.ID : (decimal?)null;
                            loadTypicalMenuesList();//Чтобы этот добавлялся в список доступных меню, надо перезагрузить этот список
                            formListOfTransitions();
                            formListOfTypicalMenu();
                            CurrentMenu = ObjectContextMenuItems.FirstOrDefault(cur => cur.ObjectContextMenu.MainMenu.ID == menuID);
                            // Sorting runs after formListOfTypicalMenu, so it orders the list that
                            // has already been pruned of attached menus.
                            orderTypicalMenues();
                        }));
                }
            }
            // Applies only to AttributeModified events, so it never overlaps the Update branch
            // above; it rebuilds the attached wrappers from the owner's menus, reloading each main
            // menu's Items first so changed menu items are shown.
            if (e.ObjectTypeID == 210m || e .ObjectTypeID == 1108m)//Если было изменено типовое меню или созданно типовое меню
            {
                if (e.EventType == REventType.AttributeModified)
                {
                    foreach (IEventObject item in e.Objects)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(
                            DispatcherPriority.Normal,
                            (Action)(() =>
                            {
                                decimal? menuID = CurrentMenu != null ? CurrentMenu.ObjectContextMenu.MainMenu.ID : (decimal?)null;
                                IObjectContextMenues mt = (State != null ? State.StateContextMenues : Report.ReportContextMenues);
                                ObjectContextMenuItems.Clear();
                                foreach (RObjectContextMenu menu in mt)
                                {
                                    menu.MainMenu.Items.Load();
                                    RActionedObjectMenu newItem = new RActionedObjectMenu(menu, MenuCommand, ChangeStandardOfObjectMenuItemCommand);
                                    ObjectContextMenuItems.Add(newItem);
                                }
                                // StandardListsInitialization may select the first attached menu,
                                // but the next line replaces that choice with the menu saved by
                                // ID, or with null when none was current.
                                StandardListsInitialization();
                                CurrentMenu = ObjectContextMenuItems.FirstOrDefault(cur => cur.ObjectContextMenu.MainMenu.ID == menuID);

                                orderTypicalMenuesForObject();
                            }));
                    }
                }
            }
            // The base handler runs for every event, including those handled above.
            base.OnEvent(e);
        }

        /// <summary>
        /// Rebuilds the available transitions for the current menu after the standard flag of an
        /// attached menu is changed.
        /// </summary>
        private void changeStandardOfObjectMenuItem()
        {
            formListOfTransitions();
        }
    }
}
