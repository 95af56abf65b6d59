namespace QUARATOR.Business.Money
{
	/// <summary>
	/// Фабричный интерфейс по созданию экземпляров валюты.
	/// </summary>
	public interface ICurrencyManager
	{
		/// <summary>
		/// Пустая валюта.
		/// </summary>
		ICurrency Empty { get; }

		/// <summary>
		/// Резидентная валюта (в расчетах всегда 810).
		/// </summary>
		ICurrency ResidentCurrency { get; }

		/// <summary>
		/// Возвращает валюту по идентификатору. Предполагается использование банковской коллекции валют.
		/// </summary>
		QUARATOR.Business.Money.ICurrency GetCurrency(decimal nCURC);

		/// <summary>
		/// Возвращает коллекцию валют. Предполагается использование банковской коллекции валют.
		/// </summary>
		QUARATOR.Business.Money.ICurrencyCollection CurrencyCollection { get; }

		/// <summary>
		/// Возвращает коллекцию валют необходимых для обслуживания клиентов. Предполагается использование банковской коллекции валют.
		/// </summary>
		QUARATOR.Business.Money.ICurrencyCollection CurrencyServicingCollection { get; }

		/// <summary>
		/// Возвращает коллекцию валют, которые являются драгоценными металлами. Предполагается использование банковской коллекции валют.
		/// </summary>
		QUARATOR.Business.Money.ICurrencyCollection PreciousMetalCollection { get; }
	}
}
