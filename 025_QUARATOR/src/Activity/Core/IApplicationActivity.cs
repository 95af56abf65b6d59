namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Корневая деятельность приложения; создаётся фабрикой первой и только одна
	/// </summary>
	public interface IApplicationActivity : IActivity
	{
	}
}
