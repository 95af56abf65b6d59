namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Коллекция параметров запуска деятельности без собственных правил
	/// </summary>
	public class ActivityParametersCollection : ActivityParameters
	{
	}
}
