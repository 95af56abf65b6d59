/*
 * Holds static search state and tree lookups shared by the dialog's view model and the tree
 * converters. Value holds the search text, and Param holds its kind: 0 for empty, 1 for free text
 * matched against Description, 2 for a code matched exactly against Name. FlagParameter3 and
 * ExpandedRecurs read this state to decide highlighting and expansion. ItemsGridParent, ItemsGrid
 * and MenuItem turn a stored space-separated code string into grid rows by searching the tree.
 * Because the state is static, every converter instance sees whichever search was set last.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using QUARATOR.Common;

namespace QUARATOR.Legal.Applications.ViewModels
{
    ///Класс который помогает определить поиск по каким данным (происходит при вводе значений в TextBox условии поиска)
    static class SearchWordValue
    {
        /// <summary>
        /// Значение поиска
        /// </summary>
        public static string Value { get; set; }
        /// <summary>
        /// Параметр поиска 1 если ищем по Описанию, 2 по имени(коду)
        /// </summary>
        public static decimal Param { get; set; }
        
        #region Вспомогательные функции
        /// <summary>
        /// Функция определяющий тпп параметра 1 или 2.
        /// 2 если поиск по номеру 1 если иначе
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public static decimal FlagParameter2(string searchText)
        {
            
            // Codes of two to six digits in groups of two, with an optional single last digit:
            // "01", "01.1", "01.11", "01.11.1" and "01.11.11" give 2. Text like "1.1" or "01.111"
            // gives 1.
            bool f1 = Regex.IsMatch(searchText, @"^\d{2}$");
            bool f2 = Regex.IsMatch(searchText, @"^\d{2}\.\d{1}$");
            bool f3 = Regex.IsMatch(searchText, @"^\d{2}\.\d{2}$");
            bool f4 = Regex.IsMatch(searchText, @"^\d{2}\.\d{2}\.\d{1}$");
            bool f5 = Regex.IsMatch(searchText, @"^\d{2}\.\d{2}\.\d{2}$");

            if (f1 || f2 || f3 || f4 || f5)
            {
                return 2;
            }

            // The empty check comes after the patterns, which cannot match "" anyway.
            if ( searchText == "" )
            {
                return 0 ;
            }

            return 1;
        }

         /// <summary>
        /// В общем функция проверяет находится ли WordSearch в строке  itemText если да то return 1
        /// </summary>
        /// <param name="itemText"></param>
        /// <returns></returns>
        public static decimal FlagParameter3(string itemText)
        {
            bool containsValue = false;
            if (Value != null && Value != "")
            {
                // The text search ignores case. For example, Value "fish" is found in "Fishing".
                containsValue = ( itemText.ToUpper().Contains( Value.ToUpper() ));
            }
            // With Param 2 the match must be exact and case-sensitive, so "01.1" marks only the
            // node named "01.1", not "01.11". Param 0 never matches.
            if ((Param == 1 && containsValue != false) || (Param == 2 && itemText == Value))
            {
                return 1;
            }
       
            // 2 means "not found" to SWBackgroundConverter, which paints only results of 1.
            return 2;

        }

        /// <summary>
        /// Checks the item and then its descendants depth-first, returning true at the first hit.
        /// With Param 0 it returns false without visiting children.
        /// </summary>
        public static bool ExpandedRecurs( RHierarchicalStructureItem item )
        {
            bool found = false;
            if ( Param == 1 )
            {
                // Value must not be null here; SWExpandedItemConverter checks this before calling.
                found = ( item.Description.ToUpper().Contains( Value.ToUpper() ) );
                if ( found ) return found;
                foreach ( RHierarchicalStructureItem it in
                    item.Items )
                {
                
                    found = ExpandedRecurs(it );
                    if ( found ) return found ;
                }
            }
           
            if (Param == 2)
            {
                found = (item.Name == Value);
                if (found) return found;
                foreach (RHierarchicalStructureItem it in
                    item.Items)
                {
            
                    found = ExpandedRecurs(it);
                    if (found) return found;
                }
            }
            return found;

        }
        #endregion Вспомогательные функции

        #region Функции для рекурсивного поиска пункта по номеру в задвинутых элементах

    
        /// <summary>
        /// функция для грида коллекции формата SWMenuItem какие действия необходимо предпринять в дереве по условию флага
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="strNumdersID"></param>
        /// <param name="countBasicOut"></param>
        /// <returns></returns>
        public static ObservableCollection<SWMenuItem> ItemsGridParent(RHierarchicalStructure menu , string strNumdersID ,
                                                                       out int countBasicOut)
        {
            // The out count stays 0 on every path except a non-zero basic count.
            countBasicOut = 0;
            if ( !string.IsNullOrEmpty( strNumdersID ) )
            {
                //последнее значение - количество основных видов осуществляемой иккомерческой организацией деятельности
                string[] pars = strNumdersID.Split();
                int basicCount;
                string strBasicNumder = "";
                string strNotBasicNumder = "";
                // If the last token is not an integer, the method returns null and countBasicOut
                // stays 0.
                bool res = int.TryParse( pars[pars.Length - 1] , out basicCount );
                if ( res )
                {
                    if ( basicCount != 0 )
                    {
                        countBasicOut = basicCount;
                        // For "01.1 01.2 02.10 2", the basic codes are "01.1 01.2" and the loop
                        // below collects "02.10" from index 2 up to, but not including, the count
                        // token.
                        for ( int i = 0; i < basicCount; i++ )
                        {
                            strBasicNumder = strBasicNumder + " " + pars[i];
                        }
                        strBasicNumder = strBasicNumder.Trim();
                        var mndrxsBase = ItemsGrid(menu, strBasicNumder);

                        if ( basicCount < pars.Length )
                        {
                            // The upper bound Length - 1 excludes the trailing count token.
                            for ( int i = basicCount; i < pars.Length - 1; i++ )
                            {
                                strNotBasicNumder = strNotBasicNumder + " " + pars[i];
                            }
                            strNotBasicNumder = strNotBasicNumder.Trim();
                            var mndrxsNotBase = ItemsGrid(menu, strNotBasicNumder);
                            foreach ( var item in mndrxsNotBase )
                            {
                                mndrxsBase.Add( item ) ;
                            }
                            return mndrxsBase;
                        }
                        else
                        {
                            return mndrxsBase;
                        }
                    }
                    else
                    {
                        // With a count of 0, every code but the last token is non-basic. For
                        // example, "01.1 02.10 0" looks up 01.1 and 02.10.
                        for ( int i = 0; i < pars.Length - 1; i++ )
                        {
                            strNotBasicNumder = strNotBasicNumder + " " + pars[i];
                        }
                        return ItemsGrid(menu, strNotBasicNumder);
                    }
                }
                else return null;

                
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// функция для грида коллекции формата SWMenuItem
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="strNumdersID"></param>
        /// <returns></returns>
        public static ObservableCollection<SWMenuItem> ItemsGrid( RHierarchicalStructure menu , string strNumdersID )
        {
            // Codes not found in the tree are skipped, so the result can be shorter than the code
            // list. A repeated code produces a repeated row.
            var outItems = new ObservableCollection<SWMenuItem>();
            if ( !string.IsNullOrEmpty( strNumdersID ) )
            {
                string[] pars = strNumdersID.Split();
                foreach ( var id in pars )
                {
                    // Each root is handed to MenuItem, which compares only that root's
                    // descendants, never the root itself.
                    foreach ( RHierarchicalStructureItem item in menu.Items )
                    {
                        RHierarchicalStructureItem resultMenu = MenuItem( item , id );
                        if ( resultMenu != null )
                        {
                            outItems.Add( new SWMenuItem(resultMenu.ID , resultMenu.Name , resultMenu.Description) );
                            // The first root whose subtree holds the code wins, and the search
                            // moves on to the next code.
                            break;
                        }
                    }
                }
            }
            return outItems;
        }

        /// <summary>
        /// фугкция проходит по всем объектам в дереве классификатора и отбирает нужный по его коду
        /// </summary>
        /// <param name="item">элемент дерева OKVD </param>
        /// <param name="id">код искомого элемента</param>
        /// <returns></returns>
        public static RHierarchicalStructureItem MenuItem( RHierarchicalStructureItem item , string id )
        {
            // Checks all direct children by Name first, then searches each child's subtree in
            // order. A match one level down is therefore found before any deeper one.
            RHierarchicalStructureItem menuItem = null;
            foreach ( RHierarchicalStructureItem it in
                item.Items )
            {
                if ( id == it.Name )
                {
                    return it;
                }
            }
            foreach ( RHierarchicalStructureItem it in
                item.Items )
            {
                
                menuItem = MenuItem( it , id );
                if (menuItem != null)
                {
                    return menuItem;
                }
            }
            // Reached only when no descendant matched, so the result here is null.
            return menuItem;
        }
        #endregion Функции для рекурсивного поиска пункта по номеру в задвинутых элементах
    
    }
}
