using QUARATOR.Business.Core;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Binds an employee role to an object; the implementation is resolved from the service locator.
    /// </summary>
    public interface IRoleBinder : IUsedObjectBinder
    {
    }
}
