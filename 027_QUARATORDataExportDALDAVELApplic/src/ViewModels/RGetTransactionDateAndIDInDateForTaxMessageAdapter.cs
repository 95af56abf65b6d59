/*
 * Asks TAX_DATA_EXCHANGE.GetP011P012ByTaxMesID for the transaction date and number that belong to
 * a file identifier. FileID is the only input, and the other two properties are declared as output
 * parameters.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RServiceName("TAX_DATA_EXCHANGE.GetP011P012ByTaxMesID", AutoAddErrorParam = true)]
    public class RGetTransactionDateAndIDInDateForTaxMessageAdapter: RExecServiceAdapter
    {
        private DateTime m_TransactionDate;
        private decimal m_TransactionOnDateInFormatId;
        private decimal m_FileID;

        /// <summary>
        /// Only the file identifier comes from the caller; the number starts at zero and the date
        /// keeps its default value.
        /// </summary>
        public RGetTransactionDateAndIDInDateForTaxMessageAdapter(decimal fileID)
        {
            m_TransactionOnDateInFormatId = 0;
            m_FileID = fileID;
        }

        [RServiceProperty("p_B98P012", Direction = ParameterDirection.Output, OutDbType = DbParameterType.DateTime)]
        public DateTime TransactionDate
        {
            get { return m_TransactionDate; }
            set { m_TransactionDate = value; }
        }

        [RServiceProperty("p_B98P011", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        public decimal TransactionOnDateInFormatId
        {
            get { return m_TransactionOnDateInFormatId; }
            set { m_TransactionOnDateInFormatId = value; }
        }

        /// <summary>
        /// This parameter is input only, whereas the other adapters here declare all their
        /// parameters input-output.
        /// </summary>
        [RServiceProperty("p_ID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Numeric)]
        public decimal FileID
        {
            get { return m_FileID; }
            set { m_FileID = value; }
        }
    }
}
