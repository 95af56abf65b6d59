/*
 * Gives a list view over type realizations that hides items marked deleted and any item that is
 * not a table realization. The visible items are sorted ascending by Name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager
{
    class RTypeRealizationCollectionView : RListCollectionView 
    {
        public RTypeRealizationCollectionView(System.Collections.IList collection)
            : base(collection)
        {
            // The filter runs per item and decides visibility only; the underlying list is
            // unchanged.
            this.Filter = NonDeletedFilter;
            this.SortDescriptions.Add(new SortDescription("Name",  ListSortDirection.Ascending));
        }

        bool NonDeletedFilter(object item)
        {
            bool result = true;
            IBaseObject baseObj = item as IBaseObject;
            if (baseObj != null)
            {
                // An item that is not an IBaseObject passes this first check, since result stays
                // true.
                result = !baseObj.Deleted;
            }

            if (result)
            {
                ITypeTableRealization tableRealization = item as ITypeTableRealization;
                // The second check hides anything, deleted or not, that is not an
                // ITypeTableRealization.
                result = tableRealization != null;
            }
            return result;
        }
    }
}
