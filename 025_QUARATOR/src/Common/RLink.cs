/*
 * Turns an RWeakLink into strong references. The constructor copies each still-alive target into
 * Context or Data, and IsAlive records whether both targets were still there.
 */
using System;

namespace QUARATOR.Common
{
    public class RLink
    {
        private Boolean isAlive = false;


        public Boolean IsAlive
        {
            get
            {
                return isAlive;
            }
        }

        public Object Context { get; set; }

        public Object Data { get; set; }

        public RLink(RWeakLink WeakLink)
        {
            // Starts true and is cleared if either reference is dead. The property for a dead
            // target is left null.
            isAlive = true;
            if (WeakLink.ContextWeakReference.IsAlive)
            {
                Context = WeakLink.ContextWeakReference.Target;
            }
            else
            {
                isAlive = false;
            }
            if (WeakLink.DataWeakReference.IsAlive)
            {
                Data = WeakLink.DataWeakReference.Target;
            }
            else
            {
                isAlive = false;
            }
        }
    }
}
