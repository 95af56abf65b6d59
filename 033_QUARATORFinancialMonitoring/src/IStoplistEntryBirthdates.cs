using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Birth dates of an <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryBirthdates : IBaseObjectCollection<IStoplistEntryBirthdate>
    {
    }
}
