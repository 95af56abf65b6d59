/*
 * Builds a call to REESTR113.OPENLISTOPER_P. ListOperationID is sent as PLOID, and the RET output
 * is read back into RetListOperationID.
 */
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Сервис открытия реестра операций
    /// </summary>
    [RServiceName("REESTR113.OPENLISTOPER_P", AutoAddErrorParam = false)]
    internal class RCurrencyReestrOpenService: RExecServiceAdapter
    {
        public RCurrencyReestrOpenService(decimal? pListOperationID)
        {
            ListOperationID = pListOperationID;
        }
        /// <summary>
        /// Leaves ListOperationID null. Unlike in the close service, the property is public, so
        /// callers can still set it before the call.
        /// </summary>
        public RCurrencyReestrOpenService()
        {
            
        }
        #region Public properties
        [RServiceProperty("PLOID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.OtInt32)]
        public decimal? ListOperationID { get; set; }

        [RServiceProperty("RET", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.OtInt32)]
        public decimal? RetListOperationID { get; set; }
        #endregion 
    }
}
