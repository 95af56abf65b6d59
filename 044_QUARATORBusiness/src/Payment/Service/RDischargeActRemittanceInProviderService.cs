/*
 * Describes one call of the PROVIDER_ONLINE.DischargeRemittanceAct service. The remittance,
 * employer and operation IDs, a point-of-service ID, the new-request flag and a root tag name are
 * marked as inputs. Only the error text and its parameters are marked as outputs. All inputs are
 * fixed in the constructor except SendNewRequest, whose setter is public.
 */
using QUARATOR.Common;
using QUARATOR.Business.Payment.Remittances;
using QUARATOR.Core.OperationEngine;


namespace QUARATOR.Business.Payment.Service
{
    [RServiceName("PROVIDER_ONLINE.DischargeRemittanceAct", AutoAddErrorParam = false)]
    internal class RDischargeActRemittanceInProviderService : RExecServiceAdapter
    {
        private RBaseRemittance objRemittance;
        private IScriptState objSS;
        private decimal nPointOfServiceID;
        private bool bSendNewRequest;
        private string objMessageName;
        private string sError;
        private string sErrorParams;

        /// <summary>
        /// The point-of-service ID and message name are stored as given; a null name is accepted
        /// here and replaced when MessageName is read.
        /// </summary>
        public RDischargeActRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS, decimal p_nPointOfServiceID, bool p_bSendNewRequest, string p_objMessageName)
        {
            this.objRemittance = p_objRemittance;
            this.objSS = p_objSS;
            this.nPointOfServiceID = p_nPointOfServiceID;
            this.SendNewRequest = p_bSendNewRequest;
            this.objMessageName = p_objMessageName;
        }

		#region "Остальные свойства"
		[RNonServicePropertyAttribute()]
        private RBaseRemittance Remittance
        {
            get { return this.objRemittance; }
        }
		[RNonServicePropertyAttribute()]
        private IScriptState ScriptState
        {
            get { return this.objSS; }
        }
        [RServicePropertyAttribute("p_nSEID")]
        private decimal RemittanceID
        {
            get { return ((RObjectReference)this.Remittance).ID; }
        }
        [RServicePropertyAttribute("p_nEMID")]
        private decimal EmployerID
        {
            get { return this.ScriptState.EMID; }
        }
        [RServicePropertyAttribute("p_nOPID")]
        private decimal OperationID
        {
            get { return this.ScriptState.OPID; }
        }
        /// <summary>
        /// The value given to the constructor is sent under the parameter name p_nOBID.
        /// </summary>
        [RServicePropertyAttribute("p_nOBID")]
        private decimal PointOfServiceID
        {
            get { return this.nPointOfServiceID; }
        }

        [RServicePropertyAttribute("p_nSendNewRequest")]
        public bool SendNewRequest
        {
            get { return this.bSendNewRequest; }
            set { this.bSendNewRequest = value; }
        }

        [RServicePropertyAttribute("p_sRootTagName")]
        public string MessageName
        {
            // Maps a null message name to string.Empty, so this property never returns null for
            // the root tag parameter.
            get
            {
                if (this.objMessageName != null)
                {
                    return this.objMessageName;
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Output parameters with fixed sizes: 100 characters for the error and 4000 for its
        /// parameters. The private setters leave both read-only to callers of this class.
        /// </summary>
        [RServicePropertyAttribute("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 100)]
        public string Error
        {
            get { return this.sError; }
            private set { this.sError = value; }
        }
        [RServicePropertyAttribute("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4000)]
        public string ErrorParams
        {
            get { return this.sErrorParams; }
            private set { this.sErrorParams = value; }
        }

        #endregion


    }
}
