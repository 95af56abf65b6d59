/*
 * Holds the arguments for the TAX_DATA_EXCHANGE.CancelTaxMessage service call: a transaction date
 * and two numbers. Each one is bound by its RServiceProperty attribute to a named parameter that
 * is marked as both input and output.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Заполнение сообщения об аннулировании документов
    /// </summary>
    [RServiceName("TAX_DATA_EXCHANGE.CancelTaxMessage", AutoAddErrorParam = true)]
    public class CancelMessageForTaxAdapter: RExecServiceAdapter
    {
        /// <summary>
        /// These backing fields have no defaults of their own, and the constructor is the only
        /// place that fills all three at once.
        /// </summary>
        private DateTime m_TransactionDate;
        private decimal m_TransactionOnDateInFormatId;
        private decimal m_OrderNumber;

        /// <summary>
        /// Stores the values as given, without checks, so a default DateTime or a zero passes
        /// through unchanged.
        /// </summary>
        public CancelMessageForTaxAdapter(DateTime transactionDate, decimal transactionOnDateInFormatId, decimal orderNumber)
        {
            m_TransactionDate = transactionDate;
            m_TransactionOnDateInFormatId = transactionOnDateInFormatId;
            m_OrderNumber = orderNumber;
        }

        /// <summary>
        /// The parameter names here are the same as those used by the create, delete and undelete
        /// adapters.
        /// </summary>
        [RServiceProperty("p_b98P012", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DateTime)]
        public DateTime TransactionDate
        {
            get { return m_TransactionDate; }
            set { m_TransactionDate = value; }
        }

        [RServiceProperty("p_b98P011", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal TransactionOnDateInFormatId
        {
            get { return m_TransactionOnDateInFormatId; }
            set { m_TransactionOnDateInFormatId = value; }
        }

        [RServiceProperty("p_b98RCD2", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal OrderNumber
        {
            get { return m_OrderNumber; }
            set { m_OrderNumber = value; }
        }
    }
}
