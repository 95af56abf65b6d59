namespace QUARATOR.AddInfo
{
	/// <summary>
	/// Тип значения дополнительной информации
	/// </summary>
	public enum AddInfoValueType
	{
		String,
		Number,
		DateTime,
		BynaryData
	}
}
