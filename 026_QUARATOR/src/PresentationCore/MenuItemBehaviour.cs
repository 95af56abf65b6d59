using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.PresentationCore
{
    /// <summary>
    /// Attached property that scrolls a menu item into view when it loads, or a tree item when it
    /// is selected.
    /// </summary>
    public class MenuItemBehaviour
    {
        public static readonly DependencyProperty IsBroughtIntoViewWhenSelectedProperty =
        DependencyProperty.RegisterAttached("IsBroughtIntoViewWhenSelected", typeof(bool), typeof(MenuItemBehaviour), new UIPropertyMetadata(false, OnIsBroughtIntoViewWhenSelectedChanged));

        public static bool GetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem)
        {
            return (bool)treeViewItem.GetValue(IsBroughtIntoViewWhenSelectedProperty);
        }

        /// <summary>
        /// The setter takes a MenuItem but the getter a TreeViewItem; both write the same property.
        /// </summary>
        public static void SetIsBroughtIntoViewWhenSelected(MenuItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(IsBroughtIntoViewWhenSelectedProperty, value);
        }


        private static void OnIsBroughtIntoViewWhenSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            MenuItem item = depObj as MenuItem;
            TreeViewItem item1 = depObj as TreeViewItem;
            if (!(e.NewValue is bool))
                return;

            // Anything that is not a MenuItem is treated as a TreeViewItem, so other element types
            // throw here.
            if (item == null)
            {
                if ((bool)e.NewValue)
                    item1.Selected += item_Loaded;
                else
                    item1.Selected -= item_Loaded;
            }
            else
             if ((bool)e.NewValue)
                item.Loaded += item_Loaded;
            else
                item.Loaded -= item_Loaded;
        }

        static void item_Loaded(object sender, RoutedEventArgs e)
        {
            // Selected bubbles up from nested tree items, so only the item that raised the event
            // scrolls.
            if (!object.ReferenceEquals(sender, e.OriginalSource))
                return;

            MenuItem item = e.OriginalSource as MenuItem;
            TreeViewItem item1 = e.OriginalSource as TreeViewItem;

            if (item != null)
                item.BringIntoView();
            else
                item1.BringIntoView();
        }
    }
}
