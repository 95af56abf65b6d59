/*
 * Describes a UNISTREAM_ONLINE.ReturnTransfer call that returns a remittance on the provider side.
 * The constructor stores the remittance, the script state and a list of error codes. It sets the
 * in/out status flag to 1 only for an IConditionalForwardingOnlineRemittance whose registration
 * did not succeed; otherwise the flag stays null. After the call, IsUnknownStatusInProvider
 * reports whether the flag came back as 1. Error and ErrorParams hold the returned error text.
 */
using System;
using System.Linq;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Сервис возврата перевода в бюро поставщика (т.е. на стороне провайдера)
    /// </summary>
    [RServiceNameAttribute("UNISTREAM_ONLINE.ReturnTransfer", AutoAddErrorParam = false)]
    internal class RUnistreamReturnRemittanceInProviderService : RExecServiceAdapter
    {

        #region Поля
        private IScriptState objScriptState;
        private RBaseOnlineRemittance objRemittance;
        private string[] sUnknownRemittanceStateErrorList;
        /// <summary>
        /// Left null unless the constructor sets it, so p_nUnknownStatusFlag can carry null as its
        /// input. The payout service seeds 0 instead.
        /// </summary>
        private decimal? nUnknownStatusFlag;

        private string sError;
        private string sErrorParams;
        #endregion
        #region Конструктор

        public RUnistreamReturnRemittanceInProviderService(
            RBaseOnlineRemittance p_objRemittance
            , IScriptState p_objScriptState
            , string[] p_sUnknownRemittanceStateErrorList)
        {
            this.objRemittance = p_objRemittance;
            this.objScriptState = p_objScriptState;
            this.sUnknownRemittanceStateErrorList = p_sUnknownRemittanceStateErrorList;

            // The as-cast gives null for remittances without this interface, so the flag stays
            // null for them.
            IConditionalForwardingOnlineRemittance objCFR = this.Remittance as IConditionalForwardingOnlineRemittance;
            if (objCFR != null
                && objCFR.IsRegisterNotSuccess)
            {
                this.UnknownStatusFlag = 1;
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
                // Reads ScriptState.User.ID, so the script state needs a non-null User when this
                // parameter is read.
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

        [RServiceProperty("p_sUnknownStateErrorList")]
        private string UnknownRemittanceStateErrorList
        {
            get
            {
                // Joins the codes with commas; for example, {"A","B"} gives "A,B". Null or empty
                // arrays give an empty string.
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

        #region Входные/выходные свойства

        /// <summary>
        /// Найден перевод с неизвестным статусом
        /// </summary>
        [RServiceProperty("p_nUnknownStatusFlag", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Double)]
        private decimal? UnknownStatusFlag
        {
            // The output direction lets the service overwrite whatever value the constructor
            // seeded.
            get { return this.nUnknownStatusFlag; }
            set { this.nUnknownStatusFlag = value; }
        }

        /// <summary>
        /// Флаг, что вернули информацию для необходимости осуществления возврата/аннулирования перевода с неизвестным статусом
        /// </summary>
        [RNonServiceProperty]
        public bool IsUnknownStatusInProvider
        {
            get
            {
                // Null, and any value other than 1, give false.
                return this.UnknownStatusFlag == 1;
            }
        }

        #endregion

        #region Выходные свойства

        /// <summary>
        /// The returned error code and its parameters, limited to 100 and 4000 characters.
        /// </summary>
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
