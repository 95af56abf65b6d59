using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Cancel reasons of an <see cref="IStoplistEntryOperation"/>.
    /// </summary>
    public interface IStopListEntryOperationCancelReasons : IBaseObjectCollection<IStopListEntryOperationCancelReason>
    {
    }
}
