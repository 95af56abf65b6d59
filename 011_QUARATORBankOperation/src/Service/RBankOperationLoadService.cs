/*
 * Describes a stored-procedure collection read of a bank operation by its decimal ID, passed as
 * p_operationId. The ID is fixed at construction with no setter, so each operation needs a new
 * instance.
 */
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.BankOperation.Service
{
    [RReadCollection("RMON.GetBankOperation", Method = RReadMethod.StoredProcedure)]
    internal class RBankOperationLoadService : RCollectionServiceAdapter
    {
		#region Members

		private decimal m_OperationID = 0;
		
		#endregion

		#region Constructor

		public RBankOperationLoadService(decimal operationID)
            : base ()
        {
			m_OperationID = operationID;
        }

		#endregion

		#region RBaseExecService Members

		[RServiceProperty("p_operationId")]
		public decimal OperationID
		{
			get { return m_OperationID; }
		}

		#endregion
	}
}
