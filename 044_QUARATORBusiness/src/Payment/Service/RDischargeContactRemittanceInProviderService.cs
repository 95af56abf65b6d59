using System;
using System.Linq;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Class notify the provider that remittance is discharged
    /// </summary>
    [RServiceName("CONTACTNG_ONLINE.ContactDischargeRemittance", AutoAddErrorParam = false)]
    internal class RDischargeContactRemittanceInProviderService : RExecServiceAdapter
    {
        #region Client parte

        #region Private Members
        private ContactRemittanceDischargeWorkMode enumWorkMode;
        private RBaseRemittance objRemittance = null;
        private IScriptState objSS = null;
        private decimal nPointOfServiceID = 0;
        /// <summary>
        /// May be null or empty; both are sent as an empty string.
        /// </summary>
        private String[] sUnknownRemittanceStateErrorList;

        /// <summary>
        /// Sent as 1 or 0 and overwritten with the procedure's returned value after the call.
        /// </summary>
        private decimal nUnknownStatusFlag = 0;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="p_objRemittance">Remittance to discharge</param>
        /// <param name="p_objSS">Script State</param>
        /// <param name="p_nPointOfServiceID">Point of Service ID</param>
        /// <param name="p_sUnknownRemittanceStateErrorList">Error list in which we expect remittance in unknown state after register</param>
        public RDischargeContactRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS,
            decimal p_nPointOfServiceID, String[] p_sUnknownRemittanceStateErrorList, ContactRemittanceDischargeWorkMode p_enumWorkMode)
        {
            objRemittance = p_objRemittance;
            objSS = p_objSS;
            nPointOfServiceID = p_nPointOfServiceID;
            sUnknownRemittanceStateErrorList = p_sUnknownRemittanceStateErrorList;
            // The cast is unchecked, so a remittance that does not implement
            // IConditionalForwardingOnlineRemittance throws InvalidCastException here.
            UnknownStatusFlag = ((IConditionalForwardingOnlineRemittance)Remittance).IsRegisterNotSuccess ? 1 : 0;
            WorkMode = p_enumWorkMode;
        }

        /// <summary>
        /// Work mode of operation
        /// </summary>
        [RNonServiceProperty]
        public ContactRemittanceDischargeWorkMode WorkMode
        {
            get { return enumWorkMode; }
            private set { enumWorkMode = value; }
        }


        /// <summary>
        /// Work mode p_nWorkModeId dbms service property
        /// </summary>
        [RServiceProperty("p_nWorkModeId")]
        private int WorkModeId
        {
            // Sent as the enum's integer value, so reordering or renumbering the enum changes what
            // the procedure receives.
            get { return (int)this.WorkMode; }
        }

        /// <summary>
        /// Remittance to discharge
        /// </summary>
        [RNonServiceProperty()]
        private RBaseRemittance Remittance
        {
            get { return objRemittance; }
        }

        /// <summary>
        /// Script State
        /// </summary>
        [RNonServiceProperty()]
        private IScriptState ScriptState
        {
            get { return objSS; }
        }

        /// <summary>
        /// Remittance ID to discharge
        /// </summary>
        [RServiceProperty("p_nSEID")]
        private decimal RemittanceID
        {
            // Read when parameters are built, so a null remittance fails at that point.
            get { return Remittance.ID; }
        }

        /// <summary>
        /// Employer ID (operation supports unknown ID)
        /// </summary>
        [RServiceProperty("p_nEMID")]
        private decimal EmployerID
        {
            // Taken from the script state, which must not be null.
            get { return ScriptState.EMID; }
        }

        /// <summary>
        /// Operation ID
        /// </summary>
        [RServiceProperty("p_nOPID")]
        private decimal OperationID
        {
            get { return ScriptState.OPID; }
        }

        /// <summary>
        /// Point of Service ID
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private decimal PointOfServiceID
        {
            get { return nPointOfServiceID; }
        }

        /// <summary>
        /// Comma separated list of errors after which remittance is expected in unknown state
        /// </summary>
        [RServiceProperty("p_sUnknownStateErrorList")]
        private string UnknownRemittanceStateErrorList
        {
            get
            {
                // Null and empty arrays both give an empty string rather than a null parameter.
                string sUnknownStateErrorsList = string.Empty;
                if (this.sUnknownRemittanceStateErrorList != null && this.sUnknownRemittanceStateErrorList.Length > 0)
                {
                    // For example, the array {"E1","E2"} is sent as "E1,E2"; items containing
                    // commas would be split apart by the receiver.
                    sUnknownStateErrorsList = string.Join(",", sUnknownRemittanceStateErrorList);
                }
                return sUnknownStateErrorsList;
            }
        }


        /// <summary>
        /// Indicating if transaction was string in unknown state after successfully register. 
        /// Otherwise we need to discharge it here on PP and not call provider discharge.
        /// </summary>
        [RServiceProperty("p_nUnknownStatusFlag", Direction = ParameterDirection.InputOutput,
            OutDbType = DbParameterType.Decimal)]
        private decimal UnknownStatusFlag
        {
            // InputOutput: the value sent comes from the constructor, and the value read after
            // execution comes from the procedure.
            get { return nUnknownStatusFlag; }
            set { nUnknownStatusFlag = value; }
        }

        /// <summary>
        /// To check if still we are in unknown status in provider
        /// </summary>
        [RNonServiceProperty()]
        public bool IsUnknownStatusInProvider
        {
            // Only exactly 1 counts as unknown; any other returned value, including 0, reads as
            // false.
            get { return UnknownStatusFlag == 1; }
        }

        #endregion

        #region Server Parte
        #region Private Members
        /// <summary>
        /// Both error fields stay null unless the procedure fills its output parameters;
        /// AutoAddErrorParam is off, so these properties are the only error channel.
        /// </summary>
        private string sError = null;
        private string sErrorParams = null;


        #endregion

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
}
