using System.Collections.Generic;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Коллекция деятельностей
	/// </summary>
	public interface IActivityCollection : IList<IActivity>
	{
		/// <summary>
		/// Первая деятельность заданного типа или null
		/// </summary>
		T GetActivity<T>() where T : class;
	}
}
