/*
 * Builds menu view models for WPF menus from typical menu items and from object context menus.
 * RActionedMenuItem wraps an RTypicalMenuItem held in the inherited m_Item field and routes most
 * properties through it, so edits land on the model object. RActionedTransitionMenuItem adds a
 * link to a transition. RActionedObjectMenu turns an RObjectContextMenu into a tree of those items
 * on first read of ObservableMenu and attaches each item's transition by menu item ID.
 * RActionedObjectCombineMenu keeps only branches that lead to a transition, then appends the
 * owner's transitions that no menu item refers to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Converter;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Drawing.Imaging;
using QUARATOR.Core.RibbonMenu;

namespace QUARATOR.PresentationCore.RViewModelResources
{
    /// <summary>
    /// Menu item view model whose overridden properties read and write the RTypicalMenuItem in
    /// m_Item through TypicalMenuItem, raising a change notification after each write.
    /// </summary>
    public class RActionedMenuItem : RBaseVisualViewModelTreeItemWithObject
    {
        /// <summary>
        /// Filled lazily by the TypicalOperation getter from the item's OperationID and replaced by
        /// its setter.
        /// </summary>
        private RTypicalOperation m_TypicalOperation;

        public RActionedMenuItem()
        {           
        }

        /// <summary>
        /// Creates the model item from the ID only; unlike the RTypicalMenuItem constructor it
        /// skips Initialize, so no gesture is parsed.
        /// </summary>
        public RActionedMenuItem(decimal ID) : this()
        {
            m_Item = new RTypicalMenuItem(ID);
        }

        public RActionedMenuItem(RTypicalMenuItem mi) : this()
        {
            // Stores the given model and, when the model is loaded, parses its hot key into
            // Gesture.
            Initialize(mi);            
        }

        public RActionedMenuItem(RBaseVisualViewModelTreeItem newM) : this()
        {   
            // Copies another item's state. m_Item is still null here, so the first setter that
            // goes through TypicalMenuItem makes the Item getter create an empty RTypicalMenuItem
            // to receive the values. Null Header, ToolTip and HotKeyText become empty strings.
            // ImageName is copied after Icon, and its setter replaces the icon with the dictionary
            // entry for that name.
            this.Checked = newM.Checked;
            this.ChildrenItems = newM.ChildrenItems;
            this.HotKeyText = newM.HotKeyText == null ? string.Empty : newM.HotKeyText;
            this.Icon = newM.Icon;
            this.IsBroughtIntoView = newM.IsBroughtIntoView;
            this.IsExpanded = newM.IsExpanded;
            this.IsSelected = newM.IsSelected;
            this.ItemCommand = newM.ItemCommand;
            this.ItemCommandParameter = newM.ItemCommandParameter;
            this.Key = newM.Key;
            this.Modifier = newM.Modifier;
            this.Header = newM.Header == null ? string.Empty : newM.Header;
            this.OrdinalNumber = newM.OrdinalNumber;
            this.Parent = newM.Parent;
            this.Separator = newM.Separator;
            this.ToolTip = newM.ToolTip == null ? string.Empty : newM.ToolTip;            
            this.ImageName = newM.ImageName;
        }

        #region : Methods :
        /// <summary>
        /// Sets m_Item directly rather than through Item, so no Item change notification is raised.
        /// </summary>
        protected void Initialize(RTypicalMenuItem mi)
        {
            m_Item = mi;

            // A hot key is parsed only for loaded items, so a new item keeps whatever Gesture it
            // already had.
            if (mi.IsLoad)            
                Gesture = CommonExt.KeyGestureParse(mi.HotKey);                                         
        }

        #endregion

        /// <summary>
        /// Элемент дерева.
        /// </summary>   		
        public override RHierarchicalObject Item
        {
            get 
            {
                // Lazy creation means reading Item never yields null, and every property built on
                // TypicalMenuItem has a model to work on.
                if (m_Item == null)
                    m_Item = new RTypicalMenuItem();

                return m_Item;
            }
            set 
            {
                // Initialize runs only on the first assignment, when no model exists yet, so the
                // hot key is parsed just once. The cast throws if the value is not an
                // RTypicalMenuItem.
                if (m_Item == null)
                    Initialize((RTypicalMenuItem)value);

                m_Item = value;
                RaisePropertyChanged("Item");
            }
        }

        /// <summary>
        /// Typed view of Item; the `as` cast yields null when Item holds some other
        /// RHierarchicalObject.
        /// </summary>
        protected virtual RTypicalMenuItem TypicalMenuItem
        {
            get { return this.Item as RTypicalMenuItem; }
            set { this.Item = value; }
        }

        /// <summary>
        /// Hint.
        /// </summary>       		
        public override string ToolTip
        {
            get
            {
                // An empty model tooltip is reported as null, so a binding shows no tooltip
                // instead of an empty one.
                return TypicalMenuItem.ToolTip == string.Empty ?  null : (Item as RTypicalMenuItem).ToolTip;
            }
            set
            {
                TypicalMenuItem.ToolTip = value;
                RaisePropertyChanged("ToolTip");
            }
        }
        
        /// <summary>
        /// Image представляющий элемент.
        /// </summary>
        public override object Icon
        {
            get 
            {
                // The icon is looked up in the image dictionary by ImageName on first read and
                // cached in m_Icon.
                if (m_Icon == null && this.ImageName != null)
                {
                    m_Icon = RResourceDictionary.ImagesDictionary[this.ImageName];                    
                }
                
                return m_Icon; 
            }
            set
            {
                // For an Image, its Source is stored first, then assigning ImageName runs that
                // setter, which sets Icon again from the dictionary entry for the image's Name.
                // The final m_Icon is therefore the dictionary value, not the Source.
                if (value is Image)
                {
                    m_Icon = ((Image)value).Source;
                    this.ImageName = ((Image)value).Name;
                }
                else
                {                  
                    m_Icon = value;
                }

                RaisePropertyChanged(() => Icon);
            }
        }

        /// <summary>
        /// Горячая комбинация для пункта меню.
        /// </summary>
        public override KeyGesture Gesture
        {
            get
            {
                return m_KeyGesture;
            }
            set
            {
                // The model's HotKey comes from HotKeyText converted back, not from the gesture
                // value passed in.
                m_KeyGesture = value;

                if (TypicalMenuItem != null)
                    TypicalMenuItem.HotKey = ROldStyleHotKeyConverter.ConvertBack(this.HotKeyText);
                
                RaisePropertyChanged(() => Gesture);
                // Cleared after every change, so any binding built from the previous gesture is
                // dropped.
                HotKeyBinding = null;
            }
        }

        /// <summary>
        /// Порядковый номер пункта меню
        /// </summary>
        public override decimal OrdinalNumber
        {
            get
            {
                // Read straight from the model, so the order travels with the RTypicalMenuItem.
                return TypicalMenuItem.OrdinalNumber;
            }
            set
            {
                TypicalMenuItem.OrdinalNumber = value;
                RaisePropertyChanged("OrdinalNumber");
            }
        }

        /// <summary>
        /// Раздлитель
        /// </summary>
        public override bool Separator
        {
            get
            {
                // Read from the model, while the setter only writes Header, so the reported value
                // depends on the model's own handling of the header.
                return TypicalMenuItem.Separator;                
            }
            set
            {
                // Only true has an effect; it sets the header to "--". Setting false leaves the
                // header unchanged.
                if(value)                
                    this.Header = "--";                
            }
        }


        /// <summary>
        /// Это свойство хранит имя картинки в Ресурсах.
        /// </summary>
        public override string ImageName
        {
            get
            {
                return TypicalMenuItem.NameImage;
            }
            set
            {
                // Null is stored as an empty string, and the icon is refreshed from the dictionary
                // on each assignment.
                TypicalMenuItem.NameImage = ((value != null) ? value : string.Empty);
                Icon = RResourceDictionary.ImagesDictionary[TypicalMenuItem.NameImage];
                RaisePropertyChanged(() => ImageName);
            }
        }
                       
        /// <summary>
        /// Ссылка на операцию
        /// </summary>
        public RTypicalOperation TypicalOperation
        {
            get
            {                                
                // Loaded once from the business object factory, and only when OperationID is
                // positive; for 0 or -1 it stays null.
                if (m_TypicalOperation == null && (Item as RTypicalMenuItem).OperationID > 0)                
                    m_TypicalOperation = RBusinessObjectFactory.Current.GetObject((Item as RTypicalMenuItem).OperationID, typeof(RTypicalOperation)) as RTypicalOperation;                     

                return m_TypicalOperation;
            }
            set
            {
                m_TypicalOperation = value;
                // Null is stored as OperationID -1, which the getter treats as no operation.
                if (value != null)
                    (Item as RTypicalMenuItem).OperationID = value.ID;
                else
                    (Item as RTypicalMenuItem).OperationID = -1;
                // Notifies TypicalMenuItem rather than TypicalOperation, because the change is
                // held in the model's OperationID.
                RaisePropertyChanged(() => TypicalMenuItem);
            }
        }
    }

    /// <summary>
    /// Элемент меню имеющий связь с объектом.
    /// </summary>
    public class RActionedMenuItemWithObject : RActionedMenuItem
    {
        public RActionedMenuItemWithObject()
        {            
        }

        /// <summary>
        /// base(ID) first creates a plain RTypicalMenuItem, which is then replaced by a with-object
        /// item that carries the same ID.
        /// </summary>
        public RActionedMenuItemWithObject(decimal ID) : base(ID)
        {           
            m_Item = new RTypicalMenuItemWithObject();
            m_Item.ID = ID;
        }

        public RActionedMenuItemWithObject(RBaseVisualViewModelTreeItem newM) : base(newM)
        {
            // Shares the source's model object after the base constructor copied the properties;
            // the cast throws when newM is not an RBaseVisualViewModelTreeItemWithObject.
            m_Item = ((RBaseVisualViewModelTreeItemWithObject)newM).Item;
        }
        
        public RActionedMenuItemWithObject(RTypicalMenuItem mi) : base(mi)
        {            
        }
            
        /// <summary>
        /// Элемент дерева.
        /// </summary>   		
        public override RHierarchicalObject Item
        {
            get 
            {
                if (m_Item == null)
                    m_Item = new RTypicalMenuItemWithObject();

                return m_Item;
            }
            set 
            {
                if (m_Item == null)
                    Initialize((RTypicalMenuItemWithObject)value);

                m_Item = value;
                RaisePropertyChanged("Item");
            }
        }

        protected override RTypicalMenuItem TypicalMenuItem
        {
            // Yields null when Item is a plain RTypicalMenuItem, for example one passed to the
            // RTypicalMenuItem constructor. Properties built on TypicalMenuItem then have no
            // model, so a with-object item is needed here.
            get { return this.Item as RTypicalMenuItemWithObject; }
            set { this.Item = value; }
        }

        /// <summary>
        /// Объект представляемый элементом.
        /// </summary>      
        public virtual RObject ItemInNode
        {
            get
            {
                // Like Item, creates a default with-object model so the object can be read before
                // any model was assigned.
                if (m_Item == null)
                    m_Item = new RTypicalMenuItemWithObject();

                return (Item as RTypicalMenuItemWithObject).ItemInNode;
            }
            set 
            {
                // When no object is attached yet, the current item is passed through Initialize
                // again, which re-parses its hot key before the object is stored.
                if ((Item as RTypicalMenuItemWithObject).ItemInNode == null)
                    Initialize((RTypicalMenuItemWithObject)Item);

                (Item as RTypicalMenuItemWithObject).ItemInNode = value;
                RaisePropertyChanged("ItemInNode");
            }
        }
    }

    // Классы представления

    /// <summary>
    /// Элемент дерева представляющий операцию.
    /// </summary>
    public class RActionedTransitionMenuItem : RActionedMenuItem
    {
        /// <summary>
        /// Переменная представляющая переход
        /// </summary>
        protected IBaseTransition m_trans;        
        
        /// <summary>
        /// Конструктор. Вызывает конструктор базового класса с передачей в него
        /// элемента представляющего действие
        /// </summary>
        /// <param name="mi">Элемент представляющий действие(операцию)</param>
        public RActionedTransitionMenuItem(RTypicalMenuItem mi) : base(mi)
        {
        }

        /// <summary>
        /// ссылка на переход
        /// </summary>
        public IBaseTransition Transition
        {
            get
            {
                return m_trans;
            }
            set
            {
                m_trans = value;
                RaisePropertyChanged(() => Transition);
            }
        }

        /// <summary>
        /// Заголовок пункта меню вместе с именем перехода.
        /// </summary>
        public string NameWithTranName
        {
            get
            {
                // Example: Header "Open" and a transition named "Approve" give "Open -- Переход:
                // Approve". Without a transition only the header is returned.
                string ret = string.Empty;
                ret += Header;
                if (Transition != null)
                {
                    ret += " -- Переход: ";
                    ret += Transition.Name;                    
                }

                return ret;
            }
            set
            {
                // The assigned value is ignored; setting the property only raises the notification
                // so bindings re-read the combined text.
                RaisePropertyChanged(() => NameWithTranName);
            }
        }
    }

    /// <summary>
    /// Дерево для колекции элементов меню имеющих связь с объектом.
    /// </summary>
    public class RActionedMenuWithObjects : RObjectEditableVisualViewModelTree<RTypicalMenuItem, RTypicalMenuWithObjects, RActionedMenuItemWithObject>
    {
        public RActionedMenuWithObjects() : base()
        {
        }

        public RActionedMenuWithObjects(decimal MenuID)
            : this()
        {
            // Stored for the base tree, which uses it to pick the menu to load.
            m_MenuID = MenuID;
        }
    }

    /// <summary>
    /// Класс обертка, связывающий переход с командой
    /// </summary>
    public class RActionedTransitionItem : ObservableObject
    {
        /// <summary>
        /// Pairs a transition with a command; ItemCommandParameter is left unset.
        /// </summary>
        public RActionedTransitionItem(IBaseTransition trs, ICommand cmd)
        {
            this.Transition = trs;
            this.ItemCommand = cmd;
        }
        public ICommand ItemCommand { get; set; }
        public object ItemCommandParameter { get; set; }        
        public IBaseTransition Transition { get; set; }
    }

    /// <summary>
    /// Контекстное меню объекта
    /// </summary>
    public class RActionedObjectMenu : RBaseVisualViewModelTree
    {
        /// <summary>
        /// Объекта меню
        /// </summary>
        protected RObjectContextMenu m_ObjectContextMenu;
        /// <summary>
        /// Состояние, которому принадлежит меню
        /// </summary>
        protected IState m_State;
        /// <summary>
        /// Отчет, которому принадлежит меню
        /// </summary>
        protected IReport m_Report;
        /// <summary>
        /// Команда меняет Standard тип в DataBase
        /// </summary>
        protected ICommand m_ChangeStandardCommand;


        public RActionedObjectMenu()
        {
            
        }

        public RActionedObjectMenu(RObjectContextMenu stCtxMenu, ICommand actionCommand)
            : this()            
        {
            // The command is assigned to every generated menu item by bind.
            m_ActionCommand = actionCommand;
            m_ObjectContextMenu = stCtxMenu;
            m_MenuID = stCtxMenu.ID;
            // The owner is tried as both a state and a report; whichever does not match stays
            // null.
            m_State = stCtxMenu.OwnerObject as IState;
            m_Report = stCtxMenu.OwnerObject as IReport;
        }

        public RActionedObjectMenu(RObjectContextMenu stCtxMenu, ICommand actionCommand, ICommand changeStandardCommand)
            : this(stCtxMenu, actionCommand)
        {            
            // Chains to the two-argument constructor first, so the menu, owner and menu ID are
            // already set.
            m_ChangeStandardCommand = changeStandardCommand;
        }

        /// <summary>
        /// Объект меню
        /// </summary>
        public RObjectContextMenu ObjectContextMenu
        {
            get
            {
                return m_ObjectContextMenu;
            }
            set
            {
                m_ObjectContextMenu = value;
                RaisePropertyChanged(() => ObjectContextMenu);
            }
        }

        /// <summary>
        /// Команда меняет Standard тип в DataBase
        /// </summary>
        public ICommand ChangeStandardCommand
        {
            get 
            {
                return m_ChangeStandardCommand;
            }
            set 
            {
                m_ChangeStandardCommand = value;
                RaisePropertyChanged(() => ChangeStandardCommand);
            }
        }

        public bool IsRetailSystemMenu
        {
            get
            {                
                // SystemsCodes is a string of one-letter codes, and each Is...SystemMenu property
                // tests for its own letter.
                return ObjectContextMenu.SystemsCodes.Contains("R");
            }
            set
            {
                // Adding appends the letter only when it is missing, and removing deletes every
                // occurrence. Example: "RS" with IsABSSystemMenu set true becomes "RSA", then
                // setting IsRetailSystemMenu false gives "SA".
                if(value)
                {
                    if(!ObjectContextMenu.SystemsCodes.Contains("R"))
                        ObjectContextMenu.SystemsCodes += "R";
                }
                else
                    ObjectContextMenu.SystemsCodes = ObjectContextMenu.SystemsCodes.Replace("R", "");
            }
        }

        public bool IsSCSSystemMenu
        {
            get
            {                
                return ObjectContextMenu.SystemsCodes.Contains("S");
            }
            set 
            {
                if(value)
                {
                    if (!ObjectContextMenu.SystemsCodes.Contains("S"))
                        ObjectContextMenu.SystemsCodes += "S";
                }
                else
                    ObjectContextMenu.SystemsCodes = ObjectContextMenu.SystemsCodes.Replace("S", "");
            }
        }

        public bool IsABSSystemMenu
        {
            get
            {                
                return ObjectContextMenu.SystemsCodes.Contains("A");
            }
            set
            {
                if (value)
                {
                    if (!ObjectContextMenu.SystemsCodes.Contains("A"))
                        ObjectContextMenu.SystemsCodes += "A";
                }
                else
                    ObjectContextMenu.SystemsCodes = ObjectContextMenu.SystemsCodes.Replace("A", "");
                
            }
        }

        public bool IsPaymentSystemsSystemMenu
        {
            get
            {                
                return ObjectContextMenu.SystemsCodes.Contains("M");
            }
            set
            {
                if(value)
                {
                    if (!ObjectContextMenu.SystemsCodes.Contains("M"))
                        ObjectContextMenu.SystemsCodes += "M";
                }
                else
                    ObjectContextMenu.SystemsCodes = ObjectContextMenu.SystemsCodes.Replace("M", "");
            }
        }

        /// <summary>
        /// Если меню стандартное то выставляем галочку в меню
        /// </summary>
        public bool IsStandart
        {
            get { return this.ObjectContextMenu.IsStandart; }
        }

        public override ObservableCollection<IViewModelMenuItem> ObservableMenu
        {
            get
            {
                // The collection is built once and cached in m_menuActioned, so later changes to
                // the context menu are not reflected.
                if (m_menuActioned == null)
                {
                    m_menuActioned = new ObservableCollection<IViewModelMenuItem>();
                    // A negative menu ID leaves the menu empty.
                    if (m_MenuID >= 0)
                    {
                        // A context menu is only created here when none was supplied and both a
                        // report and a state are set; in that case the state's ID and type are
                        // used.
                        if (m_ObjectContextMenu == null && m_Report != null && this.m_State != null)
                            this.m_ObjectContextMenu = m_State != null ? new RObjectContextMenu(m_MenuID, m_State.ID, m_State.TypeID) :
                            new RObjectContextMenu(m_MenuID, m_Report.ID, m_Report.TypeID);
                        if (m_ObjectContextMenu != null)
                        {
                            // Each top-level model item is converted recursively, with no parent.
                            foreach (RTypicalMenuItem mi in m_ObjectContextMenu.MainMenu.Items)
                            {
                                bind(mi, null, m_menuActioned, m_ObjectContextMenu.ListObjectContextMenuItems);
                            }
                        }
                    }
                }

                return m_menuActioned;
            }
        }

        /// <summary>
        /// Recursively wraps mi and all its descendants in RActionedTransitionMenuItem objects that
        /// share this menu's ActionCommand. Every model item is kept, with or without a transition.
        /// </summary>
        private void bind(RTypicalMenuItem mi, RActionedTransitionMenuItem parentActionMi, ObservableCollection<IViewModelMenuItem> list, RObjectContextMenuItems scm)
        {
            RActionedTransitionMenuItem actionedMenuItem = new RActionedTransitionMenuItem(mi);
            actionedMenuItem.Parent = parentActionMi;
            actionedMenuItem.ItemCommand = this.ActionCommand;
            list.Add(actionedMenuItem);
            if (mi.ChildrenItems != null && mi.ChildrenItems.Count > 0)
            {                
                actionedMenuItem.ChildrenItems = new ObservableCollection<IViewModelMenuItem>();
                foreach (RTypicalMenuItem mi2 in mi.ChildrenItems)
                {
                    bind(mi2, actionedMenuItem, actionedMenuItem.ChildrenItems, scm);
                }
            }

            // Attaches the transition of the first context menu entry whose menu item ID equals
            // mi's ID; items with no match keep a null Transition.
            foreach (RObjectContextMenuItem cscmi in scm)
            {
                if (mi.ID == cscmi.MenuItem.ID)
                {
                    actionedMenuItem.Transition = cscmi.Transition;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Контекстное меню объекта, дополненное переходами без пунктов меню
    /// </summary>
    public class RActionedObjectCombineMenu : RActionedObjectMenu
    {
        /// <summary>
        /// Owner transitions that no context menu item refers to; filled while ObservableMenu is
        /// built.
        /// </summary>
        private List<IBaseTransition> m_freeTransitions;

        public RActionedObjectCombineMenu()
            : base()
        {
            m_freeTransitions = new List<IBaseTransition>();
        }

        public RActionedObjectCombineMenu(RObjectContextMenu stCtxMenu, ICommand actionCommand)
            : base(stCtxMenu, actionCommand)
        {
            m_freeTransitions = new List<IBaseTransition>();
        }

        public override ObservableCollection<IViewModelMenuItem> ObservableMenu
        {
            get
            {
                if (m_menuActioned == null)
                {
                    m_menuActioned = new ObservableCollection<IViewModelMenuItem>();
                    if (m_MenuID >= 0)
                    {
                        // Here the state takes priority; with neither a state nor a report the
                        // constructor call on m_Report fails.
                        if (m_ObjectContextMenu == null)
                            this.m_ObjectContextMenu = m_State != null ? new RObjectContextMenu(m_MenuID, m_State.ID, m_State.TypeID) :
                            new RObjectContextMenu(m_MenuID, m_Report.ID, m_Report.TypeID);

                        bool isTransitionItemsContains = false;
                        // Top-level items are added only when they or one of their descendants
                        // carry a transition, or when they are separators after other items.
                        foreach (RTypicalMenuItem mi in m_ObjectContextMenu.MainMenu.Items)
                        {
                            bind(mi, null, m_menuActioned, m_ObjectContextMenu.ListObjectContextMenuItems, out isTransitionItemsContains);
                        }

                        // All transitions of the state and the report are gathered before the ones
                        // already on the menu are removed.
                        if (m_State != null)
                        {
                            foreach (IBaseTransition trs in m_State.Transitions)
                            {
                                m_freeTransitions.Add(trs);
                            }
                        }

                        if (m_Report != null)
                        {
                            foreach (IBaseTransition trs in m_Report.Transitions)
                            {
                                m_freeTransitions.Add(trs);
                            }
                        }

                        IBaseTransition itemExists;
                        // For each context menu entry, the first collected transition with the
                        // same ID is removed. If the owner lists the same ID twice, one copy stays
                        // free.
                        foreach (RObjectContextMenuItem cscmi in m_ObjectContextMenu.ListObjectContextMenuItems)
                        {
                            itemExists = null;

                            foreach (IBaseTransition tr in m_freeTransitions)
                            {
                                if (cscmi.Transition.ID == tr.ID)
                                {
                                    itemExists = tr;
                                    break;
                                }
                            }

                            if (itemExists != null)
                                m_freeTransitions.Remove(itemExists);
                        }

                        if (m_freeTransitions.Count != 0)
                        {
                            // A "--" separator item is added only when menu items exist, so a menu
                            // made only of free transitions does not start with a separator.
                            if (m_menuActioned.Count != 0)
                            {
                                RTypicalMenuItem item = new RTypicalMenuItem();
                                item.New = true;
                                item.Name = "--";
                                m_menuActioned.Add(new RActionedTransitionMenuItem(item));
                            }

                            // Each leftover transition gets a new, unsaved model item wired to
                            // ActionCommand, so it can be run even though no menu item defines it.
                            foreach (ITransition trs in m_freeTransitions)
                            {
                                RTypicalMenuItem item = new RTypicalMenuItem();
                                item.New = true;
                                RActionedTransitionMenuItem transitionItem = new RActionedTransitionMenuItem(item);
                                transitionItem.Transition = trs;
                                transitionItem.ItemCommand = ActionCommand;
                                m_menuActioned.Add(transitionItem);
                            }
                        }
                    }
                }

                return m_menuActioned;
            }
        }

        /// <summary>
        /// Builds the item for mi and adds it to list only if it or a descendant has a transition,
        /// or it is a separator and list already has entries. The out flag tells the caller whether
        /// this branch holds a transition.
        /// </summary>
        private void bind(RTypicalMenuItem mi, RActionedTransitionMenuItem parentActionMi, ObservableCollection<IViewModelMenuItem> list, RObjectContextMenuItems scm, out bool isTransitionItemsContains)
        {
            RActionedTransitionMenuItem actionedMenuItem = new RActionedTransitionMenuItem(mi);
            actionedMenuItem.ItemCommand = this.ActionCommand;
            
            bool isChildTransitionsContains = false;
            bool isTransitionExists = false;

            // Every model item is tagged with the state's type declaration when the owner is a
            // state that has one, otherwise with the owner object itself.
            if (m_ObjectContextMenu.OwnerObject != null)
            {
                IState state = m_ObjectContextMenu.OwnerObject as IState;
                if (state != null && state.TypeDeclaration != null)
                {
                    mi.TagObject = state.TypeDeclaration;
                }
                else
                {
                    mi.TagObject = m_ObjectContextMenu.OwnerObject;
                }
            }

            if (mi.ChildrenItems != null && mi.ChildrenItems.Count > 0)
            {
                actionedMenuItem.ChildrenItems = new ObservableCollection<IViewModelMenuItem>();
             
                foreach (RTypicalMenuItem mi2 in mi.ChildrenItems)
                {              
                    // Children are added to the new item's own collection, and one child with a
                    // transition is enough to keep this item.
                    bind(mi2, actionedMenuItem, actionedMenuItem.ChildrenItems, scm, out isChildTransitionsContains);
                
                    if (isChildTransitionsContains)
                    {                      
                        isTransitionExists = true;                        
                    }
                }
            }

            foreach (RObjectContextMenuItem cscmi in scm)
            {
                if (mi.ID == cscmi.MenuItem.ID)
                {
                    actionedMenuItem.Transition = cscmi.Transition;
                    break;
                }
            }

            // Example: a parent without a transition whose only child has one reports true, so the
            // parent is kept with that child under it.
            if (actionedMenuItem.Transition != null)
            {
                isTransitionItemsContains = true;
                isTransitionExists = true;
            }
            else
            {
                isTransitionItemsContains = isTransitionExists;
            }

            if(isTransitionExists)
            {
                actionedMenuItem.Parent = parentActionMi;
                list.Add(actionedMenuItem);
            }
            else 
            {
                // A separator without transitions is kept only after other entries, so a list
                // never begins with a separator. An item kept with no transitions has its children
                // dropped, since children are only added when they have transitions.
                if (actionedMenuItem.Separator && list.Count != 0)
                {
                    actionedMenuItem.Parent = parentActionMi;
                    list.Add(actionedMenuItem);
                }
            }
        }
    }
}
