/*
 * Describes a UNISTREAM_ONLINE.PayoutTransfer call that pays out a remittance through the
 * provider. The constructor fixes the inputs and seeds an in/out status flag. The flag is 1 when
 * the remittance is an IConditionalForwardingOnlineRemittance whose registration did not succeed,
 * and 0 otherwise. After the call, IsUnknownStatusInProvider reads the flag back. FeeAgent wraps
 * the returned agent fee and its currency into an RSum that is built once and cached. The error
 * list is passed as one comma-separated string.
 */
using System;
using System.Linq;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Сервис выдачи денежного перевода
    /// </summary>
	[RServiceNameAttribute("UNISTREAM_ONLINE.PayoutTransfer", AutoAddErrorParam = false)]
	internal class RUnistreamPayoutRemittanceInProviderService : RExecServiceAdapter
    {
        #region Поля
        private IScriptState objScriptState;
        private RBaseOnlineRemittance objRemittance;
        /// <summary>
        /// The point of service arrives as a plain number, not an object, so p_nOBID is never null
        /// here.
        /// </summary>
        private decimal objPointOfServiceID;
        /// <summary>
        /// May be null or empty; UnknownRemittanceStateErrorList then sends an empty string.
        /// </summary>
        private string[] sUnknownRemittanceStateErrorList;
        private RSum objFeeAgent;
        private decimal nFeeAgentAmount;
        private decimal nFeeCURC;
        /// <summary>
        /// Nullable to match the in/out parameter. The constructor always assigns it, so it starts
        /// as either 0 or 1.
        /// </summary>
        private decimal? nUnknownStatusFlag;

        private string sError;
        private string sErrorParams;
        #endregion

        #region Конструктор

        public RUnistreamPayoutRemittanceInProviderService(
            RBaseOnlineRemittance p_objRemittance
            , IScriptState p_objScriptState
            , decimal p_objPointOfServiceID
            , string[] p_sUnknownRemittanceStateErrorList)
        {
            this.objRemittance = p_objRemittance;
            this.objScriptState = p_objScriptState;
            this.objPointOfServiceID = p_objPointOfServiceID;
            this.sUnknownRemittanceStateErrorList = p_sUnknownRemittanceStateErrorList;

            // The default of 0 is what gets sent when the remittance lacks the interface or its
            // registration succeeded.
            this.UnknownStatusFlag = new decimal(0);

            // The as-cast yields null for other remittance types, and the null check runs before
            // IsRegisterNotSuccess is read.
            IConditionalForwardingOnlineRemittance objCFR = this.Remittance as IConditionalForwardingOnlineRemittance;
            if (objCFR != null
                && objCFR.IsRegisterNotSuccess)
            {
                this.UnknownStatusFlag = new decimal(1);
            }
        }

        #endregion

        #region Не сервисные свойства

        [RNonServiceProperty]
        private IScriptState ScriptState
        {
            get
            {
                return this.objScriptState;
            }
        }

        [RNonServiceProperty]
        private RBaseOnlineRemittance Remittance
        {
            get
            {
                return this.objRemittance;
            }
        }

        #endregion

        #region Входные свойства

        [RServiceProperty("p_nSEID")]
        private decimal RemittanceID
        {
            get
            {
                return this.Remittance.ID;
            }
        }

        [RServiceProperty("p_nEMID")]
        private decimal EmployerID
        {
            get
            {
                // Taken from ScriptState.User.ID, so the script state must have a non-null User
                // when this parameter is read.
                return this.ScriptState.User.ID;
            }
        }

        [RServiceProperty("p_nOPID")]
        private decimal OperationID
        {
            get
            {
                return this.ScriptState.OPID;
            }
        }

        [RServiceProperty("p_nOBID")]
        private decimal PointOfServiceID
        {
            get
            {
                return this.objPointOfServiceID;
            }
        }

        [RServiceProperty("p_sUnknownStateErrorList")]
        private string UnknownRemittanceStateErrorList
        {
            get
            {
                // For example, {"E1","E2"} becomes "E1,E2", while a null or zero-length array
                // becomes an empty string.
                string result = string.Empty;
                if (this.sUnknownRemittanceStateErrorList != null
                    && this.sUnknownRemittanceStateErrorList.Length > 0)
                {
                    result = string.Join(",", this.sUnknownRemittanceStateErrorList);
                }
                return result;
            }
        }

        #endregion

        #region Выходные свойства

        /// <summary>
        /// Вознаграждение агента
        /// </summary>
        [RNonServiceProperty]
        public RSum FeeAgent
        {
            get
            {
                // Null until FeeCURC is positive. After that it is built once from nFeeAgentAmount
                // and the fee currency, then reused until FeeAgentAmount or FeeCURC is set again.
                if (this.objFeeAgent == null && this.FeeCURC > 0)
                {
                    this.objFeeAgent = new RSum();
                    this.objFeeAgent.AmountInMinimalUnit = this.nFeeAgentAmount;
                    this.objFeeAgent.Currency = RCurrency.GetCurrency(this.nFeeCURC);
                }
                return this.objFeeAgent;
            }
        }

        [RServiceProperty("p_nFeeAgent", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        private decimal FeeAgentAmount
        {
            get
            {
                return this.nFeeAgentAmount;
            }
            set
            {
                this.nFeeAgentAmount = value;
                this.objFeeAgent = null;
            }
        }

        /// <summary>
        /// Валюта вознаграждений
        /// </summary>
        [RServiceProperty("p_nFeeCURC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        private decimal FeeCURC
        {
            get { return this.nFeeCURC; }
            set
            {
                this.nFeeCURC = value;
                this.objFeeAgent = null;
            }
        }

        /// <summary>
        /// Найден перевод с неизвестным статусом
        /// </summary>
        [RServiceProperty("p_nUnknownStatusFlag", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Double)]
        private decimal? UnknownStatusFlag
        {
            // Sent as input and read back as output, so the service can overwrite the value the
            // constructor seeded.
            get { return this.nUnknownStatusFlag; }
            set { this.nUnknownStatusFlag = value; }
        }

        /// <summary>
        /// Флаг, что вернули информацию для осуществления выдачи перевода с неизвестным статусом
        /// </summary>
        [RNonServiceProperty]
        public bool IsUnknownStatusInProvider
        {
            get
            {
                // A lifted comparison: a null flag compares unequal to 1 and gives false, and only
                // exactly 1 gives true.
                return this.UnknownStatusFlag == 1;
            }
        }

        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.CharWithNLS, Size = 100)]
        public string Error
        {
            get { return this.sError; }
            private set { this.sError = value; }
        }

        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.CharWithNLS, Size = 4000)]
        public string ErrorParams
        {
            get { return this.sErrorParams; }
            private set { this.sErrorParams = value; }
        }

        #endregion
    }
}
