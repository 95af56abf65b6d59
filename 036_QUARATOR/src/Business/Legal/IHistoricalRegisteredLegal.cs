namespace QUARATOR.Business.Legal
{
    /// <summary>
    /// Исторический срез зарегистрированного клиента - юридического лица.
    /// </summary>
    public interface IHistoricalRegisteredLegal : ILegal
    {
    }
}
