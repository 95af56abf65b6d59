/*
 * Wraps one call to UFEBM_DATA_EXCHANGE.C_GetNextReestrNumber. The account id goes in as
 * p_CorrespondentAccountID, the operating day date goes in and may come back changed through
 * p_OperDayDate, and the next number comes back in ReisID through p_NextReis. Both constructors
 * leave ReisID at 0. Only the parameterless one leaves the account at 0 and the date at
 * DateTime.MinValue, which is the same value new DateTime() gives. After the call, OperDayDate and
 * ReisID are the properties to read.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Core.RC.Clients.Base;
using System.Data;
using System.Transactions;
using QUARATOR.Core;
using QUARATOR.Core.RC.Clients.Common;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RServiceName("UFEBM_DATA_EXCHANGE.C_GetNextReestrNumber", AutoAddErrorParam = true)]
    public class RGetNextReestrNumberAdapter : RExecServiceAdapter
    {
        #region CORRESPONDENT ACCOUNT ID
        private decimal m_CorrespondentAccountID = 0;
        [RServiceProperty("p_CorrespondentAccountID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal CorrespondentAccountID
        {
            get
            {
                return m_CorrespondentAccountID;
            }
            set
            {
                m_CorrespondentAccountID = value;
            }
        }
        #endregion

        #region OPERDAY DATE
        /// <summary>
        /// new DateTime() is DateTime.MinValue, the same value the parameterless constructor
        /// assigns.
        /// </summary>
        private DateTime m_OperDayDate = new DateTime();
        /// <summary>
        /// InputOutput lets the procedure write a date back, so after the call this may differ from
        /// the date passed in.
        /// </summary>
        [RServiceProperty("p_OperDayDate", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.DateTime)]
        public DateTime OperDayDate
        {
            get
            {
                return m_OperDayDate;
            }
            set
            {
                m_OperDayDate = value;
            }
        }
        #endregion

        #region REESTR NUMBER
        private decimal m_ReisID = 0;
        /// <summary>
        /// Output only: the value held before the call is not sent.
        /// </summary>
        [RServiceProperty("p_NextReis", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal ReisID
        {
            get
            {
                return m_ReisID;
            }
            set
            {
                m_ReisID = value;
            }
        }
        #endregion

        #region CTORs
        /// <summary>
        /// Sets all three fields to the same values their initializers already give.
        /// </summary>
        public RGetNextReestrNumberAdapter()
        {
            m_CorrespondentAccountID = 0;
            m_ReisID = 0;
            m_OperDayDate = DateTime.MinValue;
        }
        
        /// <summary>
        /// Sets both inputs from the caller and resets the output to 0.
        /// </summary>
        public RGetNextReestrNumberAdapter(decimal correspondentAccountId, DateTime operDate)
        {
            m_CorrespondentAccountID = correspondentAccountId;
            this.m_OperDayDate = operDate;
            m_ReisID = 0;
        }
        #endregion
    }
}
