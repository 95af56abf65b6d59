using System;
using System.Collections;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Класс сортирующий список подписок клиентов для СБС ИШ и РБО
    /// </summary>
    class RExternalSystemSubscribeObjectComparer : IComparer
    {

        #region IComparer Members

        /// <summary>
        /// Subscriptions are ordered by system name, ignoring case; other pairs fall back to the
        /// default comparer, which throws when the values are not comparable.
        /// </summary>
        public int Compare(object x, object y)
        {
            int retVal = 0;
            IExternalSystemSubscribeObject x3 = x as IExternalSystemSubscribeObject;
            IExternalSystemSubscribeObject y3 = y as IExternalSystemSubscribeObject;
            if (x3 != null && y3 != null)
            {
                retVal = String.Compare(x3.ExternalSystem.Name, y3.ExternalSystem.Name, true);
            }
            else
            {
                retVal = Comparer.Default.Compare(x, y);
            }
            return retVal;
        }
        #endregion
    }
}
