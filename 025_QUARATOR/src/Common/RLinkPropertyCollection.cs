using System.Collections.Generic;

namespace QUARATOR.Common
{
	/// <summary>
	/// Коллекция атрибутов связывающих свойств объекта с коллекцией.
	/// </summary>
	public class RLinkPropertyCollection : List<RLinkCollectionPropertyAttribute>
	{
		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public RLinkPropertyCollection() : base()
		{
		}
	}
}
