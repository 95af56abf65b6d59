/*
 * A List<T> that is also a WPF ICollectionViewFactory, so a binding to it gets an
 * RListCollectionView over the list instead of the default view. Subclasses change the view type
 * by overriding VirtCreateView, which CreateView calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using QUARATOR.Common;
using QUARATOR.Business.Core;


namespace QUARATOR.Collection
{
    #region Generic List with Generic View Factory
    public class ListWithViewFactory<T> : List<T>, ICollectionViewFactory
    {
        public ListWithViewFactory() : base() { }

        public ListWithViewFactory(IEnumerable<T> collection) : base(collection) { }

        public ListWithViewFactory(int capacity): base(capacity) { }

        #region ICollectionViewFactory Members

        public System.ComponentModel.ICollectionView CreateView()
        {
            return VirtCreateView();
        }

        protected virtual ICollectionView VirtCreateView()
        {
            return new RListCollectionView(this);
        }

        #endregion
    }
    #endregion

    
}
