/*
 * Builds a context menu for the objects selected in a view and launches the transitions chosen
 * from it. NewFormContMenuCommand unpacks the selection into m_SelectedObjectsForContextMenu,
 * m_CurrentTypeID and m_CurrentBaseTypeID, then sets ObjectContextMenu from
 * VirtGetContextMenuItems. That menu merges the base class's business-object transitions with
 * constructor items regrouped by object name. Chosen items prepare parameters, call the DoModal
 * hook and start the transition through OperationEngineHelper over the stored selection.
 * ExecuteTransition_Terminated then hands a successful result to WorkWithTransitionResult on the
 * UI thread.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections;

using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.Activity.Core;
using QUARATOR.PresentationCore.RViewModelResources;

namespace QUARATOR.PresentationCore.ViewModels
{
        public class ContextMenuViewModel : RBaseEditablePhaseViewModel
        {
            /// <summary>
            /// Objects the menu was built for, replaced on every newFormContMenu call and passed
            /// as-is to ExecuteTransition. When the selection is a List&lt;IBDObjectReference&gt;,
            /// this field is that same list instance, not a copy.
            /// </summary>
            protected List<IBDObjectReference> m_SelectedObjectsForContextMenu;

            protected ObservableCollection<object> m_ObjectContextMenu;
            /// <summary>
            /// Name of the transition last launched, kept for the error message if launching fails.
            /// </summary>
            protected string m_currentTransition;

            /// <summary>
            /// Type of the selection, set only when the selection has a single type; otherwise it
            /// keeps its previous value.
            /// </summary>
            protected long m_CurrentTypeID;
            /// <summary>
            /// Chooses the constructor menu, which is built only when this is above zero; each
            /// constructor transition run also overwrites it.
            /// </summary>
            protected long m_CurrentBaseTypeID;

            /// <summary>
            /// Parameters for the child operation: empty at first, and handed back unchanged by the
            /// Initialize hooks unless a subclass overrides them.
            /// </summary>
            protected ActivityParameters m_childOperationParameters = new ActivityParameters();

            public ContextMenuViewModel(IActivity activity)
                : base(activity)
            { }

            /// <summary>
            /// Transitions of the given report over the given rows, as the report transition service
            /// lists them; null parameters keep the service's own.
            /// </summary>
            protected ObservableCollection<IViewModelMenuItem> GetReportTransitionsContextMenuItems(QUARATOR.Business.TypeManager.Report.IReport report, IList selectedItems, IEnumerable<ICheckedNamedValue> collectionParameters)
            {
                QUARATOR.Business.TypeManager.Report.IReportTransitionService service = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.Business.TypeManager.Report.IReportHelper>().GetReportTransitionService(this);
                service.Report = report;
                service.SelectedItems = selectedItems;
                if (collectionParameters != null)
                    service.CollectionParameters = collectionParameters;
                return service.GetReportTransitionsContextMenuItems();
            }

            #region Properties

            /// <summary>
            /// newFormContMenu replaces the whole collection, and the setter raises PropertyChanged
            /// so the bound menu shows the new items.
            /// </summary>
            public ObservableCollection<object> ObjectContextMenu
            {
                get { return this.m_ObjectContextMenu; }
                set 
                {
                    m_ObjectContextMenu = value;
                    RaisePropertyChanged(() => ObjectContextMenu);
                }
            }
            #endregion

            #region Commands
            /// <summary>
            /// Each read creates a new RDelegateCommand. It builds the menu for the parameter it
            /// receives and is enabled by canNewFormContMenu, which by default requires a non-null
            /// selection.
            /// </summary>
            public ICommand NewFormContMenuCommand
            {
                get
                {
                    return new RDelegateCommand( 
                        selected => 
                            {
                                newFormContMenu(selected);
                            },
                        selected => 
                            {
                                return canNewFormContMenu(selected);
                            } 
                    );
                }
            }

            /// <summary>
            /// Command given to the leaf items of the constructor groups; its parameter is a
            /// constructor item's ToolTip text, parsed by
            /// VirtOnExecuteConstructorTransitionCommand.
            /// </summary>
            public ICommand ExecuteConstructorTransitionCommand
            {
                get
                {
                    return new RDelegateCommand(
                        (selected) =>
                            {
                                VirtOnExecuteConstructorTransitionCommand(selected);
                            },
                        (selected) =>
                            {
                                return VirtOnCanExecuteConstructorTransitionCommand(selected);
                            }
                    );
                }
            }

            #endregion

            #region Methods
            protected virtual bool canNewFormContMenu(object selected)
            {
                return selected != null;
            }

            /// <summary>
            /// Resets the selection, unpacks it, then rebuilds ObjectContextMenu. Example: a
            /// SelectedObjectsWithBaseType with BaseTypeID 5 around an IObject of TypeID 12 gives
            /// m_CurrentTypeID 12 and m_CurrentBaseTypeID 5, while the bare IObject gives 12 for
            /// both. A null selection leaves an empty list and the type fields unchanged, and the
            /// menu is still rebuilt.
            /// </summary>
            private void newFormContMenu(Object selected)
            {
                m_SelectedObjectsForContextMenu = new List<IBDObjectReference>();

                if (selected != null)
                {
                    SelectedObjectsWithBaseType selObjWbaseType = selected as SelectedObjectsWithBaseType;
                    if (selObjWbaseType != null)
                    {
                        oldFormContMenu(selObjWbaseType.SelectedObjects);
                        // The decimal base type ID is cast to long, dropping any fraction.
                        m_CurrentBaseTypeID = (long)selObjWbaseType.BaseTypeID;
                    }
                    else 
                    {
                        oldFormContMenu(selected);
                        // Without a base type, the constructor menu is built for the selection's
                        // own type.
                        m_CurrentBaseTypeID = m_CurrentTypeID;
                    }
                }

                ObjectContextMenu = VirtGetContextMenuItems();
            }

            /// <summary>
            /// Accepts an IObject, a tree item carrying an object, or a
            /// List&lt;IBDObjectReference&gt;; any other value adds nothing. The caller must reset
            /// m_SelectedObjectsForContextMenu to a list first.
            /// </summary>
            private void oldFormContMenu(Object selected)
            {
                IObject objSelected = selected as IObject;
                RBaseVisualViewModelTreeItemWithObject rbvmWOselected = selected as RBaseVisualViewModelTreeItemWithObject;
                if (objSelected != null)
                {
                    // Objects with an ID of zero or below are left out of the selection.
                    if (objSelected.ID > 0)
                    {
                        string temp = objSelected.Name;
                        m_SelectedObjectsForContextMenu.Add(objSelected);
                        m_CurrentTypeID = objSelected.TypeID;
                    }
                }
                else
                    if (rbvmWOselected != null)
                    {
                        m_SelectedObjectsForContextMenu.Add(rbvmWOselected.Item);
                        m_CurrentTypeID = rbvmWOselected.Item.TypeID;
                    }
                    else if (selected is List<IBDObjectReference>)
                    {
                        // The caller's list is taken over as the selection; the type is set only
                        // when the list is non-empty and all its items share one TypeID.
                        m_SelectedObjectsForContextMenu = selected as List<IBDObjectReference>;
                        if (m_SelectedObjectsForContextMenu.Count > 0 && IsOneTypeSelectedObjects(m_SelectedObjectsForContextMenu))
                        {
                            m_CurrentTypeID = m_SelectedObjectsForContextMenu[0].TypeID;
                        }
                    }
            }

            /// <summary>
            /// Compares each item with the one before it, which amounts to matching every item
            /// against the first. Example: TypeIDs 3, 3, 4 give false at the third item, and an
            /// empty list gives true.
            /// </summary>
            private bool IsOneTypeSelectedObjects(List<IBDObjectReference> lst)
            {
                bool result = true;
                if (lst.Count>0)
                {
                    IBDObjectReference temp = lst[0];
                    foreach (var item in lst)
                    {
                        if (item.TypeID != temp.TypeID)
                        {
                            result = false;
                            break;

                        }
                        temp = item;
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns a copy, so callers cannot change the stored selection. newFormContMenu must
            /// have run first, because a null list makes the List constructor throw.
            /// </summary>
            protected override IList<IBDObjectReference> GetContextMenuObjectList()
            {
                return new List<IBDObjectReference>(this.m_SelectedObjectsForContextMenu);
            }

            /// <summary>
            /// Loads the constructor items for m_CurrentBaseTypeID, copies them into a new
            /// RTypicalMenu, wraps that in an RActionedSimpleTransitionMenu bound to
            /// ExecuteTransitionCommand, and returns its top-level items. A base type of zero or
            /// below, or any exception while loading, yields an empty collection.
            /// </summary>
            protected virtual ObservableCollection<IViewModelMenuItem> GetConstructorContextMenuItems()
            {
                ObservableCollection<IViewModelMenuItem> retItems = new ObservableCollection<IViewModelMenuItem>();
                RConstructorMenuItems temp = new RConstructorMenuItems();
                RActionedSimpleTransitionMenu rtsm = null;

                try
                {
                    if (m_CurrentBaseTypeID > 0)
                    {
                        temp.BaseType = m_CurrentBaseTypeID;
                        temp.Load();

                        RTypicalMenu conMenu = new RTypicalMenu();
                        conMenu.New = true;
                        conMenu.Items = new RTypicalMenuItems();
                        foreach (RTypicalMenuItem itm in temp)
                        {
                            conMenu.Items.Add(itm);
                        }

                        rtsm = new RActionedSimpleTransitionMenu(conMenu, ExecuteTransitionCommand, 2);

                        if (rtsm.ObservableMenu != null && rtsm.ObservableMenu.Count > 0)
                        {
                            foreach (RActionedMenuItem temp1 in rtsm.ObservableMenu)
                            {
                                retItems.Add(temp1);
                            }
                        }
                    }
                }

                catch (Exception e)
                {

                }

                return retItems;
            }

            /// <summary>
            /// Puts the base class's business-object transitions first, each wrapped in a tree item
            /// with its commands pointed at ExecuteTransitionCommand, then appends the constructor
            /// items regrouped by object name. Exceptions in the constructor part are swallowed,
            /// and the business items stay in place.
            /// </summary>
            protected override ObservableCollection<IViewModelMenuItem> GetBusinessObjectTransitionsContextMenuItems()
            {
                ObservableCollection<IViewModelMenuItem> retItems = new ObservableCollection<IViewModelMenuItem>();
                
                //выполненеие контекстного меню бизнес объектов
                if (m_SelectedObjectsForContextMenu != null && m_SelectedObjectsForContextMenu.Count > 0)
                {
                    ObservableCollection<IViewModelMenuItem> temp = new ObservableCollection<IViewModelMenuItem>();
                    temp = base.GetBusinessObjectTransitionsContextMenuItems();

                    if ( temp != null && temp.Count > 0 )
                    {
                        RBaseVisualViewModelTreeItem seperator = new RBaseVisualViewModelTreeItem();
                        seperator.Separator = true;


                        if (temp != null && temp.Count > 0)
                        {
                            foreach (var item in temp)
                            {
                                RBaseVisualViewModelTreeItem temp1 = new RBaseVisualViewModelTreeItem(item); 
                                SetExTransCommandOnElement(temp1);
                                retItems.Add(temp1);
                            }
                        }

                        // The separator follows the business transitions and is added only when
                        // there are some.
                        retItems.Add(seperator);
                    }
                }

                //выполнение конструктора
                try
                {
                    ObservableCollection<IViewModelMenuItem> temp = GetConstructorContextMenuItems();

                    if (temp != null && temp.Count > 0)
                    {
                        // Inverts the constructor menu: each distinct child header becomes a
                        // top-level group whose leaves are the constructor items that offer it.
                        // Example: constructor A with children X and Y, and B with child X, give
                        // group X holding A and B, and group Y holding A.
                        List<string> names = GetAllConstructorTransitionObjectsNames(temp);

                        foreach (string nameObj in names)
                        {
                            foreach (var itmConstructor in temp)
                            {
                                // Looks the group up among the items already added, so a group
                                // created in an earlier pass, or a business item with the same
                                // header, is reused rather than duplicated.
                                RBaseVisualViewModelTreeItem itWithName = retItems.FirstOrDefault(cur => cur.Header == nameObj) as RBaseVisualViewModelTreeItem;
                                bool toAdd = false;

                                // A missing group is created here and added after this pass; later
                                // passes find it through the lookup above.
                                if (itWithName == null)
                                {
                                    itWithName = new RBaseVisualViewModelTreeItem();
                                    itWithName.Header = nameObj;
                                    toAdd = true;
                                }

                                RBaseVisualViewModelTreeItem ctr = new RBaseVisualViewModelTreeItem(itmConstructor);
                                ObservableCollection<IViewModelMenuItem> conChilds = itmConstructor.ChildrenItems;
                                RBaseVisualViewModelTreeItem withNameRbaseVM = conChilds.FirstOrDefault(cur => cur.Header == nameObj) as RBaseVisualViewModelTreeItem;

                                if (withNameRbaseVM != null)
                                {
                                    RBaseVisualViewModelTreeItem item = new RBaseVisualViewModelTreeItem();
                                    item.Header = itmConstructor.Header;
                                    item.ItemCommand = ExecuteConstructorTransitionCommand;
                                    item.Enabled = true;
                                    // The leaf's parameter is the matching child's ToolTip, which
                                    // VirtOnExecuteConstructorTransitionCommand splits on ';' into
                                    // a base type ID and a transition name.
                                    item.ItemCommandParameter = (((RBaseVisualViewModelTreeItemWithObject)withNameRbaseVM).Item as RTypicalMenuItem).ToolTip;
                                    itWithName.ChildrenItems.Add(item);
                                }

                                if (toAdd)
                                {
                                    retItems.Add(itWithName);
                                }
                            }
                        }
                    }
                }

                catch (Exception e)
                {

                }

                return retItems;
            }

            /// <summary>
            /// Returns the distinct child headers of all items in first-seen order; the example
            /// above yields X, then Y.
            /// </summary>
            protected List<string> GetAllConstructorTransitionObjectsNames(ObservableCollection<IViewModelMenuItem> coll)
            {
                List<string> retList = new List<string>();

                foreach (IViewModelMenuItem item in coll)
                {
                    foreach (IViewModelMenuItem it in item.ChildrenItems)
                    {
                        if (!retList.Contains(it.Header))
                            retList.Add(it.Header);
                    }
                }
               
                return retList;
            }

            /// <summary>
            /// Copies the merged items into an ObservableCollection&lt;object&gt; to match the
            /// ObjectContextMenu type.
            /// </summary>
            protected override ObservableCollection<object> VirtGetContextMenuItems()
            {
                ObservableCollection<object> retItems = new ObservableCollection<object>();

                foreach (IViewModelMenuItem item in GetBusinessObjectTransitionsContextMenuItems())
                {
                    retItems.Add(item);
                }

                return retItems;
            }

            /// <summary>
            /// Only items that already carry a command get ExecuteTransitionCommand, so grouping
            /// headers without one stay inert. Recurses through all children, which must be
            /// RBaseVisualViewModelTreeItem.
            /// </summary>
            private void SetExTransCommandOnElement(RBaseVisualViewModelTreeItem vmmi)
            {
                if (vmmi.ItemCommand != null)
                {
                    vmmi.ItemCommand = ExecuteTransitionCommand;
                }

                foreach (RBaseVisualViewModelTreeItem item in vmmi.ChildrenItems)
                {
                    SetExTransCommandOnElement(item);
                }
            }

            protected override bool VirtOnCanExecuteTransitionCommand(object param)
            {
                return true;
            }

            /// <summary>
            /// The parameter is either an RExecuteTransitionParameter or any value whose ToString
            /// gives the transition name; null does nothing. The name is stored, the parameter hook
            /// and DoModal run, then the transition starts over the stored selection with the
            /// script state's user, workstation, department and date. Any failure is rethrown as
            /// RGeneralException naming the transition.
            /// </summary>
            protected override void VirtOnExecuteTransitionCommand(object param)
            {
                if (param != null)
                {
                    try
                    {
                        ObservableCollection<IViewModelMenuItem> temp = base.GetBusinessObjectTransitionsContextMenuItems();

                        RExecuteTransitionParameter temp1 = param as RExecuteTransitionParameter;
                        m_currentTransition = temp1 != null ? temp1.TransitionName : param.ToString();

                        m_childOperationParameters = InitializeParametersForExecutingChildOperation();

                        DoModal();

                        // A plain value, or a parameter that has a name, runs by name; a parameter
                        // whose TransitionName is null runs by its TransitionSystemNameID instead.
                        if (temp1 == null || temp1.TransitionName != null)
                        {
                            OperationEngineHelper.ExecuteTransition(m_currentTransition, m_SelectedObjectsForContextMenu, m_childOperationParameters,
                                ScriptState.User, ScriptState.Workstation, ScriptState.Department, ScriptState.ODDT.Date, ExecuteTransition_Terminated);
                        }
                        else
                        {
                            OperationEngineHelper.ExecuteTransitionBySystemName(temp1.TransitionSystemNameID, m_SelectedObjectsForContextMenu, ExecuteTransition_Terminated);
                        }
                    }

                    catch (Exception e)
                    {
                        throw new RGeneralException("Запуск перехода не произведён.", "Переход: " + m_currentTransition, e);
                    }
                }
            }

            protected bool VirtOnCanExecuteConstructorTransitionCommand(object param)
            {
                return true;
            }

            /// <summary>
            /// Reads the parameter as a base type ID and a transition name separated by ';'.
            /// Example: 5;Create gives transition Create and m_CurrentBaseTypeID 5. Text without
            /// ';' or with a non-numeric first part fails and is rethrown as RGeneralException with
            /// the name and type ID.
            /// </summary>
            protected virtual void VirtOnExecuteConstructorTransitionCommand(object param)
            {
                if (param != null)
                {
                    try
                    {
                        m_currentTransition = param.ToString().Split(';')[1];
                        m_CurrentBaseTypeID = long.Parse(param.ToString().Split(';')[0]);
                        ObservableCollection<IViewModelMenuItem> temp = GetConstructorContextMenuItems();

                        m_childOperationParameters = InitializeParametersForExecutingConstructorChildOperation();

                        DoModal();

                        OperationEngineHelper.ExecuteConstructorTransition(m_CurrentBaseTypeID, m_currentTransition, m_childOperationParameters,
                            ExecuteTransition_Terminated);
                    }

                    catch (Exception e)
                    {
                        throw new RGeneralException("Запуск перехода не произведён.", "Переход: " + m_currentTransition + ". TypeID: " + m_CurrentBaseTypeID, e);
                    }
                }
            }

            /// <summary>
            /// Hook for subclasses to fill the child operation's parameters before a transition
            /// runs; the default hands back the current set.
            /// </summary>
            protected virtual ActivityParameters InitializeParametersForExecutingChildOperation()
            {
                return m_childOperationParameters;
            }

            /// <summary>
            /// The same hook, used for constructor transitions.
            /// </summary>
            protected virtual ActivityParameters InitializeParametersForExecutingConstructorChildOperation()
            {
                return m_childOperationParameters;
 
            }

            /// <summary>
            /// Called when the launched operation ends. Only a Success status with no exception and
            /// a non-null result reaches WorkWithTransitionResult, with the IBankOperationResult
            /// Value passed through the application dispatcher, which blocks until the UI thread
            /// has run it. Success with an exception throws RGeneralException on the callback's
            /// thread; other statuses are ignored.
            /// </summary>
            protected void ExecuteTransition_Terminated(IActivity sender)
            {
                if (sender.Result.Status == ActivityResultStatus.Success)
                {
                    if (sender.Result.ActivityException == null)
                    {
                        if (sender.Result.ResultObject != null)
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                                                  (Action)(() => 
                                                                      WorkWithTransitionResult(((IBankOperationResult)sender.Result.ResultObject).Value)));
                        }
                    }
                    else
                    {
                        throw new RGeneralException(sender.Result.ActivityException.ToString());
                    }
                }
            }

            /// <summary>
            /// Empty hook, run on the UI thread with the result value of a successful transition.
            /// </summary>
            protected virtual void WorkWithTransitionResult(object ActivityResult)
            {

            }

            /// <summary>
            /// Forwards every event to ContextMenuOnEvent on the UI thread and waits until it
            /// finishes.
            /// </summary>
            protected override void OnEvent(IEvent e)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (Action)(() =>
                    {
                        ContextMenuOnEvent(e);
                    }));
            }

            protected virtual void ContextMenuOnEvent(IEvent e)
            { 
            }

            /// <summary>
            /// Hook run after the parameters are prepared and before any transition is started.
            /// </summary>
            protected virtual void DoModal()
            { 
            }

            #endregion
        }
}
