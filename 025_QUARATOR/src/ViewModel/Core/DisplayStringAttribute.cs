using System;

namespace QUARATOR.ViewModel.Core
{
	/// <summary>
	/// Текст, которым элемент перечисления или свойство показывается пользователю
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
	public class DisplayStringAttribute : Attribute
	{
		public DisplayStringAttribute(string discription)
		{
			Discription = discription;
		}

		/// <summary>
		/// Отображаемый текст
		/// </summary>
		public string Discription { get; private set; }
	}
}
