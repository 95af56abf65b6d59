namespace QUARATOR.FinancialMonitoring
{
	using System;

	using QUARATOR.Common;
 
	/// <summary>
	/// Exception выдаваемый если при расчете уровня риска не была загружена информация о совпадениях со стоп-листами
	/// </summary>
	public class RNotLoadedClientStoplistInfoException : RGeneralException
	{
		#region Constructors

		/// <summary>
		/// Конструктор
		/// </summary>
		public RNotLoadedClientStoplistInfoException() : base("Не загружена информация о вхождениях клиента в стоп-листы") { }
		#endregion Constructors
	}
}
