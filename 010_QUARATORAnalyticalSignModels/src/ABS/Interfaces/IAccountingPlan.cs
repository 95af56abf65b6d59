using QUARATOR.Business.Core;

namespace QUARATOR.ABS.Interfaces
{
    /// <summary>
    /// План счетов, к которому относятся группы аналитических признаков и описаний отчетов; read
    /// through the business object factory by its ID.
    /// </summary>
    public interface IAccountingPlan : IBaseObject, IBDObjectReference
    {
    }
}
