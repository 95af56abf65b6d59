/*
 * Holds the arguments for the TAX_DATA_EXCHANGE.DeleteOneB98 service call: a numeric identifier
 * and a date, both bound to input-output parameters.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RServiceName("TAX_DATA_EXCHANGE.DeleteOneB98", AutoAddErrorParam = true)]
    public class DeleteOneMessageAdapter: RExecServiceAdapter
    {

        private decimal m_MessageOrderID;
        /// <summary>
        /// The default initializer is overwritten by the only constructor, so that value never
        /// survives construction.
        /// </summary>
        private DateTime m_MessageDate = default(DateTime);

        public DeleteOneMessageAdapter(decimal messageOrderID, DateTime messageDate)
        {
            m_MessageOrderID = messageOrderID;
            m_MessageDate = messageDate;
        }

        /// <summary>
        /// The parameter names here are written with a lowercase p after b98, unlike those in the
        /// other adapters.
        /// </summary>
        [RServiceProperty("p_b98p011", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public decimal MessageOrderID
        {
            get { return m_MessageOrderID; }
            set { m_MessageOrderID = value; }
        }

        [RServiceProperty("p_b98p012", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DateTime)]
        public DateTime MessageDate
        {
            get { return m_MessageDate; }
            set { m_MessageDate = value; }
        }

    }
}
