/*
 * Defines an outgoing EPD pocket that shares RBasePocketEPD's lazily loaded EPDs and "EPDPocket"
 * type. It only names the UFEBM_DATA_EXCHANGE.C_GetOutcomingEPDPocket load procedure and binds ID
 * and TypeID as decimal in-out parameters.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ID has both load and save settings, while TypeID below has load settings only.
    /// </summary>
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetOutcomingEPDPocket", ThisOnly = true)]
    [RSavedClassProperty("p_TypeID", "p_nTypeID", "TypeID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput)]
    public class OutcomingEPDPocket : RBasePocketEPD
    {
        #region CTORs
        public OutcomingEPDPocket() : base()
        { }

        public OutcomingEPDPocket(decimal id) : base(id)
        { }
        #endregion
    }
}
