/*
 * Pairs a typical treasure and typical state with nullable unit-count and amount totals.
 */
using QUARATOR.Business.Financial;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	internal struct TreasuresTotal
	{
		public RTypicalTreasure TypicalTreasure;
		public RTreasureCategoryTypicalState TypicalState;
		public decimal? TotalUnitCount;
		public decimal? TotalAmount;

	}
}
