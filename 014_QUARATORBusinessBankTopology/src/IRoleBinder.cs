using QUARATOR.Business.Core;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Привязка роли сотрудника к объекту; реализация берётся из локатора служб.
    /// </summary>
    public interface IRoleBinder : IUsedObjectBinder
    {
    }
}
