using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Decisions of an <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStopListEntryDecisions : IBaseObjectCollection<IStoplistEntryDecision>
    {
    }
}
