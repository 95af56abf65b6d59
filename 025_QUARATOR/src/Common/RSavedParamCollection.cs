using System;
using System.Collections.Generic;

namespace QUARATOR.Common
{
    /// <summary>
    /// Class for the SaveProvider parameters collection
    /// </summary>
    public class RSavedParamCollection : List<ISavedParam>, ISavedParamCollection
    {
        /// <summary>
        /// Returns parameter by name
        /// </summary>
        public ISavedParam this[string pname]
        {
            get
            {
                // Matching ignores case, and the first match wins when names repeat; null is
                // returned when nothing matches.
                ISavedParam sp = null;
                foreach (ISavedParam s in this)
                    if (String.Compare(s.Name, pname, true) == 0)
                    {
                        sp = s;
                        break;
                    }
                return sp;
            }
        }
    }
}
