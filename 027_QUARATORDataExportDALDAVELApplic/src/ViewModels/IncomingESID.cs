/*
 * Defines an incoming message ESID that keeps every property of RBaseMessageESID and only names
 * its own load procedure, UFEBM_DATA_EXCHANGE.C_GetIncomingESID. It also binds ID and TypeID to
 * decimal in-out parameters.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;


namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// TypeID carries load settings alone, and ID below adds save settings to the same decimal
    /// in-out load binding.
    /// </summary>
    [RSavedClassProperty("p_TypeID", "p_nTypeID", "TypeID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetIncomingESID", ThisOnly = true)]
    public class IncomingESID : RBaseMessageESID
    {
        #region CTORs
        public IncomingESID() : base()
        { }

        public IncomingESID(decimal id) : base(id)
        { }
        #endregion
    }
}
