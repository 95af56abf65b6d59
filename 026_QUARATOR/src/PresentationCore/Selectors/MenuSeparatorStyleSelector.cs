/*
 * Chooses a style from ContextMenuResources for main menu items. Only RViewModelMenuItem items get
 * a style; every other item gets null. An item that is also an RBaseVisualViewModelTreeItem is
 * checked in order for separator, transition, and then command or children. A plain menu item gets
 * only the command-or-children test.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.PresentationCore.Selectors
{
    public class MenuSeparatorStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;
            // The dictionary is loaded on every call, before the item's type is checked, so even
            // items that receive no style pay for the load.
            Uri contextMenuResourcesUri = new Uri("QUARATOR.Core;component/RViewResources/ContextMenuResources.xaml", UriKind.Relative);
            ResourceDictionary contextMenuResDict = System.Windows.Application.LoadComponent(contextMenuResourcesUri) as ResourceDictionary;

            RViewModelMenuItem viewModelMenuItem = item as RViewModelMenuItem;
            if (viewModelMenuItem != null)
            {
                var viewModelTree = item as RBaseVisualViewModelTreeItem;
                if (viewModelTree != null)
                {
                    // The separator check comes first, so a separator gets the separator style
                    // whatever its command or children.
                    if (viewModelTree.Separator)
                        style = contextMenuResDict["menuMainSeparatorItemStyle"] as Style;
                    else
                    {
                        if (viewModelTree as RActionedTransitionMenuItem != null && (viewModelTree as RActionedTransitionMenuItem).Transition != null)
                            style = contextMenuResDict["mainTransitionMenuItemStyle"] as Style;
                        else if (viewModelTree.ItemCommand != null || (viewModelTree.ChildrenItems != null && viewModelTree.ChildrenItems.Count != 0))
                            style = contextMenuResDict["mainMenuItemStyle"] as Style;
                        else
                            style = contextMenuResDict["menuMainHeaderItemStyle"] as Style;
                    }
                }
                else
                {
                    // A menu item with neither a command nor children, such as a bare group label,
                    // gets the header style.
                    if (viewModelMenuItem.ItemCommand != null || (viewModelMenuItem.ChildrenItems != null && viewModelMenuItem.ChildrenItems.Count != 0))
                        style = contextMenuResDict["mainMenuItemStyle"] as Style;
                    else
                        style = contextMenuResDict["menuMainHeaderItemStyle"] as Style;
                }
            }

            return style;
        }
    }
}
