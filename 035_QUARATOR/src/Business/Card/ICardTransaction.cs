using QUARATOR.Business.Core;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Financial card transaction (message) loaded as a business object.
    /// </summary>
    public interface ICardTransaction : IBaseCardTransaction, IObject
    {
    }
}
