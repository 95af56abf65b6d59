/*
 * Gathers the inputs for a CNR-only find of a remittance to discharge, tied by its RServiceName
 * attribute to PROVIDER_ONLINE.RemittanceCNROnlyFind. The constructor stores the point of service,
 * CNR, remittance ID and script state. Each property marked RServiceProperty turns that stored
 * state into the named p_ parameter value whenever it is read. Properties marked
 * RNonServiceProperty only hold the objects those getters draw on. The point of service and user
 * IDs come out as null when their objects are absent, while IDTP and OPID are read straight off
 * the script state, so a script state must be supplied.
 */
using System.Data;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// CNR only FIND of remittance to discharge
    /// </summary>
    [RServiceName("PROVIDER_ONLINE.RemittanceCNROnlyFind", AutoAddErrorParam = true)]
    internal class RRemittanceFindDischargeByCNRService : RExecServiceAdapter
    {
        

        #region Client part
        #region Private Members

        private RPointOfService objPointOfService = null;
        private string sCNR = null;
        private decimal nRemittanceID;
        private QUARATOR.Core.OperationEngine.IScriptState objScriptState = null;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="p_objPointOfService">Point of service</param>
        /// <param name="p_sCNR">CNR</param>
        /// <param name="p_ScriptState">Script state</param>
        public RRemittanceFindDischargeByCNRService(RPointOfService p_objPointOfService, string p_sCNR, decimal p_nRemittanceID, IScriptState p_ScriptState)
        {
            this.PointOfService = p_objPointOfService;
            this.CNR = p_sCNR;
            this.RemittanceID = p_nRemittanceID;
            // The script state is not checked for null here; IdPerson, IDTP and OperationID
            // dereference it when read, so a null one surfaces only then, as a
            // NullReferenceException.
            this.ScriptState = p_ScriptState;
        }

        /// <summary>
        /// Point of Service
        /// </summary>
        [RNonServiceProperty()]
        public RPointOfService PointOfService
        {
            get { return objPointOfService; }
            private set { objPointOfService = value; }
        }

        /// <summary>
        /// Point of service ID
        /// </summary>
        [RServiceProperty("p_nPointOfServiceId", Direction = ParameterDirection.Input)]
        private decimal? IdPointOfService
        {
            get 
            {
                // A missing point of service yields a null p_nPointOfServiceId rather than an
                // exception; for example, a null PointOfService gives null, while one whose ID is
                // 12 gives 12.
                if (PointOfService != null)
                {
                    return PointOfService.ID;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// CNR
        /// </summary>
        [RServiceProperty("p_sCNR", Direction = ParameterDirection.Input)]
        public string CNR
        {
            get { return sCNR; }
            set { sCNR = value; }
        }
        /// <summary>
        /// Employer ID
        /// </summary>
        [RServiceProperty("p_nEMID", Direction = ParameterDirection.Input)]
        private decimal? IdPerson
        {
            get
            {
                // Only the user is null-checked: a script state with no user gives a null p_nEMID,
                // but the script state itself must be non-null.
                if (ScriptState.User != null)
                {
                    return ScriptState.User.ID;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Remittance ID
        /// </summary>
        [RServiceProperty("p_nSEID", Direction = ParameterDirection.Input)]
        public decimal RemittanceID
        {
            get { return nRemittanceID; }
            // The remittance ID is fixed at construction, unlike CNR and ScriptState, whose
            // setters are public.
            private set { nRemittanceID = value; }
        }

        /// <summary>
        /// ID of transaction type (IDTP)
        /// </summary>
        [RServiceProperty("p_nIDTP", Direction = ParameterDirection.Input)]
        public decimal IDTP
        {
            get { return this.ScriptState.IDTP; }
        }
        
        /// <summary>
        /// Script state in which checks are made
        /// </summary>
        [RNonServiceProperty()]
        public QUARATOR.Core.OperationEngine.IScriptState ScriptState
        {
            get { return objScriptState; }
            // Replacing the script state after construction changes what p_nEMID, p_nIDTP and
            // p_nOPID give, since those getters read from it on every access.
            set { objScriptState = value; }
        }

        /// <summary>
        /// Operation ID
        /// </summary>
        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input)]
        public decimal OperationID
        {
            get { return this.ScriptState.OPID; }
        }

        #endregion

        #region Server part

        #endregion

    }
}
