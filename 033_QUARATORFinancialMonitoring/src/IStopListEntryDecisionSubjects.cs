using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Subjects of an <see cref="IStoplistEntryDecision"/>.
    /// </summary>
    public interface IStopListEntryDecisionSubjects : IBaseObjectCollection<IStopListEntryDecisionSubject>
    {
    }
}
