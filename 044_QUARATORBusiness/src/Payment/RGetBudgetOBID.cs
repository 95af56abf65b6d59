/*
 * RGetBudgetOBID calls GISPayment_GetIDBySeid with a reference type and a source document ID. The
 * two output parameters are written back through the OBID and OBTP setters.
 */
using System;

using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Business.Payment
{
    [RServiceName("REMITTANCE.GISPayment_GetIDBySeid", AutoAddErrorParam = false)]
    public class RGetBudgetOBID : RExecServiceAdapter
    {

        private decimal m_nOBID;
        private decimal m_nSEID;
        private Int64 m_nOBTP;
        /// <summary>
        /// The type is stored as int and sent as decimal through Type.
        /// </summary>
        private int m_nType;
        #region Constructors
        public RGetBudgetOBID(decimal p_nSEID, int p_nType)
        {
            this.m_nSEID = p_nSEID;
            this.m_nType = p_nType;
        }
        #endregion

        #region Bs Properties
        [RServiceProperty("p_nTPRF")]
        public decimal Type
        {
            get 
            {
                return this.m_nType;
            }
        }

        [RServiceProperty("p_nSEID")]
        public decimal SEID
        {
            get { return m_nSEID; }
        }
        /// <summary>
        /// The output properties have setters so that the call can write results back. They stay 0
        /// until the call runs.
        /// </summary>
        [RServiceProperty("p_nOBID", OutDbType = DbParameterType.Number, Direction = System.Data.ParameterDirection.Output)]
        public decimal OBID
        {
            get { return m_nOBID; }
            set { this.m_nOBID = value; }
        }

        /// <summary>
        /// OBTP is returned as Int64 rather than decimal.
        /// </summary>
        [RServiceProperty("p_nOBTP", OutDbType = DbParameterType.Int64, Direction = System.Data.ParameterDirection.Output)]
        public Int64 OBTP
        {
            get { return m_nOBTP; }
            set { this.m_nOBTP = value; }
        }
        #endregion

    }

    
}
