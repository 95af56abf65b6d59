using System.Collections.Specialized;

namespace QUARATOR.Collection
{
	/// <summary>
	/// Коллекция бизнес-объектов, оповещающая об изменении своего состава
	/// </summary>
	public interface IBaseObjectCollection<T> : IRCollection<T>, INotifyCollectionChanged
	{
	}
}
