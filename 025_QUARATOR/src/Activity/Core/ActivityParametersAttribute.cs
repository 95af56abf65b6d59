using System;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Называет тип коллекции параметров, с которой запускается деятельность
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class ActivityParametersAttribute : Attribute
	{
		public ActivityParametersAttribute(Type parametersType)
		{
			ParametersType = parametersType;
		}

		/// <summary>
		/// Тип коллекции параметров запуска
		/// </summary>
		public Type ParametersType { get; private set; }
	}
}
