namespace QUARATOR.Business.Legal
{
    /// <summary>
    /// A history snapshot of a registered legal person client.
    /// </summary>
    public interface IHistoricalRegisteredLegal : ILegal
    {
    }
}
