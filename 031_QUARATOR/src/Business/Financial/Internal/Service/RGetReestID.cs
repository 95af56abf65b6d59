/*
 * Builds a call to REESTR113.GetSeqN10, which takes no inputs. RCurrencyOperationReestr.GetID
 * executes it and returns NewID.
 */
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Определение идентификатора реестра
    /// </summary>
    [RServiceName("REESTR113.GetSeqN10", AutoAddErrorParam = false)]
    internal class RGetReestID : RExecServiceAdapter
    {
        #region Public properties
        /// <summary>
        /// GetID reads this only after Execute. Before that call it is 0.
        /// </summary>
        [RServiceProperty("ID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.OtInt32)]
        public decimal NewID { get; set; }
        #endregion 
    }
}
