/*
 * Gathers the inputs for a CNR-only find of a remittance in the provider, tied by its RServiceName
 * attribute to MIGOM_ONLINE.RemittanceCNRFind. Beyond the point of service, CNR, remittance ID and
 * script state, it carries the remittance sum and a null-fee switch. The RServiceProperty getters
 * derive the named p_ parameter values from these stored objects each time they are read. The
 * shorter constructor chains to the full one with the switch off. Point of service, user, amount
 * and currency parameters fall back to null when their source object is missing, while IDTP and
 * OPID need a non-null script state.
 */
using System;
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
    /// CNR only FIND
    /// </summary>
    [RServiceName("MIGOM_ONLINE.RemittanceCNRFind", AutoAddErrorParam = true)]
    public class RRemittanceFindInProviderByCNRService : RExecServiceAdapter
    {
        

        #region Client part
        #region Private Members

        private RPointOfService objPointOfService = null;
        private string sCNR = null;
        private decimal nRemittanceID;
        private QUARATOR.Business.Money.ISum objRemittanceSum = null;
        private QUARATOR.Core.OperationEngine.IScriptState objScriptState = null;
        /// <summary>
        /// Defaults to false, so a service built through the five-argument constructor gives
        /// p_nNullFee as 0.
        /// </summary>
        private Boolean objNullFeeFlag = false;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="p_objPointOfService">Point of service</param>
        /// <param name="p_sCNR">CNR</param>
        /// <param name="p_objRemittanceSum">Remittance amount</param>
        /// <param name="p_ScriptState">Script state</param>
        public RRemittanceFindInProviderByCNRService(RPointOfService p_objPointOfService, string p_sCNR, decimal p_nRemittanceID,
                ISum p_objRemittanceSum, IScriptState p_ScriptState, Boolean p_NullFeeFlag)
        {
            this.PointOfService = p_objPointOfService;
            this.CNR = p_sCNR;
            this.RemittanceID = p_nRemittanceID;
            this.RemittanceSum = p_objRemittanceSum;
            this.ScriptState = p_ScriptState;
            this.NullFeeFlag = p_NullFeeFlag;
        }

        /// <summary>
        /// Chains to the main constructor with false for the null-fee switch; every other argument
        /// passes through unchanged.
        /// </summary>
        public RRemittanceFindInProviderByCNRService(RPointOfService p_objPointOfService, string p_sCNR, decimal p_nRemittanceID,
                ISum p_objRemittanceSum, IScriptState p_ScriptState)
            :this(p_objPointOfService, p_sCNR, p_nRemittanceID, p_objRemittanceSum, p_ScriptState, false)
        { 
        }

        /// <summary>
        /// Point of Service
        /// </summary>
        [RNonServiceProperty()]
        public RPointOfService PointOfService
        {
            get { return objPointOfService; }
            // The setter is private, so the point of service can only be set through a
            // constructor.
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
                // No point of service gives a null p_nPointOfServiceId instead of throwing.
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
                // Only the user is checked: a script state without a user gives a null p_nEMID,
                // but a null script state throws here.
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
        
        #region Remittance
        /// <summary>
        /// Remittance sum
        /// </summary>
        [RNonServiceProperty()]
        public QUARATOR.Business.Money.ISum RemittanceSum
        {
            get { return objRemittanceSum; }
            // The sum is stored as given; amount and currency are taken from it only when their
            // parameters are read.
            set { objRemittanceSum = value; }
        }

        /// <summary>
        /// Remittance amount
        /// </summary>
        [RServiceProperty("p_nRemittanceAmount", Direction = ParameterDirection.Input)]
        private decimal? RemittanceAmount
        {
            get
            {
                // Amount and currency share this kind of null check, so with no sum both
                // p_nRemittanceAmount and p_nRemittanceCurrency are null.
                if (RemittanceSum != null)
                {
                    return RemittanceSum.AmountInMinimalUnit;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Remittance currency ID
        /// </summary>
        [RServiceProperty("p_nRemittanceCurrency", Direction = ParameterDirection.Input)]
        private decimal? RemittanceCurrency
        {
            get
            {
                if (RemittanceSum != null)
                {
                    // The currency itself is not null-checked, so a sum with no currency throws
                    // when this parameter is read.
                    return RemittanceSum.Currency.ID;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Script state in which checks are made
        /// </summary>
        [RNonServiceProperty()]
        public QUARATOR.Core.OperationEngine.IScriptState ScriptState
        {
            get { return objScriptState; }
            // The setter is public, so the script state may be swapped after construction;
            // p_nEMID, p_nIDTP and p_nOPID then follow the new one.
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
        
        /// <summary>
        /// If fee is returned as 0. If value is "True" fee will be returned as 0 always
        /// else decides on server
        /// </summary>
        [RNonServiceProperty()]
        public Boolean NullFeeFlag
        {
            // Only the p_nNullFee getter below reads this switch; it is not itself passed as a
            // parameter.
            get { return objNullFeeFlag; }
            set { objNullFeeFlag = value; }
        }
        
        /// <summary>
        /// If fee is returned as 0
        /// </summary>
        [RServiceProperty("p_nNullFee", Direction = ParameterDirection.Input)]
        private decimal? nullFeeFlag
        {
            get
            {
                // Maps the switch onto a numeric flag: true gives p_nNullFee 1 and false gives 0,
                // so this parameter is never null despite its nullable type.
                if (NullFeeFlag)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        #endregion

        #region Server part

        #endregion

    }
}
