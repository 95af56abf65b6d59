/*
 * Orders subscription objects by their external system name, ignoring case. Any pair in which
 * either side is not a subscription is handed to Comparer.Default.
 */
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

        public int Compare(object x, object y)
        {
            int retVal = 0;
            IExternalSystemSubscribeObject xSubscription = x as IExternalSystemSubscribeObject;
            IExternalSystemSubscribeObject ySubscription = y as IExternalSystemSubscribeObject;
            if (xSubscription != null && ySubscription != null)
            {
                // String.Compare with ignoreCase true uses the current culture, so names such as
                // abc and ABC compare equal.
                retVal = String.Compare(xSubscription.ExternalSystem.Name, ySubscription.ExternalSystem.Name, true);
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
