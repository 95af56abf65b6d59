/*
 * Holds the arguments for the TAX_DATA_EXCHANGE.ProceedInputTaxMessage service call: the same date
 * and number pair as the other message adapters plus a numeric Flag, all bound to input-output
 * parameters.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Обратботка или необратботка входящего сообщения документов
    /// </summary>
    [RServiceName("TAX_DATA_EXCHANGE.ProceedInputTaxMessage", AutoAddErrorParam = true)]
    public class ProcessedUnproceedInputTaxMessageAdapter: RExecServiceAdapter
    {
        private DateTime m_TransactionDate;
        private decimal m_TransactionOnDateInFormatId;
        /// <summary>
        /// The flag is passed on as given; nothing in this class limits which values it may take.
        /// </summary>
        private decimal m_Flag;

        /// <summary>
        /// The constructor arguments map one to one onto the fields, in the order date, number,
        /// flag.
        /// </summary>
        public ProcessedUnproceedInputTaxMessageAdapter(DateTime transactionDate, decimal transactionOnDateInFormatId, decimal flag)
        {
            m_TransactionDate = transactionDate;
            m_TransactionOnDateInFormatId = transactionOnDateInFormatId;
            m_Flag = flag;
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
        /// Unlike the other two parameters, p_Flag has no b98 prefix in its name.
        /// </summary>
        [RServiceProperty("p_Flag", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal Flag
        {
            get { return m_Flag; }
            set { m_Flag = value; }
        }
    }
}
