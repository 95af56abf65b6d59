/*
 * Holds the IUFEBMED items returned by the UFEBM_DATA_EXCHANGE.C_GetChildrenESIDs read procedure.
 * The ID property is bound to that procedure as its decimal input parameter p_ID. The attribute
 * names p_ID and p_TypeID as the ID and type columns of the rows read.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("UFEBM_DATA_EXCHANGE.C_GetChildrenESIDs", ColID = "p_ID", ColTypeID = "p_TypeID", ThisOnly = true)]
    public class ChildrenESIDsCollection : RObjectCollection<IUFEBMED>
    {
        #region PROPERTIES
        #region ID
        /// <summary>
        /// Stays 0 until the id constructor or the ID setter changes it, and it is the value bound
        /// to p_ID.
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
        public ChildrenESIDsCollection() : base()
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first and then stores the parent id; no read happens
        /// here.
        /// </summary>
        public ChildrenESIDsCollection(decimal id) : this()
        {
            m_ID = id;
        }
        #endregion
    }
}
