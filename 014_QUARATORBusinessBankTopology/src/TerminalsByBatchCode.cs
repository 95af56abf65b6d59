/*
 * Collection of terminals read by TRANZ.GetListTerminalByBatchCode, which receives BatchCode as
 * the input parameter pBatchCode set in the constructor.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    [RReadCollection("TRANZ.GetListTerminalByBatchCode", ThisOnly = true, ColID = "B54OBID")]
    public class TerminalsByBatchCode : RObjectCollection<RTerminal>
    {
        public TerminalsByBatchCode(decimal batchCode)
        {
            BatchCode = batchCode;
        }

        [RServiceProperty("pBatchCode", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Object)]
        public decimal BatchCode
        {
            get;
            set;
        }
    }
}
