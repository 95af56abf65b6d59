/*
 * A read-only mapping that names a destination parameter, the kind of its source and the source
 * text.
 */
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
namespace QUARATOR.Business.TypeManager.Report
{
    public interface IReportTransitionMapping
    {
        string DestinationParameterName { get; }
        ReportMappingSourceType SourceType { get; }
        string Source { get; }
    }
}
