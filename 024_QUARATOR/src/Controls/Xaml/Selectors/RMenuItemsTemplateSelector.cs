/*
 * Picks menu data templates from RTemplateDictionary by view-model type, ignoring icons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.Xaml.Selectors
{
    public class RMenuItemsTemplateSelector : DataTemplateSelector
    {
        #region DataTemplateSelector

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            IViewModelMenuItem menuItem = item as IViewModelMenuItem;
            if (menuItem == null)
                return null;

            // Combo-box items are tested before separators, and both tests match the exact type
            // only.
            if (menuItem.GetType() == typeof(RСomboBoxMenuItemViewModel))
                return RTemplateDictionary.Dictionary["MenuCombBoxTemplate"] as DataTemplate;

            if (menuItem.GetType() == typeof(RViewModelSeparator))
                return RTemplateDictionary.Dictionary["MenuSeparatorTemplate"] as DataTemplate;

            // Accepts RAdvansedMenuItemViewModel and any subclass, so the cast below cannot fail.
            // A non-empty ItemTemplateName selects that dictionary entry; an empty one falls back
            // to MenuTemplate.
            if ((menuItem.GetType() == typeof(RAdvansedMenuItemViewModel)) || (menuItem.GetType().IsSubclassOf(typeof(RAdvansedMenuItemViewModel))))
            {
                RAdvansedMenuItemViewModel mi = (RAdvansedMenuItemViewModel)menuItem;
                if (!String.IsNullOrEmpty(mi.ItemTemplateName))
                    return RTemplateDictionary.Dictionary[mi.ItemTemplateName] as DataTemplate;
            }

            // The fallback for plain items and for advanced items without a template name.
            return RTemplateDictionary.Dictionary["MenuTemplate"] as DataTemplate;
        }
        #endregion
        #region Construct&destruct
        #endregion
    }
}
