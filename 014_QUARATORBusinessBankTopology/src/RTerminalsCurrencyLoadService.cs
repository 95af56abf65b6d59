/*
 * Describes the read of one terminal's currency list from DIVISION.GetTerminalCurrencyList,
 * passing the terminal identifier given to the constructor as p_sP041;
 * RTerminalsCurrencyCollection opens the reader from it.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    [RReadCollection("DIVISION.GetTerminalCurrencyList", Method = RReadMethod.Read)]
    internal class RTerminalsCurrencyLoadService : RCollectionServiceAdapter
    {
        private string _terminalID;

        #region .ctor
        public RTerminalsCurrencyLoadService(string TerminalId)
        {
            _terminalID = TerminalId;
        }
        #endregion

        [RServiceProperty("p_sP041")]
        public string TerminalID
        {
            get
            {
                return _terminalID;
            }
        }
    }
}
