/*
 * Signals that a terminal and currency pair was not found, passing code TRM004 and both values
 * joined by '^', for example "T1^5".
 */
using QUARATOR.Common;
using QUARATOR;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Код валюты не найден
    /// </summary>
    public class RTerminalCurrencyNotFoundException : RGeneralException
    {
        public RTerminalCurrencyNotFoundException(string terminalID, decimal p_nCURC)
            : base("TRM004", string.Format("{0}^{1}", terminalID, p_nCURC))
        {
        }
    }
}
