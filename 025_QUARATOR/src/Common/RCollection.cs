using System.Collections.Generic;

using QUARATOR.Collection;

namespace QUARATOR.Common
{
	/// <summary>
	/// Коллекция значений, читаемая адаптером, который задаёт наследник
	/// </summary>
	public abstract class RCollection<T> : ObservableCollectionWithViewFactory<T>
	{
		protected RCollection() : base() { }

		protected RCollection(IEnumerable<T> collection) : base(collection) { }
	}
}
