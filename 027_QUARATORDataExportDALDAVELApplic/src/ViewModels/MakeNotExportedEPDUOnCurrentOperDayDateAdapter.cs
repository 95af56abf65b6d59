/*
 * Wraps one call to the UFEBM_DATA_EXCHANGE.C_MakeNExportedEPDOnCOpDate service, passing a
 * correspondent account id as the decimal input p_corrAccID. The adapter holds no output
 * properties, so a caller gets nothing back through it beyond what the RExecServiceAdapter base
 * exposes.
 */
using System;
using QUARATOR.Common;
using System.Data;
using System.Transactions;
using QUARATOR.Core;
using QUARATOR.Core.RC.Clients.Base;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// AutoAddErrorParam asks the framework to add its error parameter, so none is declared here.
    /// </summary>
    [RServiceName("UFEBM_DATA_EXCHANGE.C_MakeNExportedEPDOnCOpDate", AutoAddErrorParam = true)]
    public class MakeNotExportedEPDUOnCurrentOperDayDateAdapter : RExecServiceAdapter
    {
        #region CORRESPONDENT ACCOUNT ID
        /// <summary>
        /// Starts at 0, but the only constructor always overwrites it with the caller's value.
        /// </summary>
        private decimal m_CorrespondentAccountID = 0;
        [RServiceProperty("p_corrAccID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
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

        #region CTOR
        /// <summary>
        /// There is no parameterless constructor, so an account id must be given when the adapter
        /// is created.
        /// </summary>
        public MakeNotExportedEPDUOnCurrentOperDayDateAdapter(decimal correspondentAccountID)
        {
            m_CorrespondentAccountID = correspondentAccountID;
        }
        #endregion
    }
}
