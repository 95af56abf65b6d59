using QUARATOR.Core;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Именованные параметры запуска деятельности
	/// </summary>
	public interface IActivityParameters : INamedNullableValueList
	{
	}
}
