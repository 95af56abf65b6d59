using System;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Помечает свойство деятельности, которое заполняется параметром запуска с альтернативным именем
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
	public class ActivityParameterAttribute : Attribute
	{
		/// <summary>
		/// Имя параметра запуска, кроме имени самого свойства
		/// </summary>
		public string AlternativeName { get; set; }
	}
}
