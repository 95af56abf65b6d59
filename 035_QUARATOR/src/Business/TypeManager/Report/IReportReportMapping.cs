/*
 * Maps a target report's parameter to a source; SourceType tells whether Source is a constant, a
 * parameter or a column, among the other ReportMappingSourceType kinds.
 */
using QUARATOR.Business.TypeManager.Report;
namespace QUARATOR.Business.TypeManager.Report
{
    public interface IReportReportMapping
    {
        string Name { get; }
        IReport TargetReport { get; }
        ReportMappingSourceType SourceType { get; set; }
        IReportParameter TargetParameter { get; set; }
        IReportParameter SourceParameter { get; }
        string Source { get; set; }
    }
}
