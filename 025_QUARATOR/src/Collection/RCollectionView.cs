/*
 * A CollectionView that, in its constructor, calls the base class's non-public SetFlag through
 * reflection with the same arguments RListCollectionView uses as its fallback. If that method is
 * not found, nothing is changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Collections;
using System.Reflection;

namespace QUARATOR.Collection
{
    public class RCollectionView: CollectionView
    {
        public RCollectionView(IEnumerable collection)
            : base(collection)
        {
            Type typeOfThis = typeof(CollectionView);
            MethodInfo method = typeOfThis.GetMethod("SetFlag", BindingFlags.Instance | BindingFlags.NonPublic);
            if (method != null) method.Invoke(this,new object[]{256, true});
        }
    }
}
