/*
 * Holds the arguments for the TAX_DATA_EXCHANGE.CreateNewTaxMessageAfterCancel service call. It
 * has the same three properties and the same parameter names (p_b98P012, p_b98P011 and p_b98RCD2)
 * as the cancel adapter, so one set of values fits both calls.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Заполнение сообщения о новом документе означающего существующий 
    /// </summary>
    [RServiceName("TAX_DATA_EXCHANGE.CreateNewTaxMessageAfterCancel", AutoAddErrorParam = true)]
	public class CreateNewTaxMessageAfterAdapter: RExecServiceAdapter
    {

        private DateTime m_TransactionDate;
        private decimal m_TransactionOnDateInFormatId;
        private decimal m_OrderNumber;

        /// <summary>
        /// Copies the three arguments into the fields without checks; the setters below can still
        /// change them before the call.
        /// </summary>
        public CreateNewTaxMessageAfterAdapter(DateTime transactionDate, decimal transactionOnDateInFormatId, decimal orderNumber)
        {
            m_TransactionDate = transactionDate;
            m_TransactionOnDateInFormatId = transactionOnDateInFormatId;
            m_OrderNumber = orderNumber;
        }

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

        /// <summary>
        /// OrderNumber goes out under p_b98RCD2 as a numeric input-output parameter, and the delete
        /// and undelete adapters have no such parameter.
        /// </summary>
        [RServiceProperty("p_b98RCD2", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal OrderNumber
        {
            get { return m_OrderNumber; }
            set { m_OrderNumber = value; }
        }

    }
}
