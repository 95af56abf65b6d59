/*
 * Holds domains as an observable collection, either empty or copied from a sequence, with a
 * default RBaseObjectNonDeletedCollectionView sorted by Name, ascending.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.TypeManager
{
	class RDomainCollection : ObservableCollectionWithViewFactory<IDomain>, IDomainCollection
	{
		public RDomainCollection()
			: base()
		{
		}

		public RDomainCollection(IEnumerable<IDomain> collection)
			: base(collection)
		{
		}
        protected override ICollectionView VirtCreateView()
		{
			return new RBaseObjectNonDeletedCollectionView(this)
			{
				SortDescriptions =
				{
					new SortDescription("Name", ListSortDirection.Ascending)
				}
			};
		}
	}
}
