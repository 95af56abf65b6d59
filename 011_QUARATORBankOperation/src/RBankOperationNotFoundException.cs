/*
 * Signals that a bank operation could not be found, taking its message text from error code SM002
 * with the operation ID as the parameter.
 */
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;
using QUARATOR.BankOperation.Service;

namespace QUARATOR.BankOperation
{
    public class RBankOperationNotFoundException : RDBNotFoundException
    {
        public RBankOperationNotFoundException(decimal p_nOPID)
            : base(new RError("SM002", p_nOPID.ToString()).Text) { }
    }
}
