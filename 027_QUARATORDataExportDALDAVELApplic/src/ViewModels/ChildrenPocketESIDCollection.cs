/*
 * Holds the IUFEBMED items returned by the UFEBM_DATA_EXCHANGE.C_GetChildrenPocketESID read
 * procedure, taking ID as the decimal input p_ID. The attribute names p_ID and p_TypeID as the ID
 * and type columns, the same mapping ChildrenESIDsCollection uses with a different procedure.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("UFEBM_DATA_EXCHANGE.C_GetChildrenPocketESID", ColID = "p_ID", ColTypeID = "p_TypeID", ThisOnly = true)]
    public class ChildrenPocketESIDCollection : RObjectCollection<IUFEBMED>
    {
        #region PROPERTIES
        #region ID
        /// <summary>
        /// Stays 0 unless the id constructor or the ID setter sets it, and it is the value bound to
        /// p_ID.
        /// </summary>
        private decimal m_ID = 0;
        [RServiceProperty("p_ID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }
        #endregion
        #endregion

        #region CTOR
        public ChildrenPocketESIDCollection() : base()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor, then records the id; reading is left to the
        /// caller.
        /// </summary>
        public ChildrenPocketESIDCollection(decimal id) : this()
        {
            m_ID = id;
        }
        #endregion
    }
}
