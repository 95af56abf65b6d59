using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Identity documents of an <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryIdentDocs : IBaseObjectCollection<IStoplistEntryIdentDoc>
    {
    }
}
