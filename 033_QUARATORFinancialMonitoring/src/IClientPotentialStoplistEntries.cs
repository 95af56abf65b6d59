namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Potential stop-list matches of a client.
    /// </summary>
    public interface IClientPotentialStoplistEntries : IStoplistMatchesList
    {
    }
}
