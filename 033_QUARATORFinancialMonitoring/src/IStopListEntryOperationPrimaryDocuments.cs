using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Primary documents of an <see cref="IStoplistEntryOperation"/>.
    /// </summary>
    public interface IStopListEntryOperationPrimaryDocuments : IBaseObjectCollection<IStoplistEntryOperationPrimaryDocument>
    {
    }
}
