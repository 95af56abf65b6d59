using System.Collections.Generic;
using System.ComponentModel;

namespace QUARATOR.Business.BankOperation
{
    /// <summary>
    /// Bank operations, such as the child operations of an operation.
    /// </summary>
    public interface IBankOperationCollection : ICollection<IBankOperation>, ICollectionViewFactory
    {
    }
}
