/*
 * WPF converter that tells a tree item to expand when a search is active and any item below it
 * matches, so matches deep in the hierarchy become visible.
 */
using System;
using System.Windows.Data;
using QUARATOR.Common;
using QUARATOR.Core.Grids;
using QUARATOR.Core;
using System.Windows;
using System.Windows.Threading;

using System.Windows.Controls;
using QUARATOR.Business.Core;

using System.Windows.Forms;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Автоматическое раскрытие иерархии по условию из ContentPresenter контекстного меню
    /// </summary>
    [ValueConversion(typeof(RHierarchicalStructureItem), typeof(System.Boolean))]
    public class SWExpandedItemConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RHierarchicalStructureItem itemTree = (RHierarchicalStructureItem)value;
            Boolean expanded = false;

            // With no search text, nothing expands.
            if (SearchWordValue.Value != null && SearchWordValue.Value != "")
            {
                // Only descendants are tested, not the item itself: a matching leaf stays
                // collapsed while its parent expands. ExpandedRecurs walks each child depth-first,
                // and the loop stops at the first hit.
                foreach (RHierarchicalStructureItem item in itemTree.Items)
                {
                    if (SearchWordValue.ExpandedRecurs(item))
                    {
                        expanded = true;
                        break;
                    }
                }
            }
            return expanded;
        }

        /// <summary>
        /// One-way only: nothing is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

}
