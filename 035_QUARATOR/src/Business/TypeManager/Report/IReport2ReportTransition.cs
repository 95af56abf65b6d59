/*
 * Describes a report transition whose target is another report, with a flag for entering other
 * parameters.
 */
using QUARATOR.Core;
using QUARATOR.Business.Core;
namespace QUARATOR.Business.TypeManager.Report
{
    public interface IReport2ReportTransition : IReportTransition, IOrderedObject
    {
        bool EnterOtherParameters { get; }
        IReport TargetReport { get; }
    }
}
