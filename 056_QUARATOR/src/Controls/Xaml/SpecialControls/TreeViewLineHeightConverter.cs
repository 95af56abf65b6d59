using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace QUARATOR.Controls.Xaml.SpecialControls
{
    /// <summary>
    /// Height of the vertical line that joins a tree item to its siblings: the last item of its
    /// parent draws the line down to the middle of its header only, any other item its whole height.
    /// </summary>
    public class TreeViewLineHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as TreeViewItem;
            if (item == null)
            {
                return 0d;
            }
            var parent = ItemsControl.ItemsControlFromItemContainer(item);
            bool isLast = parent != null && parent.ItemContainerGenerator.IndexFromContainer(item) == parent.Items.Count - 1;
            return isLast ? item.ActualHeight / 2 : item.ActualHeight;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
