/*
 * Describes a report transition that leads to a typical operation and keeps its place among
 * ordered objects.
 */
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Business.Core;
namespace QUARATOR.Business.TypeManager.Report
{
    public interface IReport2OperationTransition : IReportTransition, IOrderedObject
    {
        ITypicalOperation TargetOperation { get; }
    }
}
