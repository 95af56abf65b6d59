/*
 * Holds an observable list of attribute realizations with lookups by ID, name and type
 * realization. Its default view hides deleted items and C# type property realizations and sorts by
 * name. The collection-based lookups call the single lookup for each element in order and stop at
 * the first hit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;

namespace QUARATOR.TypeManager
{
	internal class RAttributeRealizationCollection : ObservableCollectionWithViewFactory<IAttributeRealization>, IAttributeRealizationCollection, IList<IAttributeRealization>, ICollection<IAttributeRealization>, IEnumerable<IAttributeRealization>
	{
		/// <summary>
		/// Returns the first item with a matching ID, deleted or not, or null.
		/// </summary>
		public IAttributeRealization FindByID(decimal id)
		{
			return this.FirstOrDefault((IAttributeRealization p) => p.ID == id);
		}

		/// <summary>
		/// Matches Name case-insensitively, using the current culture; the first hit wins and
		/// deleted items are not skipped.
		/// </summary>
		public IAttributeRealization FindByName(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			IAttributeRealization attributeRealization = null;
			foreach (IAttributeRealization current in this)
			{
				if (string.Compare(current.Name, name, ignoreCase: true) == 0)
				{
					attributeRealization = current;
					break;
				}
			}
			return attributeRealization;
		}

		/// <summary>
		/// Only table-field and C# type property realizations are matched; other kinds are passed
		/// over. Deleted items are skipped, so only a live realization bound to typeRealization is
		/// returned.
		/// </summary>
		public IAttributeRealization FindByTypeRealization(ITypeRealization typeRealization)
		{
			if (typeRealization == null)
			{
				throw new ArgumentNullException("typeRealization");
			}
			IAttributeRealization result = null;
			foreach (IAttributeRealization item in this)
			{
				if (!item.Deleted)
				{
					if (item is IAttributeRealizationTableField attributeRealizationTableField && attributeRealizationTableField.TypeRealization.Equals(typeRealization))
					{
						result = item;
						break;
					}
					if (item is IAttributeRealizationCSharpTypeProperty attributeRealizationCSharpTypeProperty && attributeRealizationCSharpTypeProperty.TypeRealization.Equals(typeRealization))
					{
						result = item;
						break;
					}
				}
			}
			return result;
		}

		public IAttributeRealization FindByTypeRealization(ICollection<ITypeRealization> typeRealizations)
		{
			if (typeRealizations == null)
			{
				throw new ArgumentNullException("typeRealizations");
			}
			IAttributeRealization attributeRealization = null;
			foreach (ITypeRealization typeRealization in typeRealizations)
			{
				attributeRealization = FindByTypeRealization(typeRealization);
				if (attributeRealization != null)
				{
					break;
				}
			}
			return attributeRealization;
		}

		public IAttributeRealization FindByTypeRealization(ICollection<ITypeTableRealization> typeRealizations)
		{
			if (typeRealizations == null)
			{
				throw new ArgumentNullException("typeRealizations");
			}
			IAttributeRealization attributeRealization = null;
			// The loop variable is typed ITypeRealization, so the single-item overload is chosen
			// rather than this one.
			foreach (ITypeRealization typeRealization in typeRealizations)
			{
				attributeRealization = FindByTypeRealization(typeRealization);
				if (attributeRealization != null)
				{
					break;
				}
			}
			return attributeRealization;
		}

		protected override ICollectionView VirtCreateView()
		{
			return new RAttributeRealizationCollectionView(this);
		}
	}
	internal class RAttributeRealizationCollectionView : RListCollectionView
	{
		public RAttributeRealizationCollectionView(System.Collections.IList collection)
			: base(collection)
		{
			// Deleted items and C# type property realizations are hidden from the view, although
			// FindByTypeRealization can still return the latter.
			base.Filter = NonDeletedFilter;
			SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
		}

		/// <summary>
		/// Items that are not IBaseObject skip the deletion check but are still hidden if they are
		/// C# type property realizations.
		/// </summary>
		private bool NonDeletedFilter(object item)
		{
			bool visible = true;
			if (item is IBaseObject baseObject)
			{
				visible = !baseObject.Deleted;
			}
			if (visible)
			{
				visible = !(item is IAttributeRealizationCSharpTypeProperty);
			}
			return visible;
		}
	}
}
