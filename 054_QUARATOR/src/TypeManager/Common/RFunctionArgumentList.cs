/*
 * Observable argument list that keeps each argument's ParentFunction pointing at the owning
 * function. The parent is set when an item is inserted or replaced and cleared when it is removed
 * or the list is cleared.
 */
using System.Xml.Serialization;
using QUARATOR.Common;
using System.Collections.ObjectModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.Common
{
    public class RFunctionArgumentList : ObservableCollection<RVariable>
    {
        RFunction _funct;

        public RFunction BaseFunction
        {
            get { return _funct; }
            set { _funct = value; }
        }

        public RFunctionArgumentList(RFunction baseFunction)
        {
            BaseFunction = baseFunction;
        }

        protected override void InsertItem(int index, RVariable item)
        {
            // The parent is assigned before the base call, so CollectionChanged handlers already
            // see it set.
            item.ParentFunction = BaseFunction;
            base.InsertItem(index, item);
        }
        protected override void ClearItems()
        {
            // Parents must be cleared before the base clear, because the Reset notification
            // carries no old items and they are unreachable afterwards.
            foreach (RVariable rv in this)
            {
                rv.ParentFunction = null;
            }
            base.ClearItems();
        }

        protected override void SetItem(int index, RVariable item)
        {
            // Here the parent is set after the base call, so handlers of the replace event see the
            // new item's previous parent.
            base.SetItem(index, item);
            item.ParentFunction = BaseFunction;
        }
        protected override void RemoveItem(int index)
        {
            // The item is reached through its index before removal, because it can no longer be
            // found that way afterwards.
            this[index].ParentFunction = null;
            base.RemoveItem(index);
        }
    }
}
