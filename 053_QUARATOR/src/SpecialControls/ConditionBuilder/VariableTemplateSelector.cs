/*
 * Picks the DataTemplate for a condition-builder item from the shared
 * RSpecialControlsTemplateDictionary. The choice depends on the item's type and on
 * PresentationType, which selects a short or a full form. Types are tested in a fixed order:
 * RConstantDescription, IFunctionDescription, IVariableDescription, then INamedValue. An item that
 * matches more than one type gets the first matching template. Null returns no template, and any
 * other type throws NotImplementedException.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.SpecialControls.ConditionBuilder
{
    public class VariableTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Set on each selector instance; Short selects the keys ending in Short, and every other
        /// value selects the full keys.
        /// </summary>
        public PresentationType PresentationType{ get; set;}

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            RConstantDescription rConstantVariable = item as RConstantDescription;
            if (rConstantVariable != null)
            {
                if (PresentationType == PresentationType.Short)
                {
                    // If the key is missing, for instance because Templates.xaml failed to load,
                    // the lookup and the as cast give null instead of throwing.
                    return RSpecialControlsTemplateDictionary.Dictionary["ConstantDescriptionShort"] as DataTemplate;
                }
                else
                {
                    return RSpecialControlsTemplateDictionary.Dictionary["ConstantDescription"] as DataTemplate;
                }
            }
            IFunctionDescription rFunctionDescription = item as IFunctionDescription;
            if (rFunctionDescription != null)
            {
                if (PresentationType == PresentationType.Short)
                {
                    return RSpecialControlsTemplateDictionary.Dictionary["FunctionDescriptionShort"] as DataTemplate;
                }
                else
                {
                    return RSpecialControlsTemplateDictionary.Dictionary["FunctionDescription"] as DataTemplate;
                }
            }
            IVariableDescription rVariableDescription = item as IVariableDescription;
            if (rVariableDescription != null)
            {
                // A variable description whose Name is exactly "Empty" gets the Empty template in
                // both presentations, because this check comes before PresentationType is looked
                // at.
                if (rVariableDescription.Name == "Empty")
                {
                    return RSpecialControlsTemplateDictionary.Dictionary["Empty"] as DataTemplate;
                }
                if (PresentationType == PresentationType.Short)
                {
                    return RSpecialControlsTemplateDictionary.Dictionary["VariableDescriptionShort"] as DataTemplate;
                }
                else
                {
                    return RSpecialControlsTemplateDictionary.Dictionary["VariableDescription"] as DataTemplate;
                }
            }
            INamedValue rNamedValue = item as INamedValue;
            if (rNamedValue != null)
            {
                if (PresentationType == PresentationType.Short)
                {
                    return RSpecialControlsTemplateDictionary.Dictionary["NamedValueShort"] as DataTemplate;
                }
                else
                {
                    return RSpecialControlsTemplateDictionary.Dictionary["NamedValue"] as DataTemplate;
                }
            }
            // Null fails every type test above, so it reaches this check and returns no template
            // instead of hitting the exception.
            if (item == null)
            {
                return null;
            }
            throw new NotImplementedException(String.Format("Не предусмотренный тип {0}",item.GetType().Name));
        }
    }
}
