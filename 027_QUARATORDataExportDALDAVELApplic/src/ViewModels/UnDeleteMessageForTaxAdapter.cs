/*
 * Holds the two arguments for the TAX_DATA_EXCHANGE.UnDeleteTaxMessage service call, using the
 * same date and number parameters, p_b98P012 and p_b98P011, as the delete adapter.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Отмена удаления сообщения
    /// </summary>
    [RServiceName("TAX_DATA_EXCHANGE.UnDeleteTaxMessage", AutoAddErrorParam = true)]
    public class UnDeleteMessageForTaxAdapter: RExecServiceAdapter
    {
        private DateTime m_TransactionDate;
        private decimal m_TransactionOnDateInFormatId;

        /// <summary>
        /// Stores both values as given, with no checks on the date or the number.
        /// </summary>
        public UnDeleteMessageForTaxAdapter(DateTime transactionDate, decimal transactionOnDateInFormatId)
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
        /// Both properties are declared input-output, with DateTime and Numeric out types
        /// respectively.
        /// </summary>
        [RServiceProperty("p_b98P011", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal TransactionOnDateInFormatId
        {
            get { return m_TransactionOnDateInFormatId; }
            set { m_TransactionOnDateInFormatId = value; }
        }

    }
}
