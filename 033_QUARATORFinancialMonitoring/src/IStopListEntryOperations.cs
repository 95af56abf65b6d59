using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Operations of an <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStopListEntryOperations : IBaseObjectCollection<IStoplistEntryOperation>
    {
    }
}
