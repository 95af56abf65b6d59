using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// The collection of stop lists.
    /// </summary>
    public interface IStoplistCollection : IBaseObjectCollection<IStoplist>
    {
    }
}
