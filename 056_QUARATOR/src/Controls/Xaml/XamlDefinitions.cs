/*
 * Searches WPF menu trees by element name and declares two element collections. FindItem walks an
 * ItemsControl's Items depth-first and descends into any item that is itself an ItemsControl, so
 * it reaches nested submenus. RContextMenuItems and RToolBarItems add nothing to
 * ObservableCollection<FrameworkElement>.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Interop;

namespace QUARATOR.Controls.Xaml
{
    public static class MenuHelper
    {
        /// <summary>
        /// Returns the first match in pre-order, or null if there is none. A node is checked before
        /// its children, and an earlier sibling's whole subtree is checked before later siblings.
        /// Every item must be a FrameworkElement, or the foreach cast throws InvalidCastException.
        /// </summary>
        public static FrameworkElement FindItem(ItemsControl element, string Name)
        {
            foreach(FrameworkElement item in element.Items)
            {
                if(item.Name == Name)
                {
                    return item;
                }
                else
                {
                    ItemsControl elem = item as ItemsControl;
                    if(elem != null)
                    {
                        FrameworkElement res = FindItem(elem, Name);
                        if(res != null)
                        {
                            return res;
                        }
                    }
                }
            }
            return null;
        }

        public static Button MadeButton(string Text, Image img,
           ExecutedRoutedEventHandler Handler,
           int Width, int Height)
        {
            throw new Exception();
        }

        public static MenuItem MadeMenuItem(string Text, Image img,
           ExecutedRoutedEventHandler Handler,
           int Width, int Height)
        {
            throw new Exception();
        }
        
    }



    public class RContextMenuItems : System.Collections.ObjectModel.ObservableCollection<FrameworkElement>
    {

    }

    public class RToolBarItems : System.Collections.ObjectModel.ObservableCollection<FrameworkElement>
    {

    }
}
