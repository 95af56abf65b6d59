/*
 * Declares how activities are created, alone or under a parent, by runtime type or type argument,
 * and how the root activity and the existing activities are read, all or by type.
 */
using System;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Фабрика деятельностей
	/// </summary>
	public interface IActivityFactory
	{
		IActivity RootActivity { get; }

		ReadOnlyActivityCollection AllActivities { get; }

		IActivity CreateActivity(Type objectType);

		IActivity CreateChildActivity(Type objectType, IActivity parentActivity);

		T CreateActivity<T>() where T : class;

		T CreateActivity<T>(IActivity parentActivity) where T : class;

		ReadOnlyActivityCollection GetAllActivities<T>();
	}
}
