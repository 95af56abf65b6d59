/*
 * Picks toolbar-style data templates for context menu items from RTemplateDictionary.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.Xaml.Selectors
{
    public class RContextMenuTemplateSelector : DataTemplateSelector
    {
        #region DataTemplateSelector

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            IViewModelMenuItem menuItem = item as IViewModelMenuItem;

            // Items that are not IViewModelMenuItem get no template.
            if (menuItem == null)
                return null;

            // These are exact type checks: subclasses of these two view-models skip both branches
            // and are handled below.
            if (menuItem.GetType() == typeof(RViewModelSeparator))
                return RTemplateDictionary.Dictionary["ToolBarSeparatorTemplate"] as DataTemplate;

            if (menuItem.GetType() == typeof(RСomboBoxMenuItemViewModel))
                return RTemplateDictionary.Dictionary["ToolBarCombBoxTemplate"] as DataTemplate;

            // For an advanced item, an explicit Template wins over ItemTemplateName; with neither,
            // the icon rule below applies. For example, no Template, an empty name and a set Icon
            // give ToolBarButtonTemplate, while a null Icon gives ToolBarButtonTextTemplate.
            RAdvansedMenuItemViewModel advTemplatedMenuItem= item as RAdvansedMenuItemViewModel;
            if (advTemplatedMenuItem != null)
            {
                if (advTemplatedMenuItem.Template != null)
                    return advTemplatedMenuItem.Template;

                if (!String.IsNullOrEmpty(advTemplatedMenuItem.ItemTemplateName))
                    return RTemplateDictionary.Dictionary[advTemplatedMenuItem.ItemTemplateName] as DataTemplate;
            }

            if (menuItem.Icon == null)
                return RTemplateDictionary.Dictionary["ToolBarButtonTextTemplate"] as DataTemplate;

            return RTemplateDictionary.Dictionary["ToolBarButtonTemplate"] as DataTemplate;
        }
        #endregion
        #region Construct&destruct
        #endregion
    }
}
