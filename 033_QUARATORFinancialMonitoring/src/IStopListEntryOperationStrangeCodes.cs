using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Unusual-operation codes of an <see cref="IStoplistEntryOperation"/>.
    /// </summary>
    public interface IStopListEntryOperationStrangeCodes : IBaseObjectCollection<IStoplistEntryOperationStrangeCode>
    {
    }
}
