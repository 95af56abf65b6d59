namespace QUARATOR.FinancialMonitoring
{
    /// <summary>
    /// Existing stop-list matches of a client.
    /// </summary>
    public interface IClientCurrentStoplistEntries : IStoplistMatchesList
    {
    }
}
