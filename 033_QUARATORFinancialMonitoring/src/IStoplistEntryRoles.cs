using QUARATOR.Collection;

namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Roles of an <see cref="IStoplistEntry"/>.
    /// </summary>
    public interface IStoplistEntryRoles : IBaseObjectCollection<IStoplistEntryRole>
    {
    }
}
