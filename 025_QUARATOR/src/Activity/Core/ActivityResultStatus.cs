namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Итог выполнения деятельности
	/// </summary>
	public enum ActivityResultStatus
	{
		Ok,
		Cancel,
		Error
	}
}
