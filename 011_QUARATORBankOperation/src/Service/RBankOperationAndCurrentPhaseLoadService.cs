/*
 * Describes a stored-procedure read that loads a bank operation together with its current phase.
 * The long ID is fixed by the constructor, has no setter, and is exposed under p_operationId
 * through its attribute.
 */
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.BankOperation.Service
{
    [RReadCollection("RMON.GetBankOperationAndPhase", Method = RReadMethod.StoredProcedure)]
    internal class RBankOperationAndCurrentPhaseLoadService : RCollectionServiceAdapter
    {
		#region Members

		private long m_OperationID = 0;
		
		#endregion

		#region Constructor

		public RBankOperationAndCurrentPhaseLoadService(long operationID)
            : base ()
        {
			m_OperationID = operationID;
        }

		#endregion

		#region RBaseExecService Members

		[RServiceProperty("p_operationId")]
		public long OperationID
		{
			get { return m_OperationID; }
		}

		#endregion
	}
}
