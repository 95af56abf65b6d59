/*
 * Builds a call to the stored procedure REESTR113.CLOSELISTOPER_P. The constructor fills the three
 * input properties, which are bound to the PLOID, POPID and PCOM parameters. After the call, the
 * RET output is read from RetListOperationID.
 */
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Сервис закрытия реестра операций
    /// </summary>
    [RServiceName("REESTR113.CLOSELISTOPER_P", AutoAddErrorParam = false)]
    internal class RCurrencyReestrCloseService : RExecServiceAdapter
    {
        /// <summary>
        /// The three input properties have no access modifier and so are private. In the shown
        /// code, this constructor is the only place that sets them.
        /// </summary>
        public RCurrencyReestrCloseService(decimal pOperationID, decimal? pListOperationID, string pComment)
        {
            OperationID = pOperationID;
            Comment = pComment;
            ListOperationID = pListOperationID;
        }
        #region Public properties
        [RServiceProperty("PLOID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.OtInt32)]
        decimal? ListOperationID { get; set; }

        [RServiceProperty("POPID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.OtInt32)]
        decimal OperationID { get; set; }

        [RServiceProperty("PCOM", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.OtString)]
        string Comment { get; set; }

        /// <summary>
        /// This is the only public member. It is nullable, so a call that yields no result can be
        /// represented.
        /// </summary>
        [RServiceProperty("RET", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.OtInt32)]
        public decimal? RetListOperationID { get; set; }
        #endregion 
    }
}
