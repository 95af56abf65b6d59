using System.Collections.Generic;

namespace QUARATOR.Collection
{
	/// <summary>
	/// Загружаемая и сохраняемая коллекция элементов заданного типа
	/// </summary>
	public interface IRCollection<T> : IRCollection, IList<T>
	{
	}
}
