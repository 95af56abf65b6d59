/*
 * Four DataTemplateSelectors pick templates by key from RTemplateDictionary.Dictionary. They
 * choose by transition type, wrapped or bare, by mapping source type, and by recipient transition
 * type, and forms always get the hierarchical template. Each lookup uses an as-cast, so a key
 * holding something other than a DataTemplate yields null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Controls.Xaml;
using QUARATOR.ReportGeneration;
namespace QUARATOR.Reports
{
    public class ReportTransitionTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Wrapped and bare transitions map to different keys. A wrapper around any other
            // transition type, or any unmatched item, falls through to EmptyTransition.
            RReportTransitionWrapper wr = item as RReportTransitionWrapper;
            if (wr != null)
            {
                // The is checks also match subclasses, and the report-to-report check runs first.
                if (wr.Transition is RReport2ReportTransition)
                {
                    return RTemplateDictionary.Dictionary["ReportToReportTransitionWr"] as DataTemplate;
                }
                else if (wr.Transition is RReport2OperationTransition)
                {
                    return RTemplateDictionary.Dictionary["ReportToOperationTransitionWr"] as DataTemplate;
                }
            }
            else
            {
                RReport2ReportTransition tr = item as RReport2ReportTransition;
                if (tr != null)
                {
                    return RTemplateDictionary.Dictionary["ReportToReportTransition"] as DataTemplate;
                }
                RReport2OperationTransition op = item as RReport2OperationTransition;
                if (op != null)
                {
                    return RTemplateDictionary.Dictionary["ReportToOperationTransition"] as DataTemplate;
                }
            }
            return RTemplateDictionary.Dictionary["EmptyTransition"] as DataTemplate;
        }
    }

    public class ReportMappingSourceTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            RReportTransitionMapping mapping = item as RReportTransitionMapping;
            // A null item, a non-mapping item or any other source type gets StringTemplate.
            if (mapping != null && mapping.SourceType == ReportMappingSourceType.Column)
            {
                return RTemplateDictionary.Dictionary["ColumnMappingTemplate"] as DataTemplate;
            }
            else if (mapping != null && mapping.SourceType == ReportMappingSourceType.Param)
            {
                return RTemplateDictionary.Dictionary["ParamMappingTemplate"] as DataTemplate;
            }
            return RTemplateDictionary.Dictionary["StringTemplate"] as DataTemplate;
        }
    }

    public class ReportRecipientCellSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            RReportTransitionMapping mapping = item as RReportTransitionMapping;
            // This is an exact type match with GetType(), so a subclass of
            // RReport2OperationTransition gets RecipientReportTemplate, unlike the is checks in
            // the transition selector.
            if (mapping != null && mapping.Transition.GetType() == typeof(RReport2OperationTransition))
            {
                return RTemplateDictionary.Dictionary["RecipientOperationTemplate"] as DataTemplate;
            }

            return RTemplateDictionary.Dictionary["RecipientReportTemplate"] as DataTemplate;
        }
    }
    public class ReportFormTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The item is ignored, so every form is shown with the hierarchical template.
            return RTemplateDictionary.Dictionary["HierarchicalReportTemplate"] as DataTemplate;
        }
    }
}
