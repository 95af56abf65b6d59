using QUARATOR.Business.Core;
namespace QUARATOR.Collection
{
	/// <summary>
	/// Представляет элемент стандартной (типовой) коллекции
	/// </summary>
	public interface IStandardCollectionItem : IName
	{
		/// <summary>
		/// Возвращает целочисленное значение, которое может использоваться в качестве ключа
		/// </summary>
		int ID { get; }

		/// <summary>
		/// Возвращает значение ключа в строковом представлении (когда значения ключей не укладываются в int)
		/// </summary>
		string StringID { get; }

		/// <summary>
		/// Возвращает короткое имя элемента
		/// </summary>
		string ShortName { get; }

		/// <summary>
		/// Возвращает полное имя элемента
		/// </summary>
		string FullName { get; }
	}
}
