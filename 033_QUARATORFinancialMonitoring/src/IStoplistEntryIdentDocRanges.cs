using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Identity document ranges of an <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryIdentDocRanges : IBaseObjectCollection<IStoplistEntryIdentDocRange>
    {
    }
}
