namespace QUARATOR.Business.TypeManager.Report
{
 using System.Collections.Generic;

    using QUARATOR.ViewModel.Core;
    /// <summary>
    /// Helper services for reports: resolving a report, building filter XAML and creating
    /// transition services.
    /// </summary>
    public interface IReportHelper
    {

        /// <summary>
        /// Возвращает отчет на основе
        /// </summary>
        IReport GetReport(object obj);

        /// <summary>
        /// На основе коллекции описаний параметров строку xaml разметки, 
        /// описывающей редактирование этих параметров
        /// </summary>
        string XamlFilterContent(IEnumerable<IReportParameter> parameterCollection, bool addCheckBox);

        /// <summary>
        /// Overload that takes the parameters from the report itself.
        /// </summary>
        string XamlFilterContent(IReport report, bool addCheckBox);

        /// <summary>
        /// Returns a transition service bound to the given view model, which holds the report's
        /// rows.
        /// </summary>
        IReportTransitionService GetReportTransitionService(IViewModel report);

        /// <summary>
        /// Returns the parameter related to the given one as its sign parameter; see
        /// CydaLixParameterRole.IsSign.
        /// </summary>
        IReportParameter GetSignReportParameter(IReportParameter parameter);
    }
}
