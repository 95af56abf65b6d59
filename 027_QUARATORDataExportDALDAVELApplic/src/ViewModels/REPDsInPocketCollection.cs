/*
 * Holds the RUFEBMElectronicDocument items returned by UFEBM_DATA_EXCHANGE.C_GetChildrenPocketEPD
 * for one pocket, taking ID as the decimal input p_ID. RBasePocketEPD.EPDs uses it. Its attribute
 * names U98SEID as the ID column and names no type column.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("UFEBM_DATA_EXCHANGE.C_GetChildrenPocketEPD", ColID = "U98SEID", ThisOnly =  true)]
    public class REPDsInPocketCollection : RObjectCollection<RUFEBMElectronicDocument>
    {
        #region PROPERTIES
        #region ID
        /// <summary>
        /// Stays 0 until the id constructor or the setter sets it; it is sent as p_ID.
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
        public REPDsInPocketCollection() : base()
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first, then stores the pocket id.
        /// </summary>
        public REPDsInPocketCollection(decimal id) : this()
        {
            m_ID = id;
        }
        #endregion
    }
}
