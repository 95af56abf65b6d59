/*
 * Edits a menu tree held in ObservableMenu: it adds items and separators, finds an item by ID,
 * deletes items, and moves items up, down, out one level or in one level. An item whose Parent is
 * null lives in ObservableMenu; any other item lives in its parent's ChildrenItems. Each edit
 * changes those collections and calls a matching virtual hook (add_elementObject,
 * DeleteElementObject or a MoveElementObject method). These hooks do nothing here and are
 * overridden by derived trees to update the underlying objects. After a root-level change, the
 * code assigns ObservableMenu to itself so that the overriding setters shown raise a
 * PropertyChanged notification for it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.BusinessFacade;

namespace QUARATOR.PresentationCore.RViewModelResources
{
   /// <summary>
    /// Базовый класс представления меню на VM с возможностью редактирования еге отображения и содержимого.
   /// </summary>
    public class RBaseEditableVisualViewModelTree : RBaseVisualViewModelTree
    {
        /// <summary>
        /// Добавление  нового элемента.
        /// </summary>
        public virtual RBaseVisualViewModelTreeItem AddNewElement(object curItem)
        {
            // The placeholder header and a gesture of Key.None mark a fresh item; if curItem is
            // not a tree item, the cast yields null and the item goes to the root.
            RBaseVisualViewModelTreeItem newMI = new RBaseVisualViewModelTreeItem();
            newMI.Header = "<<--Новый элемент-->>";
            newMI.Gesture = new KeyGesture(Key.None);
            // When curItem is a separator, add_element attaches nothing, so the returned item is
            // not in the tree.
            return add_element(newMI, curItem as RBaseVisualViewModelTreeItem);
        }
        /// <summary>
        ///Добавление нового элемента-разделителя.
        /// </summary>
        public virtual RBaseVisualViewModelTreeItem AddNewSeparatorElement(object curItem)
        {
            RBaseVisualViewModelTreeItem newMI = null;
            RBaseVisualViewModelTreeItem item = curItem as RBaseVisualViewModelTreeItem;
            // A separator cannot receive a child, so for a separator curItem the method returns
            // null and adds nothing.
            if(item == null || (item != null && !(item.Separator)))
            { 
                newMI = new RBaseVisualViewModelTreeItem();
                newMI.Header = "--";
                newMI = add_element(newMI,item);
            }
            return newMI;
        }
        /// <summary>
        /// Найти выбранный атрибут по ID.
        /// </summary>
        public virtual RBaseVisualViewModelTreeItem FindSelected(decimal id)
        {
            // Performs a depth-first, pre-order search from the root list; the first item whose ID
            // matches is returned, or null if none matches.
            return findSelected(ObservableMenu,id);
        }
        /// <summary>
        /// Найти выбранный атрибут по ID.
        /// </summary>
        protected RBaseVisualViewModelTreeItem findSelected(ObservableCollection<IViewModelMenuItem> menuItems, decimal id)
        {
            RBaseVisualViewModelTreeItem ret = null;
            if (menuItems != null)
            {
                // Every element must be a RBaseVisualViewModelTreeItem, because the foreach casts
                // each one to that type.
                foreach (RBaseVisualViewModelTreeItem item in menuItems)
                {
                    RBaseVisualViewModelTreeItemWithObject itemWithObject = item as RBaseVisualViewModelTreeItemWithObject;
                    // A plain item makes itemWithObject null, so only its children are searched.
                    if (itemWithObject != null && itemWithObject.ID == id)
                    {
                        ret = item;
                        break;
                    }
                    else
                    {
                        // findSelectedInChildren tests the item again and then descends. For roots
                        // [A(1) with child B(2), C(3)], FindSelected(2) misses A, finds B inside A
                        // and stops, so C is never visited.
                        ret = findSelectedInChildren(item, id);
                        if (ret != null)
                        {
                            break;
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Найти выбранный атрибут по ID.
        /// </summary>
        protected RBaseVisualViewModelTreeItem findSelectedInChildren(RBaseVisualViewModelTreeItem menuItemsParent, decimal id)
        {
            RBaseVisualViewModelTreeItem ret = null;
            RBaseVisualViewModelTreeItemWithObject parentWithObject = menuItemsParent as RBaseVisualViewModelTreeItemWithObject;
            // As in findSelected, parentWithObject is null for an item without an object, and then only its
            // children are searched.
            if (parentWithObject != null && parentWithObject.ID == id)
            {
                ret = menuItemsParent; 
            }
            else if(menuItemsParent.ChildrenItems != null)
            {
            // Siblings are searched in order, and the loop stops at the first subtree that yields
            // a match.
            foreach(RBaseVisualViewModelTreeItem item in menuItemsParent.ChildrenItems)
                { 
                    ret = findSelectedInChildren(item, id);
                    if (ret != null)
                    {
                        break;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Добавить в menuItem  новый элемент.
        /// </summary>
        protected virtual RBaseVisualViewModelTreeItem add_element(RBaseVisualViewModelTreeItem newMI, RBaseVisualViewModelTreeItem curItem)
        {
            // A null newMI is returned as null, and a separator curItem leaves newMI unattached.
            if (newMI != null)
            {
                if (curItem == null || (curItem != null && !(curItem.Separator)))
                { 
                    // Command and Parent are set before the hook runs, so an override can see
                    // where the item is going; whatever item the hook returns is the one inserted
                    // and returned.
                    newMI.ItemCommand = this.ActionCommand;
                    newMI.Parent = curItem;
                    newMI = add_elementObject(newMI, curItem);
                    if (curItem == null)
                    {
                        // A null curItem means the item is added at the root level.
                        this.ObservableMenu.Add(newMI);
                        // This self-assignment goes through the setter only to raise the change
                        // notification for the root list.
                        this.ObservableMenu = this.ObservableMenu;
                    }
                    else
                    {
                        // A leaf parent gets its children collection created on demand, as in
                        // MoveElementRight.
                        if (curItem.ChildrenItems == null)
                        {
                            curItem.ChildrenItems = new ObservableCollection<IViewModelMenuItem>();
                        }
                        curItem.ChildrenItems.Add(newMI);
                    }
                }
            }
            return newMI;
        }

        /// <summary>
        /// Удалить текущий элемент.
        /// </summary>
        public virtual RBaseVisualViewModelTreeItem DeleteElement(object curItem)
        {
            RBaseVisualViewModelTreeItem ret = null;
            if (curItem != null)
            {
                RBaseVisualViewModelTreeItem delitem = curItem as RBaseVisualViewModelTreeItem;
                RBaseVisualViewModelTreeItem parent = (delitem == null) ? null : delitem.Parent as RBaseVisualViewModelTreeItem;
                if (delitem != null)
                {
                    // The hook runs for the item first and then, through deleteAllChild, for every
                    // descendant, before anything is removed from the visible tree.
                    DeleteElementObject(delitem);
                    deleteAllChild(delitem.ChildrenItems);
                }
                ObservableCollection<IViewModelMenuItem> menuCollection = null;
                if (parent != null)
                {
                    menuCollection = parent.ChildrenItems;
                }
                else
                {
                    menuCollection = this.ObservableMenu;
                }
                // Picks the item to select next: the previous sibling, or the next one when the
                // deleted item is first. A sole child hands selection to its parent, which is null
                // at root. For siblings [X, Y, Z], deleting Y returns X and deleting X returns Y.
                if (menuCollection.Count != 1)
                {
                    int index = menuCollection.IndexOf(delitem);
                    if (index != 0)
                    {
                        ret = menuCollection[index - 1] as RBaseVisualViewModelTreeItem;
                    }
                    else
                    {
                        ret = menuCollection[index + 1] as RBaseVisualViewModelTreeItem;
                    }
                }
                else
                {
                    ret = parent;
                }
                // Only a removal at root reassigns ObservableMenu, which raises its notification.
                if (delitem.Parent == null)
                {
                menuCollection.Remove(delitem);
                    this.ObservableMenu = this.ObservableMenu;
                }
                else
                {
                    menuCollection.Remove(delitem);
                }
            }
            else
            {
                ret = null;
            }
            return ret;
        }
        /// <summary>
        ///Отсоединить и удалить все элементы.
        /// </summary>
        protected void deleteAllChild(ObservableCollection<IViewModelMenuItem> collElem)
        {
            if (collElem != null)
            {
                // Descendants are handled bottom-up: each child's subtree gets its hook calls
                // before the child itself does.
                foreach (RBaseVisualViewModelTreeItem itElem in collElem)
                {
                    deleteAllChild(itElem.ChildrenItems);
                    DeleteElementObject(itElem);                
                }
                // Clearing after the loop keeps the collection unchanged while it is being
                // enumerated; this detaches the deleted item's own children before the item is
                // removed from its parent.
                collElem.Clear();
            }
        }
        /// <summary>
        /// Переместить элемент вниз.
        /// </summary>
        public virtual RBaseVisualViewModelTreeItem MoveElementDown(object curItem)
        {
            RBaseVisualViewModelTreeItem item = curItem as RBaseVisualViewModelTreeItem;
            if (item != null)
            {
                // The sibling list is chosen through the Parent link, so Parent must agree with
                // the collection that actually holds the item.
                ObservableCollection<IViewModelMenuItem> menuCollection = (item.Parent == null) ? this.ObservableMenu : item.Parent.ChildrenItems;
                int index = menuCollection.IndexOf(item);
                try
                {
                    // For the last item, ElementAt(index + 1) throws, the empty catch absorbs it,
                    // and nothing moves. Otherwise the hook runs before the visible move and
                    // receives the item's original index.
                    RBaseVisualViewModelTreeItem downItem = menuCollection.ElementAt(index + 1) as RBaseVisualViewModelTreeItem;
                    MoveElementObjectDown(item, downItem, index);
                    menuCollection.Move(index, index + 1);
                }
                catch (Exception) { }
                if (item.Parent == null)
                {
                    // The notification is raised for any root item, even when nothing moved.
                    this.ObservableMenu = this.ObservableMenu;
                }
            }
            return item;
        }
        /// <summary>
        /// Перемесить элемент вверх.
        /// </summary>
        public virtual RBaseVisualViewModelTreeItem MoveElementUp(object curItem)
        {
            RBaseVisualViewModelTreeItem item = curItem as RBaseVisualViewModelTreeItem;
            if (item != null)
            {
                ObservableCollection<IViewModelMenuItem> menuCollection = (item.Parent == null) ? this.ObservableMenu : item.Parent.ChildrenItems;
                int index = menuCollection.IndexOf(item);
                try
                {
                    // Here the visible move happens before the hook, the reverse of
                    // MoveElementDown, but the hook still receives the original index. For an item
                    // at index 2, the hook gets 2 and the item that was at index 1. For the first
                    // item, ElementAt(-1) throws and the catch leaves everything in place.
                    RBaseVisualViewModelTreeItem upItem = menuCollection.ElementAt(index - 1) as RBaseVisualViewModelTreeItem;
                    menuCollection.Move(index, index - 1);
                    MoveElementObjectUp(item, upItem, index);
                }
                catch (Exception) { }
                if (item.Parent == null)
                {
                    this.ObservableMenu = this.ObservableMenu;
                }
            }
            return item;
        }
        /// <summary>
        /// Перемесить элемент влево.
        /// </summary>
        public virtual RBaseVisualViewModelTreeItem MoveElementLeft(object curItem)
        {
            RBaseVisualViewModelTreeItem item = curItem as RBaseVisualViewModelTreeItem;
            if (item != null)
            {
                ObservableCollection<IViewModelMenuItem> leftmenuCollection = null;
                // A root item has no level to move out of and is returned unchanged.
                if (item.Parent != null)
                {
                    // The hook runs while item.Parent still points to the old parent.
                    MoveElementObjectLeft(item);
                    if (item.Parent.Parent == null)
                    {
                        leftmenuCollection = this.ObservableMenu;
                    }
                    else
                    {
                        leftmenuCollection = item.Parent.Parent.ChildrenItems;
                    }
                    // The item is appended at the end of its grandparent's list, not next to its
                    // old parent. For root [A with child B with child C], moving C left gives A
                    // the children [B, C]. Parent is reassigned last so that item.Parent still
                    // names the old parent when the item is removed from its list.
                    leftmenuCollection.Add(item);
                    item.Parent.ChildrenItems.Remove(item);
                    item.Parent = item.Parent.Parent;
                    if (item.Parent == null)
                    {
                        this.ObservableMenu = this.ObservableMenu;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Перемесить элемент вправо.
        /// </summary>
        public virtual RBaseVisualViewModelTreeItem MoveElementRight(object curItem)
        {
            RBaseVisualViewModelTreeItem item = curItem as RBaseVisualViewModelTreeItem;
            ObservableCollection<IViewModelMenuItem> rightmenuCollection = null;
            if (item != null)
            {
                bool ismainMenu = false;
                if (item.Parent == null)
                {
                    ismainMenu = true;
                    rightmenuCollection = this.ObservableMenu;
                }
                else
                {
                    rightmenuCollection = item.Parent.ChildrenItems;
                }

                int index = rightmenuCollection.IndexOf(item);
                try
                {
                    RBaseVisualViewModelTreeItem rightitem = null; 
                    // Scans backwards from the item for the nearest sibling that is not a
                    // separator; that sibling becomes the new parent.
                    for (int i = 1; i < rightmenuCollection.Count; i++)
                    {
                        // Once index - i drops below 0, ElementAt throws and the catch leaves the
                        // item where it is, so the first item, or one preceded only by separators,
                        // cannot move right. For siblings [A, separator, B], moving B right skips
                        // the separator at i = 1 and picks A at i = 2.
                        RBaseVisualViewModelTreeItem tempitem = rightmenuCollection.ElementAt(index - i) as RBaseVisualViewModelTreeItem;
                        if (tempitem.Separator == false)
                         { 
                            rightitem = tempitem;
                            break;
                         }
                    }
                    if (rightitem != null)
                    {
                        // A target with no children gets a child list created on demand.
                        if (rightitem.ChildrenItems == null)
                        {
                            rightitem.ChildrenItems = new ObservableCollection<IViewModelMenuItem>();
                        }
                        // The hook runs before the visible changes, and the item is then appended
                        // as the last child of its new parent.
                        MoveElementObjectRight(item, rightitem);
                        rightitem.ChildrenItems.Add(item);
                        rightmenuCollection.Remove(item);
                        item.Parent = rightitem;
                    }
                }
                catch (Exception) { }
                // The notification is raised whenever the item started at root, whether or not it
                // moved.
                if (ismainMenu)
                {
                    this.ObservableMenu = this.ObservableMenu;
                }
            }
            return item;
        }
        /// <summary>
        /// Добавить в базе и в мену элемент.
        /// </summary>
        //for override
        public virtual RBaseVisualViewModelTreeItem add_elementObject(RBaseVisualViewModelTreeItem newMI, RBaseVisualViewModelTreeItem curItem)
        {
            // By default this hook returns the item unchanged, so add_element inserts exactly what
            // it was given.
            return newMI;
        }
        /// <summary>
        /// Удалить элемент из базы. 
        /// </summary>
       //for override
        public virtual void DeleteElementObject(RBaseVisualViewModelTreeItem curItem)
        {
        }
        /// <summary>
        /// Переместить в базе и в меню элемент вниз
        ///  <param name="curItem"> Текущий элемент меню</param>
        /// <param name="downMi">Нижний соседний элемент</param>
        /// <param name="curItemIndex">Индекс текущего элемента</param>
        /// </summary>
       //for override
        public virtual RBaseVisualViewModelTreeItem MoveElementObjectDown(RBaseVisualViewModelTreeItem curItem, RBaseVisualViewModelTreeItem downMi, int curItemIndex)
        {
            // Each move hook returns null by default; none of the move methods here uses the
            // returned value.
            return default(RBaseVisualViewModelTreeItem);
        }
        /// <summary>
        /// Переместить в базе и в меню элемет вверх
        /// <param name="mi">Текущий элемент меню</param>
        /// <param name="upMi">Верхний соседний элемент</param>
        /// <param name="miIndex">Индекс текущего элемента</param>
        /// </summary>
        //for override
        public virtual RBaseVisualViewModelTreeItem MoveElementObjectUp(RBaseVisualViewModelTreeItem mi, RBaseVisualViewModelTreeItem upMi, int miIndex)
        {
            return default(RBaseVisualViewModelTreeItem);
        }
        /// <summary>
        /// Переместить в базе и в меню элемет влево
        /// <param name="mi">Текущий элемент меню</param>
        /// </summary>
//for override
        public virtual RBaseVisualViewModelTreeItem MoveElementObjectLeft(RBaseVisualViewModelTreeItem mi)
        {
            return default(RBaseVisualViewModelTreeItem);
        }
        /// <summary>
        /// Переместить в базе и в меню элемет вправо
        /// <param name="mi">Текущий элемент меню</param>
        /// <param name="downMi">Новый родительский элемент</param>
        /// </summary>
        //for override
        public virtual RBaseVisualViewModelTreeItem MoveElementObjectRight(RBaseVisualViewModelTreeItem mi, RBaseVisualViewModelTreeItem downMi)
        {
            return default(RBaseVisualViewModelTreeItem);
        }
        #region Constructors
        /// <summary>
        ///  Конструктор по умолчанию.
        /// </summary>
        public RBaseEditableVisualViewModelTree()
            : base()
        {
        }
        #endregion Constructors
    }
}
