/*
 * Adds a SortPath property to a GridView column; ListViewEx reads it on a header click and sorts
 * the collection view by that property path.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.View.Core
{
    public class SortableGridViewColumn : GridViewColumn
    {
        public static readonly DependencyProperty SortPathProperty;

        static SortableGridViewColumn()
        {
            SortPathProperty = DependencyProperty.Register(
               "SortPath",
               typeof(string),
               typeof(SortableGridViewColumn),
               new FrameworkPropertyMetadata(SortableGridViewColumn.OnSortPathChanged));
        }

        private static void OnSortPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Defaults to null, which leaves the column unsortable; no work is done when the value
        /// changes.
        /// </summary>
        public string SortPath
        {
            set { SetValue(SortPathProperty, value); }
            get { return (string)GetValue(SortPathProperty); }
        }
    }
}
