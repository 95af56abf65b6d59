/*
 * Chooses how each report menu node is drawn in the tree: leaves get the ReportTemplate data
 * template and non-leaf nodes get HierarchicalReportTemplate, both looked up in
 * RTemplateDictionary.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Reports
{
    public class ReportTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            RTypicalMenuItem reportItemMenu = item as RTypicalMenuItem;
            // Anything that is not an RTypicalMenuItem gets no template.
            if ( reportItemMenu== null)
                return null;

            if (reportItemMenu.IsLeaf)
            {
                return RTemplateDictionary.Dictionary["ReportTemplate"] as DataTemplate;
            }
            else
            {
                return RTemplateDictionary.Dictionary["HierarchicalReportTemplate"] as DataTemplate;
            }
        }
    }
}
