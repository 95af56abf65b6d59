using System.Collections.Generic;

namespace QUARATOR.Business.BankOperation
{
    /// <summary>
    /// Protocol of a bank operation: its records in order.
    /// </summary>
    public interface IOperationProtocol : IList<IOperationProtocolRecord>
    {
    }
}
