using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Sanctions of an <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntrySanctions : IBaseObjectCollection<IStoplistEntrySanction>
    {
    }
}
