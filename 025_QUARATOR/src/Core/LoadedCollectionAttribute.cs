using System;

namespace QUARATOR.Core
{
	/// <summary>
	/// Свойство-коллекция, которая загружается, сравнивается и восстанавливается из XML вместе с объектом-владельцем
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
	public class LoadedCollectionAttribute : Attribute
	{
		/// <summary>
		/// Значение параметра конструктора элемента, вместо которого подставляется объект-владелец
		/// </summary>
		public const string ThisParameter = "$this";

		private readonly object[] m_ConstructorParams;

		public LoadedCollectionAttribute()
		{
		}

		/// <param name="constructorParams">Параметры конструктора элемента коллекции</param>
		public LoadedCollectionAttribute(params object[] constructorParams)
		{
			m_ConstructorParams = constructorParams;
		}

		/// <summary>
		/// Наименование коллекции при сравнении
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Тип элемента коллекции
		/// </summary>
		public Type ItemType { get; set; }

		/// <summary>
		/// Метод владельца, создающий элемент коллекции
		/// </summary>
		public string ItemConstructorMetodName { get; set; }

		/// <summary>
		/// Не восстанавливать коллекцию из XML
		/// </summary>
		public bool DisableLoadFromXml { get; set; }

		/// <summary>
		/// Параметры конструктора элемента, в которых "$this" заменён объектом-владельцем
		/// </summary>
		public object GetConstructorParam(object owner)
		{
			if (m_ConstructorParams == null)
			{
				return null;
			}

			object[] result = new object[m_ConstructorParams.Length];
			for (int i = 0; i < m_ConstructorParams.Length; i++)
			{
				result[i] = ThisParameter.Equals(m_ConstructorParams[i]) ? owner : m_ConstructorParams[i];
			}

			return result;
		}
	}
}
