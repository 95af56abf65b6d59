/*
 * Defines an outgoing pocket ESID with the "ESIDPocket" type from RBasePocketED. It only names the
 * UFEBM_DATA_EXCHANGE.C_GetOutcomingPocketESID load procedure and binds ID and TypeID as decimal
 * in-out parameters.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The same ThisOnly flag appears on the other load attributes here.
    /// </summary>
    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetOutcomingPocketESID", ThisOnly =  true)]
    [RSavedClassProperty("p_TypeID", "p_nTypeID", "TypeID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    public class OutcomingPocketESID : RBasePocketED
    {
        #region CTORs
        public OutcomingPocketESID() : base()
        { }

        public OutcomingPocketESID(decimal id) : base(id)
        { }
        #endregion
    }
}
