/*
 * Defines an outgoing message ESID and, unlike the incoming kinds, names a save procedure,
 * UFEBM_DATA_EXCHANGE.C_SaveOutcomingESID, next to its load procedure. ID is bound for both, and
 * New is passed only as p_nNew. TypeID is bound only for loading.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetOutcomingESID", ThisOnly = true)]
    [RSavedProcedure("UFEBM_DATA_EXCHANGE.C_SaveOutcomingESID", ThisOnly = true)]
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_nNew", "New")]
    [RSavedClassProperty("p_TypeID", "p_nTypeID", "TypeID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput)]
    public class OutcomingESID : RBaseMessageESID
    {
        #region CTORs
        public OutcomingESID() : base()
        { }

        public OutcomingESID(decimal id) : base(id)
        { }
        #endregion
    }
}
