/*
 * Holds the two arguments for the TAX_DATA_EXCHANGE.DeleteTaxMessage service call, a transaction
 * date and a number, bound to the input-output parameters p_b98P012 and p_b98P011.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Удаление сообщения отправим
    /// </summary>
    [RServiceName("TAX_DATA_EXCHANGE.DeleteTaxMessage", AutoAddErrorParam = true)]
    public class DeleteMessageForTaxAdapter: RExecServiceAdapter
    {
        private DateTime m_TransactionDate;
        private decimal m_TransactionOnDateInFormatId;

        /// <summary>
        /// Unlike the cancel adapter, it takes no order number, and both values are stored as
        /// given.
        /// </summary>
        public DeleteMessageForTaxAdapter(DateTime transactionDate, decimal transactionOnDateInFormatId)
        {
            m_TransactionDate = transactionDate;
            m_TransactionOnDateInFormatId = transactionOnDateInFormatId;
        }

        [RServiceProperty("p_b98P012", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DateTime)]
        public DateTime TransactionDate
        {
            get { return m_TransactionDate; }
            set { m_TransactionDate = value; }
        }

        /// <summary>
        /// This is declared as a numeric input-output parameter, as in the undelete adapter, which
        /// takes the same two values.
        /// </summary>
        [RServiceProperty("p_b98P011", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal TransactionOnDateInFormatId
        {
            get { return m_TransactionOnDateInFormatId; }
            set { m_TransactionOnDateInFormatId = value; }
        }

    }
}
