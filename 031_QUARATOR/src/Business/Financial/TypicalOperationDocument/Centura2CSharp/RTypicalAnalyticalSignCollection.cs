/*
 * Holds typical analytical signs, with a case-insensitive name lookup and a view sorted by name.
 */
using System.ComponentModel;

using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    internal class RTypicalAnalyticalSignCollection : RBaseObjectCollection<RTypicalAnalyticalSign>
    {
        public RTypicalAnalyticalSignCollection()
        {
            ;
        }

        /// <summary>
        /// A linear scan that returns the first sign whose name matches ignoring case, or null when
        /// none matches or the collection is empty.
        /// </summary>
        public RTypicalAnalyticalSign FindByName(string analyticalSignName)
        {
            RTypicalAnalyticalSign result = null;
            for (int i = 0; i < this.Count; i++)
            {
                if (string.Compare(analyticalSignName, this[i].Name, true) == 0)
                {
                    result = this[i];
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns a new view on each call, sorted ascending by Name.
        /// </summary>
        protected override ICollectionView VirtCreateView()
        {
            var view = new RBaseObjectNonDeletedCollectionView(this);
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            return view;
        }
    }
}
