/*
 * Describes a UNISTREAM_ONLINE.FindRemittance call that looks up current data for a remittance at
 * the provider. Every parameter is an input: the point of service id, CNR, employee id, remittance
 * id, IDTP, operation id, and the remittance amount and currency taken from an ISum. Optional
 * objects map to null parameters when they are absent, but the script state itself is dereferenced
 * and must be set. No error outputs are declared; the attribute sets AutoAddErrorParam to true.
 */
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Сервис, выцепляющий актуальную информацию по заданному переводу
    /// </summary>
    [RServiceNameAttribute("UNISTREAM_ONLINE.FindRemittance", AutoAddErrorParam = true)]
    internal class RUnistreamRemittanceFindDischargeService : RExecServiceAdapter
    {

        #region Поля
        private RPointOfService objPointOfService;
        private string sCNR;
        private decimal nRemittanceID;
        private ISum objRemittanceSum;
        private IScriptState objScriptState;
        #endregion
        #region Конструктор
        public RUnistreamRemittanceFindDischargeService(
            RPointOfService p_objPointOfService
            , string p_sCNR
            , decimal p_nRemittanceID
            , ISum p_objRemittanceSum
            , IScriptState p_ScriptState)
        {
            this.objPointOfService = p_objPointOfService;
            this.sCNR = p_sCNR;
            // RemittanceID has a private setter, so it is fixed at construction. CNR,
            // RemittanceSum and ScriptState can still be replaced afterwards.
            this.RemittanceID = p_nRemittanceID;
            this.objRemittanceSum = p_objRemittanceSum;
            this.ScriptState = p_ScriptState;
        }
        #endregion

        #region Свойства

        [RNonServiceProperty]
        public RPointOfService PointOfService
        {
            get { return this.objPointOfService; }
            private set { this.objPointOfService = value; }
        }

        [RServiceProperty("p_nPointOfServiceId", Direction = ParameterDirection.Input)]
        private decimal? IdPointOfService
        {
            get
            {
                // A missing point of service sends null instead of failing.
                if (this.PointOfService != null)
                {
                    return this.PointOfService.ID;
                }
                return null;
            }
        }

        [RServiceProperty("p_sCNR", Direction = ParameterDirection.Input)]
        public string CNR
        {
            get
            {
                return this.sCNR;
            }
            set
            {
                this.sCNR = value;
            }
        }

        [RServiceProperty("p_nEMID", Direction = ParameterDirection.Input)]
        private decimal? IdPerson
        {
            get
            {
                // A missing user gives a null p_nEMID. ScriptState itself is still read, so it
                // must not be null.
                if (this.ScriptState.User != null)
                {
                    return this.ScriptState.User.ID;
                }
                return null;
            }
        }

        [RServiceProperty("p_nSEID", Direction = ParameterDirection.Input)]
        public decimal RemittanceID
        {
            get
            {
                return this.nRemittanceID;
            }
            private set
            {
                this.nRemittanceID = value;
            }
        }

        [RServiceProperty("p_nIDTP", Direction = ParameterDirection.Input)]
        public decimal IDTP
        {
            get { return this.ScriptState.IDTP; }
        }

        [RNonServiceProperty]
        public ISum RemittanceSum
        {
            get
            {
                return this.objRemittanceSum;
            }
            set
            {
                this.objRemittanceSum = value;
            }
        }

        [RServiceProperty("p_nRemittanceAmount", Direction = ParameterDirection.Input)]
        private decimal? RemittanceAmount
        {
            get
            {
                // A null sum sends null for both amount and currency. For example, a sum of 10000
                // minimal units sends 10000 here.
                if (this.RemittanceSum != null)
                {
                    return this.RemittanceSum.AmountInMinimalUnit;
                }
                return null;
            }
        }

        [RServiceProperty("p_nRemittanceCurrency", Direction = ParameterDirection.Input)]
        private decimal? RemittanceCurrency
        {
            get
            {
                if (this.RemittanceSum != null)
                {
                    // Reads Currency.ID, so a non-null sum must carry a currency.
                    return this.RemittanceSum.Currency.ID;
                }
                return null;
            }
        }

        [RNonServiceProperty]
        public IScriptState ScriptState
        {
            get
            {
                return this.objScriptState;
            }
            // Replacing the script state changes IdPerson, IDTP and OperationID, because they read
            // it on every access.
            set
            {
                this.objScriptState = value;
            }
        }

        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input)]
        public decimal OperationID
        {
            get
            {
                return this.ScriptState.OPID;
            }
        }

        #endregion
    }
}
