/*
 * Scrolls menu and tree items into view through an attached bool property. Setting it to true
 * hooks item_Loaded to a MenuItem's Loaded event, or to the Selected event of any other element,
 * which is treated as a TreeViewItem; false unhooks the handler. The handler then calls
 * BringIntoView on the element that raised the event.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.PresentationCore
{
    public class MenuItemBehaviour
    {
        public static readonly DependencyProperty IsBroughtIntoViewWhenSelectedProperty =
        DependencyProperty.RegisterAttached("IsBroughtIntoViewWhenSelected", typeof(bool), typeof(MenuItemBehaviour), new UIPropertyMetadata(false, OnIsBroughtIntoViewWhenSelectedChanged));

        public static bool GetIsBroughtIntoViewWhenSelected(TreeViewItem treeViewItem)
        {
            return (bool)treeViewItem.GetValue(IsBroughtIntoViewWhenSelectedProperty);
        }

        public static void SetIsBroughtIntoViewWhenSelected(MenuItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(IsBroughtIntoViewWhenSelectedProperty, value);
        }


        private static void OnIsBroughtIntoViewWhenSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            MenuItem menuItem = depObj as MenuItem;
            TreeViewItem treeViewItem = depObj as TreeViewItem;
            if (!(e.NewValue is bool))
                return;

            if (menuItem == null)
            {
                if ((bool)e.NewValue)
                    treeViewItem.Selected += item_Loaded;
                else
                    treeViewItem.Selected -= item_Loaded;
            }
            else
             if ((bool)e.NewValue)
                menuItem.Loaded += item_Loaded;
            else
                menuItem.Loaded -= item_Loaded;
        }

        static void item_Loaded(object sender, RoutedEventArgs e)
        {
            // Selected bubbles from nested TreeViewItems up to their parents, so only the item
            // that raised the event brings itself into view.
            if (!object.ReferenceEquals(sender, e.OriginalSource))
                return;

            MenuItem menuItem = e.OriginalSource as MenuItem;
            TreeViewItem treeViewItem = e.OriginalSource as TreeViewItem;

            // Any source that is not a MenuItem is taken to be a TreeViewItem.
            if (menuItem != null)
                menuItem.BringIntoView();
            else
                treeViewItem.BringIntoView();
        }
    }
}
