/*
 * Selects menu data templates from RTemplateDictionary by the type of the view-model item,
 * checking combo-box, separator and advanced items in that order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.Xaml.Selectors
{
    public class RObjectTemplateSelector : DataTemplateSelector
    {
        decimal objectTypeID;
        public decimal ObjectTypeID
        {
            get
            {
                return objectTypeID;
            }
            set
            {
                objectTypeID = value;
            }
        }
        #region DataTemplateSelector

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            IViewModelMenuItem menuItem = item as IViewModelMenuItem;
            // Non-menu items get no template.
            if (menuItem == null)
                return null;

            // These are exact type comparisons, so a subclass of either view-model is not matched
            // here.
            if (menuItem.GetType() == typeof(RСomboBoxMenuItemViewModel))
                return RTemplateDictionary.Dictionary["MenuCombBoxTemplate"] as DataTemplate;

            if (menuItem.GetType() == typeof(RViewModelSeparator))
                return RTemplateDictionary.Dictionary["MenuSeparatorTemplate"] as DataTemplate;

            // This is a type-or-subclass test, so the cast cannot fail. For example, an advanced
            // item named "X" returns Dictionary["X"], while one with an empty name falls through.
            if ((menuItem.GetType() == typeof(RAdvansedMenuItemViewModel)) || (menuItem.GetType().IsSubclassOf(typeof(RAdvansedMenuItemViewModel))))
            {
                RAdvansedMenuItemViewModel mi = (RAdvansedMenuItemViewModel)menuItem;
                if (!String.IsNullOrEmpty(mi.ItemTemplateName))
                    return RTemplateDictionary.Dictionary[mi.ItemTemplateName] as DataTemplate;
            }

            // The default for all remaining menu items, with or without an icon.
            return RTemplateDictionary.Dictionary["MenuTemplate"] as DataTemplate;
        }
        #endregion
        #region Construct&destruct
        #endregion
    }
}
