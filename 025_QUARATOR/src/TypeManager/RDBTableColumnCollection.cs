/*
 * Holds a table's columns as an observable collection whose default view is an RListCollectionView
 * sorted by Name, ascending.
 */
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using System.ComponentModel;
using QUARATOR.Collection.Builder;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager
{
	class RDBTableColumnCollection : ObservableCollectionWithViewFactory<IDBTableColumn>, IDBTableColumnCollection
	{
		protected override ICollectionView VirtCreateView()
		{
			return new RListCollectionView(this)
			{
				SortDescriptions =
				{
					new SortDescription("Name", ListSortDirection.Ascending)
				}
			};
		}
	}
}
