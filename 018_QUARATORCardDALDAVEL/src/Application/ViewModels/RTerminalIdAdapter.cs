using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Адаптер получения идентификатора терминала по коду терминала
    /// </summary>
    [RServiceName("TRANZ.GetIdTerminalByP041", AutoAddErrorParam = false, ThisOnly = true)]
    public class RTerminalIdAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RTerminalIdAdapter(string p041)
        {
            // Only stores the code; the service call happens when Execute is invoked.
            P041 = p041;
        }

        /// <summary>
        /// Код терминала
        /// </summary>
        [RServiceProperty("pP041", Direction = ParameterDirection.Input,
            OutDbType = DbParameterType.Varchar)]
        public string P041 { get; set; }

        /// <summary>
        /// Идентификатор терминала
        /// </summary>
        [RServiceProperty("IdTerminal", Direction = ParameterDirection.ReturnValue, 
            OutDbType = DbParameterType.Number)]
        public decimal IdTerminal { get; set; }
    }
}
