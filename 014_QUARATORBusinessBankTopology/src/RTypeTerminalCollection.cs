using QUARATOR;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Назначение: Коллекция типов терминалов
    /// </summary>
    [RReadCollection("DIVISION.GetTypeTerminalCollection", AutoAddErrorParam = false, Method = RReadMethod.Read, ColID="B72TRTC")]// Получить коллекцию типов терминалов
    public class RTypeTerminalCollection : RObjectCollection<RTypeTerminal>
    {
        /// <summary>
        /// Reads every terminal type. B72TRTC is the identifying column.
        /// </summary>
        public RTypeTerminalCollection()
        {
        }
    }
}
