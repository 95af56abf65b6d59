using System;

namespace QUARATOR.ViewModel.Core
{
	/// <summary>
	/// Элемент перечисления, который не показывается пользователю в списках выбора
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
	public class NoDisplayAttribute : Attribute
	{
	}
}
