namespace QUARATOR.AddInfo
{
	/// <summary>
	/// Источник значений списка дополнительной информации
	/// </summary>
	public enum AddInfoListType
	{
		ManualEditList,
		QueryList
	}
}
