namespace QUARATOR.Business.Client
{
    /// <summary>
    /// A history snapshot of a registered natural person client.
    /// </summary>
    public interface IHistoricalRegisteredClient : INatural
    {
    }
}
