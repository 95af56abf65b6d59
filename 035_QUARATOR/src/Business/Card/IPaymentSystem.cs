/*
 * Exposes a payment system record whose only own member, on top of the base object contract, is a
 * read-only string identifier.
 */
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Business.Card;

namespace QUARATOR.Business.Card
{
    public interface IPaymentSystem
        : IBaseObject
    {
        #region Properties

        /// <summary>
        /// InitialProperty of PAYMENT_SYSTEM
        /// </summary>		
        string ID
        {
            get;
        }
        #endregion // Properties
    }
}
