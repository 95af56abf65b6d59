/*
 * Keeps type realizations in an observable collection that supplies its own view. It offers a
 * lookup by exact ID and a lookup by case-insensitive name. Each returns the first match, or null
 * if nothing matches.
 */
using QUARATOR.Business.TypeManager;
using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Collection;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// 类型定义实现集合，使用时必须确保对象内的对象均存放与此集合中，如无，后果自负！
    /// </summary>
    internal class RTypeRealizationCollection : ObservableCollectionWithViewFactory<ITypeRealization>,
        ITypeRealizationCollection
    {
        public ITypeRealization FindByID(decimal id)
        {
            ITypeRealization item = null;
            foreach(ITypeRealization obj in this)
            {
                // Exact decimal match; the first hit is returned, later duplicates are ignored,
                // and the result is null if none match.
                if (obj.ID == id)
                {
                    item = obj;
                    break;
                }//if
            }//for

            return item;
        }

        public ITypeRealization FindByName(string name)
        {
            ITypeRealization item = null;
            foreach (ITypeRealization obj in this)
            {
                // Case-insensitive: "Orders" and "ORDERS" match.
                if (string.Compare(obj.Name, name, true) == 0)
                {
                    item = obj;
                    break;
                }//if
            }//for

            return item;
        }

        protected override ICollectionView  VirtCreateView()
        {
            // Each call builds a fresh view over this same list. That view filters and sorts the
            // items.
            RTypeRealizationCollectionView view = new RTypeRealizationCollectionView(this);
            return view;
        }
    }
}
