/*
 * Analytical-sign evaluation methods with display labels; Expression, value zero, is the default.
 */
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.ValueCore;

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
	public enum RAnalyticalSignEvaluationMethod
	{
		[DisplayString("Выражение")]
  Expression = 0,
		[DisplayString("Доп. информация")]
  DopInfo = 1
	}
}
