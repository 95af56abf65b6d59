namespace QUARATOR.AddInfo
{
	/// <summary>
	/// Вид записи дополнительной информации
	/// </summary>
	public enum AddInfoRecordType
	{
		Field,
		SingleList,
		SingleEditedList,
		MultiList,
		MultiEditedList,
		BynaryData
	}
}
