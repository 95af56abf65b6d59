using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Addresses of an <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryAddresses : IBaseObjectCollection<IStoplistEntryAddress>
    {
    }
}
