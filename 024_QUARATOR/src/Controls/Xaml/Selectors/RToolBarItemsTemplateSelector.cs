/*
 * Picks toolbar data templates from RTemplateDictionary by view-model type and icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.Xaml.Selectors
{
    public class RToolBarItemsTemplateSelector : DataTemplateSelector
    {
        #region DataTemplateSelector

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            IViewModelMenuItem menuItem = item as IViewModelMenuItem;
            if (menuItem == null)
                return null;

            // These are exact type tests: subclasses of the combo-box or separator view-models
            // continue to the checks below.
            if (menuItem.GetType() == typeof(RСomboBoxMenuItemViewModel))
                return RTemplateDictionary.Dictionary["ToolBarCombBoxTemplate"] as DataTemplate;

            if (menuItem.GetType() == typeof(RViewModelSeparator))
                return RTemplateDictionary.Dictionary["ToolBarSeparatorTemplate"] as DataTemplate;

            // The as cast accepts subclasses too. A non-empty ItemTemplateName wins; otherwise the
            // icon rule decides.
            RAdvansedMenuItemViewModel mi = item as RAdvansedMenuItemViewModel;
            if (mi != null)
            {
                if (!String.IsNullOrEmpty(mi.ItemTemplateName))
                    return RTemplateDictionary.Dictionary[mi.ItemTemplateName] as DataTemplate;
            }

            // Items without an icon get the text-only button template, and those with one get the
            // image button template.
            if (menuItem.Icon == null)
                return RTemplateDictionary.Dictionary["ToolBarButtonTextTemplate"] as DataTemplate;

            return RTemplateDictionary.Dictionary["ToolBarButtonTemplate"] as DataTemplate;
        }
        #endregion
        #region Construct&destruct
        #endregion
    }
}
