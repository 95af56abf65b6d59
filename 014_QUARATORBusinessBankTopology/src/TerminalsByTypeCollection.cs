/*
 * Collection of terminals of one terminal type, read by REGISTR.GetCollectionTerminalsByType with
 * TerminalTypeCode passed as the input parameter p_nTerminalType.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    [RReadCollection("REGISTR.GetCollectionTerminalsByType", ThisOnly=true, ColID="B54OBID")] 
    public class TerminalsByTypeCollection : RObjectCollection<RTerminal>
    {
        /// <summary>
        /// With this constructor the type code stays 0 unless TerminalTypeCode is set before
        /// loading.
        /// </summary>
        public TerminalsByTypeCollection()
        {
        }

        public TerminalsByTypeCollection(decimal typeCode)
            : this()
        {
            _terminalTypeCode = typeCode;
        }

        private decimal _terminalTypeCode;

        [RServiceProperty("p_nTerminalType", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Object)]
        public decimal TerminalTypeCode
        {
            get { return _terminalTypeCode; }
            set { _terminalTypeCode = value; }
        }
    }
}
