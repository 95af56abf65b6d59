/*
 * Chooses a context-menu style for data grid menu items from the shared ContextMenuResources
 * dictionary. Separators, transition items, actionable items and plain headers each get their own
 * style. Anything that is not an RBaseVisualViewModelTreeItem gets null, so no style is selected
 * for it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.PresentationCore.Selectors
{
    public class DataGridMenuSeparatorStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;
            RBaseVisualViewModelTreeItem viewModelTree = item as RBaseVisualViewModelTreeItem;
            if (viewModelTree != null)
            {
                // The resource dictionary is loaded again on every call for a tree item; it is not
                // cached.
                Uri contextMenuResourcesUri = new Uri("QUARATOR.Core;component/RViewResources/ContextMenuResources.xaml", UriKind.Relative);
                ResourceDictionary contextMenuResDict = System.Windows.Application.LoadComponent(contextMenuResourcesUri) as ResourceDictionary;
                if (viewModelTree.Separator)
                    style = contextMenuResDict["menuMainSeparatorItemStyle"] as Style;
                else
                {
                    // A transition menu item gets the transition style only when its Transition is
                    // set; otherwise it falls through to the checks below.
                    if (viewModelTree as RActionedTransitionMenuItem != null && (viewModelTree as RActionedTransitionMenuItem).Transition != null)
                        style = contextMenuResDict["mainTransitionMenuItemStyle"] as Style;
                    else
                    {
                        // An item is styled as actionable only if it is an
                        // RBaseVisualViewModelTreeItemWithObject and has a non-zero ID, a command
                        // or at least one child. Every other item, including a tree item with a
                        // command that is not of the WithObject type, gets the header style.
                        if (viewModelTree is RBaseVisualViewModelTreeItemWithObject
                                && ((viewModelTree as RBaseVisualViewModelTreeItemWithObject).ID != 0
                                || viewModelTree.ItemCommand != null 
                                || (viewModelTree.ChildrenItems != null && viewModelTree.ChildrenItems.Count != 0)))
                            style = contextMenuResDict["mainMenuItemStyle"] as Style;
                        else
                            style = contextMenuResDict["menuMainHeaderItemStyle"] as Style;
                    }
                }
            }

            return style;
        }
    }
}
