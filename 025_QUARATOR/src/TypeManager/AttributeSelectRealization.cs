namespace QUARATOR.TypeManager
{
	using System;
	using QUARATOR.Business.TypeManager;

	/// <summary>
	/// Реализация выбора объектов
	/// </summary>
	internal class AttributeSelectRealization
	{
		/// <summary>
		/// SQL-запрос с указанными атрибутами
		/// </summary>
		public String SQL;

		/// <summary>
		/// Атрибуты
		/// </summary>
		public IAttributeCollection Attributes;
	}
}
