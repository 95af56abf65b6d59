using QUARATOR.Business.Core;

namespace QUARATOR.ABS.Interfaces
{
    /// <summary>
    /// An accounting plan, loaded by its identifier through the business object factory.
    /// </summary>
    public interface IAccountingPlan : IBaseObject
    {
    }
}
