/*
 * Defines an incoming system ESID that inherits the message fields of RBaseMessageESID through
 * RBaseSystemESID. It adds only the UFEBM_DATA_EXCHANGE.C_GetIncomingSystemESID load procedure and
 * the decimal in-out bindings of ID and TypeID.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// TypeID is mapped for loading only; ID below has both load and save settings.
    /// </summary>
    [RSavedClassProperty("p_TypeID", "p_nTypeID", "TypeID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("p_ID", "p_nID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RLoadProcedure("UFEBM_DATA_EXCHANGE.C_GetIncomingSystemESID", ThisOnly = true)]
    public class IncomingSystemESID : RBaseSystemESID
    {
        #region CTORs
        public IncomingSystemESID() : base()
        { }

        public IncomingSystemESID(decimal id) : base(id)
        { }
        #endregion
    }
}
