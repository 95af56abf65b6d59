/*
 * Defines the delete, insert and update commands for the named sums of a typical operation, each
 * deriving from the previous one. Delete identifies a sum by document ID and its type name. Insert
 * adds the amount, alias, flags, formulas and source name. Update adds the previous type name.
 */
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collection;
using QUARATOR.Core.ResourceAccess.Service;
using QUARATOR.Data;

namespace QUARATOR.Business.Financial.Internal.Service
{
	[RServiceName("FINANCIALSHEMA.TypicalSumma_Delete", AutoAddErrorParam = true)]
	internal class RTypicalSummaDeleteService : RExecServiceAdapter
	{
		[RServiceProperty("p_nTypicalDocumentID")]
		public decimal TypicalDocumentID { get; set; }

		[RServiceProperty("p_sSummType")]
		public string Name { get; set; }

	} //RTypicalSummaDeleteService

	[RServiceName("FINANCIALSHEMA.TypicalSumma_Insert", AutoAddErrorParam = true)]
	internal class RTypicalSummaInsertService : RTypicalSummaDeleteService
	{
		[RServiceProperty("p_nDetailedPositionsSum")]
		public decimal DetailedPositionsSum { get; set; }

		[RServiceProperty("p_sSummAlias")]
		public string Comment { get; set; }

		[RServiceProperty("p_sSummFlags")]
		public string SummFlags { get; set; }

		[RServiceProperty("p_sSummFormula")]
		public string SummFormula { get; set; }

		[RServiceProperty("p_sCurrencyMethodFormula")]
		public string CurrencyMethodFormula { get; set; }

		[RServiceProperty("p_sSummSourceName")]
		public string SummSourceName { get; set; }

	} //RTypicalSummaInsertService

	[RServiceName("FINANCIALSHEMA.TypicalSumma_Update", AutoAddErrorParam = true)]
	internal class RTypicalSummaUpdateService : RTypicalSummaInsertService
	{
		/// <summary>
		/// Holds the type name before the change, while the inherited Name property carries the new
		/// value.
		/// </summary>
		[RServiceProperty("p_sOldSummType")]
		public string OldName { get; set; }
	} //RTypicalSummaUpdateService
}//QUARATOR.Business.Financial.Internal.Service
