using System;
using System.ComponentModel;
using QUARATOR.Common;
using QUARATOR.Core.Grids;
using QUARATOR.Core;
using System.Windows;
using System.Windows.Threading;

using System.Windows.Controls;
using System.Collections.ObjectModel;
using QUARATOR.Business.Core;

using System.Windows.Forms;


namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Static state is shared by every open selector form and by the converters.
    /// </summary>
    internal static class SearchWordValue
    {
        //Хранит параметр поиска
        public static string Value { get; set; }

        /// <summary>
        /// Ускорение рекурсии для поиск нужного item
        /// </summary>
        /// <param name="name"> Наименование в результатах поиска</param>
        /// <returns> Метка наличия Параметра в контекстном меню</returns>
        public static decimal FlagParameter3(string name)
        {
            // Returns 1 on a case-insensitive substring match, otherwise 2; an empty or whitespace
            // search word never matches. Value must not be null.
            if (!String.IsNullOrEmpty(Value.Trim()) && name.ToUpper().Contains(Value.Trim().ToUpper()))
                return 1;
            return 2;
        }

        /// <summary>
        /// Рекурсия для раскрытия пунктов контекстного меню, содержащего частичное или полное совпадение
        /// </summary>
        /// <param name="item">Наименование объекта из контекстного меню</param>
        /// <returns>True - совпадение</returns>
        public static bool ExpandedRecurs(RHierarchicalStructureItem item)
        {
            // A node matches if its Name or Description contains the search word; Value, Name and
            // Description must not be null.
            if (item.Description.ToUpper().Contains(Value.Trim().ToUpper()) || item.Name.ToUpper().Contains(Value.Trim().ToUpper()))
            {
                return true;
            }

            foreach (RHierarchicalStructureItem it in item.Items)
            {
                if (ExpandedRecurs(it)) return true;
            }
            return false;
        }

        /// <summary>
        /// Открытие прихода из активности
        /// </summary>
        /// <param name="menu">Основное активности</param>
        /// <param name="strNumdersID">Строка ИД из активности</param>
        /// <returns>Возвращает коллекцию ИД объектов</returns>
        public static ObservableCollection<SWMenuItem> ItemsGridParent(RHierarchicalStructure menu, string strNumdersID)
        {
            if (!String.IsNullOrEmpty(strNumdersID))
            {
                ObservableCollection<SWMenuItem> li;
                // Split with no arguments splits on whitespace, not on ';'.
                string[] strNumders = strNumdersID.Split();
                int i;
                string strID = "";
                // Открытие прихода  передачи - проверка на которые ИД нету предков
                if (int.TryParse(strNumders[strNumders.Length - 1], out i))
                {
                    for (int j = 0; j < strNumders.Length - 1; j++)
                    {
                        // The leading space produces an empty first token after Split, and that
                        // token matches nothing.
                        strID += " " + strNumders[j];
                    }
                    li = ItemsGrid(menu, strID);
                    return li;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Формирование коллекции пункта грида выбранных элементов
        /// </summary>
        /// <param name="menu">Основное меню</param>
        /// <param name="strNumdersID">Строка ИД для грида выбранных элементов</param>
        /// <returns>Коллекция ИД для грида выбранных элементов</returns>
        public static ObservableCollection<SWMenuItem> ItemsGrid(RHierarchicalStructure menu, string strNumdersID)
        {
            ObservableCollection<SWMenuItem> items = new ObservableCollection<SWMenuItem>();
            if (!string.IsNullOrEmpty(strNumdersID))
            {
                string[] strNumders = strNumdersID.Split();
                foreach (string st in strNumders)
                {
                    foreach (RHierarchicalStructureItem item in menu.Items)
                    {
                        // Only the first top-level branch that holds a match is used, so each
                        // token is added at most once.
                        RHierarchicalStructureItem menuItem = MenuItem(item, st);

                        if (menuItem != null)
                        {
                            items.Add(new SWMenuItem(menuItem.ID, menuItem.Name, menuItem.Description));
                            break;
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Рекурсия для выбранного элемента контекстного меню
        /// </summary>
        /// <param name="item">Элемент сравнения при рекурии</param>
        /// <param name="id">ИД элемента из активности</param>
        /// <returns>Пункт контекстного меню</returns>
        public static RHierarchicalStructureItem MenuItem(RHierarchicalStructureItem item, string id)
        {
            RHierarchicalStructureItem menuItem = null;
            foreach (RHierarchicalStructureItem it in item.Items)
            {
                // Tokens are compared with item Name, not ID. Direct children are checked first,
                // so a shallow match wins over a deeper one.
                if (id == it.Name)
                {
                    return it;
                }
            }

            foreach (RHierarchicalStructureItem it in item.Items)
            {
                menuItem = MenuItem(it, id);
                if (menuItem != null)
                {
                    return menuItem;
                }
            }
            return menuItem;
        }

    }

}
