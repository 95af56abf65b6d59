/*
 * Keeps weak references to a data object and its context so neither is held in memory by this
 * object. IsAlive is true only while both targets still exist.
 */
using System;

namespace QUARATOR.Common
{
    public class RWeakLink
    {
        public Boolean IsAlive
        {
            get
            {
                return (ContextWeakReference.IsAlive && DataWeakReference.IsAlive);
            }
        }

        public WeakReference ContextWeakReference { get; set; }

        public WeakReference DataWeakReference { get; set; }

        public RWeakLink(object data, object context)
        {
            DataWeakReference = new WeakReference(data);
            ContextWeakReference = new WeakReference(context);
        }

    }
}
