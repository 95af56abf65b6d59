/*
 * An observable list of named values that can be searched by value and that makes its own
 * collection view. The flag set at construction decides whether that view keeps its default
 * sorting. The public constructor keeps it; the internal one lets the caller turn it off.
 */
using System;

using System.Collections.Generic;



using QUARATOR.Business.Core;

using System.Collections.ObjectModel;

using QUARATOR.Collection;

using System.ComponentModel;

using System.Collections;


namespace QUARATOR.Core
{
    public class NamedValueCollection : ObservableCollection<INamedValue>, INamedValueCollection, ICollectionViewFactory
	{
        private bool m_IsDefaultSort = false;

        public NamedValueCollection()
            : base()
        {
            m_IsDefaultSort = true;
        }

        
        internal NamedValueCollection(bool isDefaultSort)
            : base()
        {
            m_IsDefaultSort = isDefaultSort;
        }
        
        /// <summary>
        /// Returns every item whose Value satisfies val.Equals, in list order. If none match, the
        /// result is an empty array; a null val throws ArgumentNullException.
        /// </summary>
        public INamedValue[] FindByID(object val)
        {
            if (val == null)
                throw new ArgumentNullException("val");
            List<INamedValue> lst = new List<INamedValue>();
            foreach (INamedValue nv in this)
            {
                if (val.Equals(nv.Value))
                    lst.Add(nv);
            }
            INamedValue[] arr = new INamedValue[lst.Count];
            lst.CopyTo(arr, 0);
            return arr;
        }
        
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }

        #region ICollectionViewFactory Members

        ICollectionView ICollectionViewFactory.CreateView()
        {
            RBaseObjectCollectionView view = new RBaseObjectCollectionView(this);
            // With default sorting off, both the sort descriptions and the custom comparer are
            // cleared, so the view shows items in collection order.
            if (!m_IsDefaultSort)
            {
                view.SortDescriptions.Clear();
                view.CustomSort = null;
            }
            return view;
        }

        #endregion

        /// <summary>
        /// Items go through Add one at a time, so each raises its own change notification. A null
        /// sequence throws before anything is added.
        /// </summary>
        public void AddRange(IEnumerable<INamedValue> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");
            foreach (INamedValue named in collection)
            {
                Add(named);
            }
        }
    }
}
