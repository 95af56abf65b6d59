namespace QUARATOR.Business.Money
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Валютная сумма.
	/// </summary>
	public interface ISum : INotifyPropertyChanged
	{
		/// <summary>
		/// Сумма.
		/// </summary>
		Decimal? Amount { get; set; }

		/// <summary>
		/// Валюта.
		/// </summary>
		ICurrency Currency { get; set; }

		/// <summary>
		/// Amount expressed in the currency's smallest unit. It is settable alongside Amount, so
		/// keep the two consistent.
		/// </summary>
		Decimal? AmountInMinimalUnit { get; set; }

		/// <summary>
		/// Equivalent in resident currency at the given date.
		/// </summary>
		ISum GetResidentCurrencySumEquivalent(DateTime date);
		/// <summary>
		/// Equivalent in resident currency without an explicit date.
		/// </summary>
		ISum GetResidentCurrencySumEquivalent();
	}
}
