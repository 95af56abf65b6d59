/*
 * Returns WPF framework elements found by key, by key within given XAML source, or built from the
 * source alone.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    using System.Windows;

    public interface IXAMLParsingService
    {
        FrameworkElement GetByKey(object key);

        FrameworkElement GetByKey(object key, string xamlSource);

        FrameworkElement GetBySource(string xamlSource);
    }
}
