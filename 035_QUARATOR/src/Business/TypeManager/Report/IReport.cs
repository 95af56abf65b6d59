namespace QUARATOR.Business.TypeManager.Report
{
    using System.Collections.Generic;

    using QUARATOR.Business.Core;
    using QUARATOR.Business.Core.AdditionalInfo;
    using QUARATOR.Business.TypeManager.Notification2;
    using QUARATOR.Core;
    using QUARATOR.Core.Security;
    using QUARATOR.Collection.Builder;
    using System;

    /// <summary>
    /// Report definition combining its parameters, columns, transitions and the XAML used to build
    /// its filter and forms.
    /// </summary>
    public interface IReport : IBaseObject, IObject, IObjectReference, IDynamicTypeDescriptor, IXmlSerialaze, IName, IRightSubject, ISQLMetadataProvider, IReportReference
    {
        /// <summary>
        /// An ordered list, unlike Columns and Transitions; IReportParameter.OrderNumber carries
        /// the display order.
        /// </summary>
        IList<IReportParameter> Parameters { get; }
        ICollection<IReportTransition> Transitions { get; }
        ICollection<IReportColumn> Columns { get; }
        /// <summary>
        /// XAML markup for the filter panel; IReportHelper.XamlFilterContent can build the same
        /// kind of markup from the parameters.
        /// </summary>
        string AnyFilterXAML { get; }
        string AnyFormXAML { get; }
        string AnyTableFormXAML { get; }
        string Author { get; }
        string GroupName { get; }
        /// <summary>
        /// Содержит имя колонки, значение которой соответсвует имени файла столбец, по которому идет разделение файла
        /// </summary>
        string FileDivisionColumnName { get; }
        bool IsStandard { get; }
        string Version { get; }
        /// <summary>
        /// Picks how the report is used; see RReportType.
        /// </summary>
        RReportType ReportType { get; }

        /// <summary>
        /// коллекция маппингов параметров отчета
        /// да-да, параметров именно отчета - результата запроса, а не исходного отчета.
        /// при выполнении отчета IReportParameter.TargetParameter будет содержать требуемое значение
        /// </summary>
        ICollection<IReportReportMapping> ReportParamMappingCollection { get; }

        /// <summary>
        /// Nullable; null means no fetch limit is set for the report.
        /// </summary>
        int? FetchCount { get; }

        /// <summary>
        /// Context menus attached to rows of the report output.
        /// </summary>
        IObjectContextMenues ReportContextMenues { get; }
        /// <summary>
        /// Словарь вида [Псевдоним, Заглавие] дублирующих столбцов
        /// </summary>
        Dictionary<string, string> PairsNamesColumnsCollection { get; }
    }
}
