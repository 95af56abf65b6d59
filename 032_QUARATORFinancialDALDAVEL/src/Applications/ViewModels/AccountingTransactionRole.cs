using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// Values are fixed at 0 and 1, and DisplayString gives each role its Russian caption.
	/// </summary>
	public enum AccountingTransactionRole
	{
		[DisplayString("Корректирующая")]
		AdjustmentTransaction = 0,

		[DisplayString("Сторнирующая")]
		ReverseTransaction =1,

		// The transaction that the adjusting and reversing ones refer to
		[DisplayString("Первичная")]
		PrimaryTransaction = 2
	}
}
