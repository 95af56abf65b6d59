using System;
using System.Linq;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
    #region Server Side Insert Request Class
    /// <summary>
    /// Insert online remittance request
    /// </summary>
    [RServiceName("UNISTREAM_ONLINE.InsertTransfer", AutoAddErrorParam = false)]    
    internal class RUnistreamInsertRemittanceInProviderService : RExecServiceAdapter
    {
        #region Client parte

        #region Private Members
        private IScriptState objScriptState = null;
        private RBaseOnlineRemittance objRemittance = null;
        private String[] sUnknownRemittanceStateErrorList;
        private string sCNR = null;
        private string sEXID = null;
        /// <summary>
        /// Stays null, and is sent as null, unless the constructor sets it to 1.
        /// </summary>
        private decimal? nUnknownStatusFlag = null;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="p_objRemittance">Remittance to create</param>
        /// <param name="p_objScriptState">Script state</param>
        public RUnistreamInsertRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objScriptState, 
            String[] p_sUnknownRemittanceStateErrorList)
        {
            objRemittance = p_objRemittance;
            objScriptState = p_objScriptState;
            sUnknownRemittanceStateErrorList = p_sUnknownRemittanceStateErrorList;
            // The type check lets other remittance types pass without a cast failure; they simply
            // leave the flag null.
            if (Remittance is IConditionalForwardingOnlineRemittance && (Remittance as IConditionalForwardingOnlineRemittance).IsRegisterNotSuccess)
            {
                UnknownStatusFlag = 1;
            }
        }

        /// <summary>
        /// Script state
        /// </summary>
        [RNonServiceProperty()]
        private IScriptState ScriptState
        {
            get { return objScriptState; }
        }

        /// <summary>
        /// Remittance to create
        /// </summary>
        [RNonServiceProperty()]
        private RBaseOnlineRemittance Remittance
        {
            get { return objRemittance; }
        }

        /// <summary>
        /// ID of remittance to create
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal RemittanceID
        {
            get { return Remittance.ID; }
        }

        /// <summary>
        /// Employer ID of user who performed operation
        /// </summary>
        [RServiceProperty("p_nEMID")]
        private decimal EmployerID
        {
            // Both the script state and its User must be non-null, since neither is checked.
            get { return ScriptState.User.ID; }
        }

        /// <summary>
        /// Operation ID
        /// </summary>
        [RServiceProperty("p_nOPID")]
        private decimal OperationID
        {
            get { return this.ScriptState.OPID; }
        }

        /// <summary>
        /// Comma separated list of errors after which remittance is expected in unknown state
        /// </summary>
        [RServiceProperty("p_sUnknownStateErrorList")]
        private string UnknownRemittanceStateErrorList
        {
            get
            {
                string sUnknownStateErrorsList = string.Empty;
                if (this.sUnknownRemittanceStateErrorList != null && this.sUnknownRemittanceStateErrorList.Length > 0)
                {
                    // For example, {"E1","E2"} is sent as "E1,E2"; null or empty arrays give an
                    // empty string.
                    sUnknownStateErrorsList = string.Join(",", sUnknownRemittanceStateErrorList);
                }
                return sUnknownStateErrorsList;
            }
        }

        #endregion

        #region Server Parte
        #region Private Members
        private string sError = null;
        private string sErrorParams = null;
        #endregion

        /// <summary>
        /// Remittance remote pre-assigned number
        /// </summary>
        [RServiceProperty("p_sCNR", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.NVarChar, Size = 128)]
        public string CNR
        {
            // Assigned by the procedure's output, up to 128 characters; stays null until the call
            // returns one.
            get { return sCNR; }
            private set { sCNR = value; }
        }
        /// <summary>
        /// External Pay Network unique ID
        /// </summary>
        [RServiceProperty("p_sEXID", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.NVarChar, Size = 128)]
        public string EXID
        {
            // Assigned by the procedure's output, up to 128 characters.
            get { return sEXID; }
            private set { sEXID = value; }
        }
        /// <summary>
        /// Indicating if transaction was string in unknown state after successfully register. 
        /// Otherwise we need to discharge it here on PP and not call provider discharge.
        /// </summary>
        [RServiceProperty("p_nUnknownStatusFlag", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.Decimal)]
        private decimal? UnknownStatusFlag
        {
            // InputOutput: after the call this holds whatever the procedure returned, which may be
            // null.
            get { return nUnknownStatusFlag; }
            set { nUnknownStatusFlag = value; }
        }

        /// <summary>
        /// To check if still we are in unknown status in provider
        /// </summary>
        [RNonServiceProperty()]
        public bool IsUnknownStatusInProvider
        {
            // A null or any value other than 1 reads as false.
            get { return UnknownStatusFlag == 1; }
        }

        /// <summary>
        /// Error message generated by database procedure,
        /// in case of error is not detected this will be null
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.NVarChar, Size = 100)]
        public string Error
        {
            // Output limited to 100 characters by the parameter size.
            get { return sError; }
            private set { sError = value; }
        }

        /// <summary>
        /// Error parameters generated by database procedure,
        /// in case of error is not detected this will be null
        /// </summary>
        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output,
            OutDbType = DbParameterType.NVarChar, Size = 4000)]
        public string ErrorParams
        {
            // Output limited to 4000 characters by the parameter size.
            get { return sErrorParams; }
            private set { sErrorParams = value; }
        }
        #endregion
    }
    #endregion
}
