namespace QUARATOR.Common
{
	/// <summary>
	/// Вид различия при сравнении объектов
	/// </summary>
	public enum CompareDifferentType
	{
		None,
		SimpleDif,
		OnlyBaseValue,
		OnlyOtherValue,
		Mixsed,
		CollectionDiff
	}
}
