using QUARATOR.Business.Money;
using QUARATOR.Common;


namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    ///  Возвращает набор устройств, которые обслуживают валюту cur
    /// <param name="cur">
    /// Код валюты
    ///  </param>
    ///  <returns>
    /// Коллекция объектов  типа <see cref="RTerminal">RTerminal</see>, описывающих  устройства , которые обслуживают валюту cur
    /// </returns>
    /// </summary>
    [RReadCollection("TRANZ.GetTerminalsForCurrency", ThisOnly = true, ColID = "B54OBID")]  
    public class RTerminalsCurencyServicedCollection : RObjectCollection<RTerminal>
    {
        /// <summary>
        /// Throws if cur is null, because its ID is read at once.
        /// </summary>
        public RTerminalsCurencyServicedCollection(ICurrency cur)
        {
            this.CurCode = cur.ID;
        }
        /// <summary>
        /// A null code is passed to the procedure as it stands. How the procedure handles null is
        /// not shown here.
        /// </summary>
        public RTerminalsCurencyServicedCollection(decimal? curCd)
        {
            this.CurCode = curCd;
        }

        /// <summary>
        /// Bound to the procedure parameter named CurCode. Private set keeps the filter fixed after
        /// construction.
        /// </summary>
        [RServiceProperty("CurCode")]
        public decimal? CurCode { get; private set; }
    }
}
