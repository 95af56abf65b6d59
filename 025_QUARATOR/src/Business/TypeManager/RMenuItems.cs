using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.ViewModel.Core;
using QUARATOR.DataSource.Reports;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Коллекция элементов меню. Используется как таблица, в которую выгружаются элементы меню
    /// Коллекция получается рекурсивная, т.е. для элемента, имеющего потомков, эти потомки получаются
    /// и выгружаются в подколлекцию. Соответственно после прохода последнего уровня, получаем результирующий
    /// массив
    /// </summary>
    public class RMenuItems : List<IMenuItem>
    {
        /// <summary>
        /// Rows must arrive ordered by level with parents before children; each row's parent is
        /// looked up only among items saved from the immediately preceding level, so an unseen or
        /// skipped parent throws KeyNotFoundException.
        /// </summary>
        public static RMenuItems Load(System.Data.IDataReader reader)
        {
            RMenuItems result = new RMenuItems();
            Dictionary<decimal, RMenuItem> childrenMenu = new Dictionary<decimal, RMenuItem>();
            Dictionary<decimal, RMenuItem> parentMenu = null;
            RMenuItem menu = null;
            RMenuItem parentMenuItem = null;
            int parentLevel = 0;
            int nextParentLevel = -1;
            while (reader.Read())
            {
                #region Определяем потомки и родители. 

                parentLevel = Convert.ToInt32(reader["N13LEVL"]);
                // On a level change the items saved so far become the possible parents and a fresh
                // map collects this level; rows of one level must be contiguous, otherwise parents
                // saved earlier are lost.
                if (parentLevel != nextParentLevel)
                {
                    nextParentLevel = parentLevel;
                    parentMenu = childrenMenu;
                    childrenMenu = new Dictionary<decimal, RMenuItem>();
                }

                #endregion

                #region Обработка текущего пункта меню

                menu = new RMenuItem();
                menu.Load(reader);
                // Если не корневой элемент, то добавить в список потомков
                if (!menu.IsRoot)
                {
                    parentMenuItem = parentMenu[menu.ParentItemID];
                    parentMenuItem.ChildrenItems.Add(menu);
                }
                // Если это операция, то подчиненных операций быть не может, т.е. её не надо запоминать как родительскую
                // Т.е. сохраняем как возможного родителя только группу меню и отчеты
                if (menu.MenuType == (int)RMenuType.Operational)
                {
                    // A plain operation without an operation ID that is not a separator is kept as
                    // a possible parent; a repeated ID within one level makes Add throw.
                    if (menu.OperationID == 0 && !menu.Separator)
                    {
                        childrenMenu.Add(menu.ID, menu);
                    }
                }
                else
                {
                    childrenMenu.Add(menu.ID, menu);
                }
                // Only root items go into the result; deeper items are reachable through
                // ChildrenItems of their parents.
                if (menu.IsRoot)
                {
                    result.Add(menu);
                }

                #endregion
            }
            return result;
        }
        public ObservableCollection<IViewModelMenuItem> GetViewModelCollection(System.Windows.Input.ICommand itemCommand)
        {
            ObservableCollection<IViewModelMenuItem> result = new ObservableCollection<IViewModelMenuItem>();
            RViewModelMenuItem menuItem;
            foreach (IMenuItem item in this)
            {
                // All separators share the single RViewModelSeparator.Empty instance instead of
                // getting a view model of their own.
                if (item.Separator)
                {
                    result.Add(RViewModelSeparator.Empty);
                    continue;
                }
                menuItem = new RViewModelMenuItem(item, itemCommand);
                result.Add(menuItem);
            }
            return result;
        }
        /// <summary>
        /// Поиск элемента меню по его ID
        /// </summary>
        /// <param name="menuItemID">ID объекта (пункта меню)</param>
        /// <returns>Найденный ощбъект или null</returns>
        internal RMenuItem Find(decimal menuItemID)
        {
            RMenuItem menuItem = null;
            foreach (RMenuItem item in this)
            {
                if (item.ID == menuItemID)
                {
                    menuItem = item;
                    break;
                }
            }
            return menuItem;
        }
    }
}
