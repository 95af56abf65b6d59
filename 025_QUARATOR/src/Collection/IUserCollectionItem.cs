namespace QUARATOR.Collection
{
	/// <summary>
	/// Элемент индивидуального справочника
	/// </summary>
	public interface IUserCollectionItem : IStandardCollectionItem
	{
	}
}
