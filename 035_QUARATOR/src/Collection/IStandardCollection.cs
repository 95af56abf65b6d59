using System.Collections.Generic;
namespace QUARATOR.Collection
{
	/// <summary>
	/// Обеспечивает работу с типовыми стандартными справочниками (единый интерфейс доступа)
	/// </summary>
	public interface IStandardCollection : IList<IStandardCollectionItem>
	{
		/// <summary>
		/// Ищет элемент коллекции по ID, возвращает Null, если не нашел такого
		/// </summary>
		IStandardCollectionItem FindByID(string id);

		/// <summary>
		/// Ищет элемент коллекции по ID, возвращает Null, если не нашел такого
		/// </summary>
		IStandardCollectionItem FindByID(int id);
	}
}
