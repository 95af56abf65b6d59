namespace QUARATOR.Common
{
	/// <summary>
	/// Особый вид команды скрипта
	/// </summary>
	public enum RCommandSpecialType
	{
		None,
		Select
	}
}
