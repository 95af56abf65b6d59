/*
 * Defines an outgoing system ESID that inherits everything from RBaseSystemESID. It only names the
 * UFEBM_DATA_EXCHANGE.C_GetOutcomingSystemESID load procedure and binds ID and TypeID as decimal
 * in-out parameters.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ID gets load and save settings, and TypeID below gets load settings only.
    /// </summary>
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("p_TypeID", "p_nTypeID", "TypeID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput)]
    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetOutcomingSystemESID", ThisOnly = true)]
    public class OutcomingSystemESID : RBaseSystemESID
    {
        #region CTORs
        public OutcomingSystemESID() : base()
        { }

        public OutcomingSystemESID(decimal id) : base(id)
        { }
        #endregion
    }
}
