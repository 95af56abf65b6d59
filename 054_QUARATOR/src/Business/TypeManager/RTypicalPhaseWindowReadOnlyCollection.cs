/*
 * Wraps a window list as a read-only collection and looks windows up by exact name, throwing
 * rather than returning null when the name is absent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{
    public class RTypicalPhaseWindowReadOnlyCollection : ReadOnlyCollection<ITypicalPhaseWindow>, ITypicalPhaseWindowCollection
    {

        public RTypicalPhaseWindowReadOnlyCollection(IList<ITypicalPhaseWindow> coll)
            : base(coll) { }
        #region ITypicalPhaseWindowCollection Members

        public ITypicalPhaseWindow Find(string name)
        {
            ITypicalPhaseWindow result = null;
            foreach (ITypicalPhaseWindow window in this)
            {
                if (window.Name == name)
                {
                    result = window;
                    break;
                }
            }

            // A missing name, including on an empty collection, throws RGeneralException with the
            // name in its message; when names repeat, the first in list order wins.
            if (result == null)
            {
                throw new RGeneralException(String.Format("Окно с именем '{0}' не найдено", name));
            }

            return result;
        }

        #endregion
    }
}
