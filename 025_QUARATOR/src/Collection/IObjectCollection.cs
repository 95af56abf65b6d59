namespace QUARATOR.Collection
{
	/// <summary>
	/// Коллекция объектов, имеющих идентификатор и тип
	/// </summary>
	public interface IObjectCollection<T> : IBaseObjectCollection<T>
	{
	}
}
