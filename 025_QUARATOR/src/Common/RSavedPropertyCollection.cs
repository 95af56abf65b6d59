/*
 * Lists a type's saved-property attributes and looks one up by stored-procedure parameter name or
 * by full property name. Each lookup scans in list order and returns the first match, or null when
 * nothing matches.
 */
using System;
using System.Collections.Generic;

namespace QUARATOR.Common
{
    public class RSavedPropertyCollection : List<RSavedPropertyAttribute>
    {
        /// <summary>
        /// По имени параметра возвращает собственно параметр
        /// </summary>
        internal RSavedParam FindByParam(string pname, RObjectService serv, out RSavedPropertyAttribute prop)
        {
            // Each entry's parameter comes from ChoiceParam for the given service; entries with no
            // parameter for that service are skipped.
            RSavedParam retp = null;
            prop = null;
            foreach (RSavedPropertyAttribute proptemp in this)
            {
                RSavedParam param = proptemp.ChoiceParam(serv);
                if (param != null)
                {
                    // Parameter names match without regard to case, using the invariant culture.
                    if (string.Compare(param.Name, pname, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        retp = param; prop = proptemp;
                        break;
                    }
                }
            }
            return retp;
        }

        /// <summary>
        /// По имени параметра возвращает сохраняемое свойство
        /// </summary>
        internal RSavedPropertyAttribute FindByProperty(string pname, RObjectService serv)
        {
            RSavedPropertyAttribute retp = null;
            foreach (RSavedPropertyAttribute proptemp in this)
            {
                RSavedParam param = proptemp.ChoiceParam(serv);
                if (param != null)
                {
                    // Unlike FindByParam, the name must match exactly, case included, and only the
                    // attribute is returned.
                    if (param.Name == pname)
                    {
                        retp = proptemp;
                        break;
                    }
                }
            }
            return retp;
        }

        public RSavedPropertyAttribute FindByPropName(string fullname)
        {
            RSavedPropertyAttribute result = null;
            foreach (RSavedPropertyAttribute prop in this)
            {
                // Compares with FullPropName, for example "Owner.ID", so each entry must already
                // have its ParInfo set.
                if (prop.FullPropName == fullname)
                {
                    result = prop;
                    break;
                }
            }
            return result;

        }
    }
}
