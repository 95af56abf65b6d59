using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Service
{
	/// <summary>
	/// Загрузка состава операции
	/// </summary>
    [RReadCollectionAttribute("TYPICAL_OPERATION.TypicalOp_GetPhasesInOperation",
        Method = RReadMethod.SpPackageSys)]
    internal class RTypicalPhasesInOperationLoadService : RCollectionServiceAdapter
	{
		/// <summary>
		/// Both keys are fixed at construction; the history identifier selects which saved version
		/// of the operation's phases is read.
		/// </summary>
		public RTypicalPhasesInOperationLoadService(long typicalOperationID, long historyID)
		{
			TypicalOperationID = typicalOperationID;
			HistoryID = historyID;
		}

		/// <summary>
		/// Код операции
		/// </summary>
		[RServiceProperty("p_operationId")]
		public long TypicalOperationID { get; private set; }

		/// <summary>
		/// Идентификатор истории версии типовой операции
		/// </summary>
		[RServiceProperty("p_nHistoryID")]
		public long HistoryID { get; private set; }
	}
}
