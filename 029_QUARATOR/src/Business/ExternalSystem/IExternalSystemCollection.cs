using QUARATOR.Collection;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Коллекция внешних систем.
    /// </summary>
    public interface IExternalSystemCollection : IObjectCollection<IExternalSystem>
    {
    }
}
