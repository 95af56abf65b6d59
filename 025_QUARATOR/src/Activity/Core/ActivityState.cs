namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Состояние деятельности
	/// </summary>
	public enum ActivityState
	{
		Created,
		Starting,
		Started,
		Terminating,
		Terminated,
		// An activity that ended with an error
		Error
	}
}
