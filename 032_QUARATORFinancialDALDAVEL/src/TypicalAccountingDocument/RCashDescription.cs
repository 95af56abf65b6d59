/*
 * Cash document descriptions; DisplayString labels each member, and MemorialOrder is the zero
 * default.
 */
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.ValueCore;

namespace QUARATOR.Financial.DALDAVEL.TypicalAccountingDocument
{
	public enum RCashDescription
	{
		[DisplayString("Мемориальный ордер")]
		MemorialOrder = 0,
		[DisplayString("Кассовый ордер")]
		CashOrder = 1
	}
}
