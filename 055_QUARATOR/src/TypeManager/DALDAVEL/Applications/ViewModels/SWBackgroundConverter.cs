/*
 * WPF converter that paints a tree item's background Aqua when the current search text in
 * SearchWordValue.Value occurs, ignoring case, in the item's name or description, and White
 * otherwise.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;
using QUARATOR.Common;
using QUARATOR.Core.Grids;
using QUARATOR.Core;
using System.Windows;
using System.Windows.Threading;

using System.Windows.Media;
using System.Windows.Controls;
using QUARATOR.Business.Core;

using System.Windows.Forms;


namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    //исп в xaml
    /// <summary>
    /// Цвет фона - Белый для контекстного меню
    /// </summary>
    [ValueConversion(typeof(RHierarchicalStructureItem), typeof(Brush))]
    public class SWBackgroundConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RHierarchicalStructureItem itemTree = (RHierarchicalStructureItem)value;
            Brush color = Brushes.White;

            // FlagParameter3 returns 1 on a match and 2 otherwise; for search "bank" and name
            // "Main BANK" it returns 1, giving Aqua. A blank search never matches.
            if (SearchWordValue.FlagParameter3(itemTree.Name) == 1 || SearchWordValue.FlagParameter3(itemTree.Description) == 1)
                color = Brushes.Aqua;
            else
                color = Brushes.White;
            return color;
        }

        /// <summary>
        /// One-way only: no brush is converted back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
