namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Обработчик события завершения деятельности
	/// </summary>
	/// <param name="sender">Завершившаяся деятельность</param>
	public delegate void TerminateEventHandler(IActivity sender);
}
