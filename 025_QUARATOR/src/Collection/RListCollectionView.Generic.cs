/*
 * An RListCollectionView over an IList<T> whose GenericFilter takes a typed predicate and installs
 * a wrapper as the view's Filter; setting it to null removes the filter. The wrapper casts every
 * item to T, so each source item must be a T.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUARATOR.Collection
{
    public class RListCollectionView<T> : RListCollectionView
    {

        private Predicate<T> m_Filter;

        public RListCollectionView( IList<T> collection)
            : base(collection)
        {
        }


        private bool PrivateFilter(object obj)
        {
            return m_Filter(( T )obj);
        }

        public Predicate<T> GenericFilter
        {
            get
            {
                return m_Filter;
            }
            set
            {
                m_Filter = value;
                if (value != null)
                {
                    this.Filter = new Predicate<object>(this.PrivateFilter);
                }
                else
                {
                    this.Filter = null;
                }
            }
        }
    }
}
