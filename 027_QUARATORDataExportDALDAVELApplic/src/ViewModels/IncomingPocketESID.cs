/*
 * Defines an incoming pocket ESID whose message type, "ESIDPocket", comes from RBasePocketED. It
 * only names the UFEBM_DATA_EXCHANGE.C_GetIncomingPocketESID load procedure and maps ID and TypeID
 * to decimal in-out parameters.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ThisOnly is set, as on every load and read attribute in these view models.
    /// </summary>
    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetIncomingPocketESID", ThisOnly = true)]
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("p_TypeID", "p_nTypeID", "TypeID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput)]
    public class IncomingPocketESID : RBasePocketED
    {
        #region CTORs
        public IncomingPocketESID() : base()
        { }

        public IncomingPocketESID(decimal id) : base(id)
        { }
        #endregion
    }
}
