namespace QUARATOR.AddInfo
{
	/// <summary>
	/// Формат поля дополнительной информации
	/// </summary>
	public enum AddInfoFieldFormatType
	{
		None,
		Number,
		DateTime,
		InputMask
	}
}
