/*
 * Defines an incoming EPD pocket that inherits the pocket's EPDs collection and its "EPDPocket"
 * message type. The only thing it adds is the load procedure
 * UFEBM_DATA_EXCHANGE.C_GetIncomingEPDPocket and the mapping of ID and TypeID to decimal in-out
 * parameters.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// TypeID is given only load settings, while ID, declared below, also has a save type and
    /// direction.
    /// </summary>
    [RSavedClassProperty("p_TypeID", "p_nTypeID", "TypeID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput)]
    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetIncomingEPDPocket", ThisOnly = true)]
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    public class IncomingEPDPocket : RBasePocketEPD
    {
        #region CTORs
        public IncomingEPDPocket() : base()
        { }

        /// <summary>
        /// Passes id to the base unchanged; no other state is set here.
        /// </summary>
        public IncomingEPDPocket(decimal id) : base(id)
        { }
        #endregion
    }
}
