namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Позволяет заполнить в объекте ссылку на используемый объект
    /// </summary>
    public interface IUsedObjectBinder
    {
        /// <summary>
        /// Fills obj's reference to the used object, with prov as the save provider.
        /// </summary>
        void Bind(IBDObjectReference usedObjectReference, IBDObjectReference obj, QUARATOR.Common.IRSaveProvider prov);
    }
}
