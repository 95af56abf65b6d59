namespace QUARATOR.Business.Client
{
    /// <summary>
    /// Исторический срез зарегистрированного клиента - физического лица.
    /// </summary>
    public interface IHistoricalRegisteredClient : INatural
    {
    }
}
