/*
 * Wraps one call to the TAX_DATA_EXCHANGE.CreateResendTaxMessage service. The constructor captures
 * a message's transaction date, its in-date identifier and a repeat attempt number. Each property
 * is bound to one Date or Number parameter of that service, declared input/output. The attribute
 * asks for an error parameter to be added automatically.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RServiceName("TAX_DATA_EXCHANGE.CreateResendTaxMessage", AutoAddErrorParam = true)]
    public class CreateResendMessageForTaxAdapter : RExecServiceAdapter
    {

        private DateTime m_TransactionDate;
        private decimal m_TransactionOnDateInFormatId;
        private decimal m_RepeatAttemptNumber;

        /// <summary>
        /// The arguments are only stored in the fields. Nothing is sent to the service here; the
        /// properties below expose the same fields as the call's parameters.
        /// </summary>
        public CreateResendMessageForTaxAdapter(DateTime transactionDate, decimal transactionOnDateInFormatId, decimal repeatAttemptNumber)
        {
            m_TransactionDate = transactionDate;
            m_TransactionOnDateInFormatId = transactionOnDateInFormatId;
            m_RepeatAttemptNumber = repeatAttemptNumber;
        }

        [RServiceProperty("p_b98P012", OutDbType = DbParameterType.Date, Direction = ParameterDirection.InputOutput)]
        public DateTime TransactionDate
        {
            get { return m_TransactionDate; }
            set { m_TransactionDate = value; }
        }

        [RServiceProperty("p_b98P011", OutDbType = DbParameterType.Number, Direction = ParameterDirection.InputOutput)]
        public decimal TransactionOnDateInFormatId
        {
            get { return m_TransactionOnDateInFormatId; }
            set { m_TransactionOnDateInFormatId = value; }
        }

        [RServiceProperty("p_b98RCD2", OutDbType = DbParameterType.Number, Direction = ParameterDirection.InputOutput)]
        public decimal RepeatAttemptNumber
        {
            get { return m_RepeatAttemptNumber; }
            set { m_RepeatAttemptNumber = value; }
        }
    }

}
