/*
 * Looks up a terminal's numeric identifier from its P041 terminal code by calling
 * TRANZ.GetIdTerminalByP041.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Card.Service
{
    /// <summary>
    /// Класс для вызова API GetIdTerminalByP041
    /// </summary>
    [RServiceName("TRANZ.GetIdTerminalByP041", AutoAddErrorParam = false, ThisOnly = true)]
    public class RTerminalIdAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p041">Код терминала</param>
        public RTerminalIdAdapter(String p041)
        {
            // The code is passed unchanged as pP041, in the same String form as
            // RCardTransactionCardPayments.P041.
            this.P041 = p041;
        }

        /// <summary>
        /// Код терминала
        /// </summary>
        [RServiceProperty("pP041", Direction = ParameterDirection.Input, OutDbType = DbParameterType.String)]
        public String P041 { get; set; }

        /// <summary>
        /// The function's Int64 return value is stored in a non-nullable Decimal, which reads 0
        /// until it is assigned.
        /// </summary>
        [RServiceProperty("IdTerminal", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int64)]
        public Decimal IdTerminal { get; set; }
    }
}
