/*
 * Holds metadata types in an observable collection that serves both lookups and a tree model.
 * FindByID and FindByName scan in order and return the first match, or null if nothing matches.
 * The tree members treat any parent that is not a type as the top level.
 */
namespace QUARATOR.TypeManager
{
	using System.Collections.Generic;
	using QUARATOR.Business.TypeManager;
	using QUARATOR.Business.Core;
	using QUARATOR.Collection;
	using QUARATOR.Core;
	using QUARATOR.Common;
	using QUARATOR.Core.Metadata.Internal;

	/// <summary>
	/// Коллекция классов
	/// </summary>
	internal class RTypeCollection : ObservableCollectionWithViewFactory<IMetadataType>, ITypeCollection
	{
		/// <summary>
		/// Найти по идентификатору
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <returns>Элемент с заданным идентификатором</returns>
		public IMetadataType FindByID(decimal id)
		{
			IMetadataType item = null;

			foreach (IMetadataType element in this)
			{
				if (element.ID == id)
				{
					item = element;
					break;
				}
			}

			return item;
		}

		/// <summary>
		/// Найти по имени
		/// </summary>
		/// <param name="name">Наименование</param>
		/// <returns>Элемент с заданным именем</returns>
		public IMetadataType FindByName(string name)
		{
			IMetadataType item = null;

			foreach (IMetadataType element in this)
			{
				// The comparison ignores case, so "Order" matches "ORDER", and the first of
				// several equal names is returned.
				if (string.Compare(element.Name, name, true) == 0)
				{
					item = element;
					break;
				}
			}

			return item;
		}

		System.Collections.IEnumerable ITreeModel.GetChildren(object parent)
		{
			// A null or non-type parent yields the whole collection as the top-level items.
			System.Collections.IEnumerable c = this;
			IMetadataType t = parent as IMetadataType;
			if (t != null)
				c = t.ChildrenTypes;
			return c;
		}

		bool ITreeModel.HasChildren(object parent)
		{
			// A null or non-type parent reports no children here, even though GetChildren returns
			// the whole collection for it.
			bool h = false;
			IMetadataType t = parent as IMetadataType;
			if (t != null)
				h = t.HasChildren;
			return h;
		}
	}
}
