namespace QUARATOR.FinancialMonitoring
{
	#region Using

	using System.Collections.Generic;
	using System.Linq;
	using QUARATOR.Business.Core;

	#endregion Using

	/// <summary>
	/// Абстрактный класс списков совпадений со стоп-листами
	/// </summary>
	public abstract class RStoplistMatchesList : List<IStoplistMatchExtended>, IStoplistMatchesList
	{
		#region IStoplistMatchesList Members

		#region Существенности

		/// <summary>
		/// Загрузка
		/// </summary>
		public abstract void Load();

		#endregion

		#region Несущественности

		/// <summary>
		/// Получение коллекции стоп-листов
		/// </summary>
		public IList<IStoplist> Stoplists
		{
			get
			{
				// Stop lists are made unique by their default equality. Each call builds a new
				// list and may load entries lazily.
				return this.Select(slmExtended => slmExtended.StoplistEntry.Stoplist).Distinct().ToList();
			}
		}

		#endregion

		#endregion
	}
}
