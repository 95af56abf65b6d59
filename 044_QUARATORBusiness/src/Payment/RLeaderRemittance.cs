/*
 * Handles the Leader provider's remittances, which carry extra parameters. Each operation builds a
 * Leader-specific service, executes it on the given connection, throws RGeneralException if the
 * service reports an error, and then copies the service results onto the remittance. Registration
 * and payout creation end with RefreshChangedParameters, so parameter values stored during the
 * service call replace the cached ones. Registration first obtains the CNR and fees; a later call
 * with a non-zero flag stores the external id.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business.Money;
using QUARATOR.Localization;
using QUARATOR.Business.Client;
using QUARATOR.Collection;

namespace QUARATOR.Business.Payment
{
    public class RLeaderRemittance : RBaseOnlineExtendParametersRemittance,
        IUnconditionalForwardingOnlineRemittance, IDualCurrencyRemittanceUse, 
        IDualCurrencyRemittance, IUniqueCNRDischargeOnlineRemittance, 
        IRegisterDischargeAddOnlineRemittance
    {
        public void RegisterInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal? p_nActAtOnce)
        {
            // The same service handles both the first registration and the later call; it receives
            // the flag unchanged.
            RLeaderRegisterRemittanceInProviderService objService 
                = new RLeaderRegisterRemittanceInProviderService(this, p_objScriptState, p_nActAtOnce, true);
            
            objService.Execute(p_objConnection);
            // The error is stored in RegisterError and RegisterErrorParameters before the throw,
            // so the remittance keeps the reason after the exception.
            if (!string.IsNullOrEmpty(objService.Error))
            {
                RegisterError = objService.Error;
                RegisterErrorParameters = objService.ErrorParams;
                throw new RGeneralException(objService.Error, objService.ErrorParams);
            }

            // Null and 0 both take the first branch: for example, null or 0 stores the CNR and
            // fees, while 1 stores only the EXID and clears ErrorMessage.
            if (!p_nActAtOnce.HasValue || p_nActAtOnce.Value == 0)
            {
                ExternalNumber = objService.CNR;
                PayerFeeSum = objService.FeePayer;
                RecipientFeeSum = objService.FeeAgent;
                // Runs after the service, so parameter values it stored are copied into
                // ExtendParameters.
                this.RefreshChangedParameters();
            }
            else
            {
                ExternalId = objService.EXID;
                ErrorMessage = string.Empty;
            }
        }

        public override void ModifyInProvider(IRSaveProvider p_objConnection, IUser p_objUser, string p_sProtocolVersion)
        {
            RLeaderModifyRemittanceInProviderService objService
                = new RLeaderModifyRemittanceInProviderService(this, p_objUser, p_sProtocolVersion);
            objService.Execute(p_objConnection);
            // Unlike registration, a modification error is thrown without being stored on the
            // remittance.
            if (!string.IsNullOrEmpty(objService.Error))
                throw new RGeneralException(objService.Error, objService.ErrorParams);
        }

        public void RegisterDischargeInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID)
        {
            // The value is 1 without a linked remittance and 3 with one; it is passed to the
            // service unchanged.
            decimal nConfimOptions = this.LinkedRemittance == null ? 1 : 3;
            RLeaderConfirmDischargeInProviderService objService
                = new RLeaderConfirmDischargeInProviderService(
                    this, p_objScriptState, p_nPointOfServiceID, nConfimOptions);
            objService.Execute(p_objConnection);
            // This error is not stored in DischargeError; only the exception carries it.
            if (!string.IsNullOrEmpty(objService.Error))
                throw new RGeneralException(objService.Error, objService.ErrorParams);
        }

        /// <summary>
        /// Используется ли выплата в валюте
        /// </summary>
        public Boolean IsUse
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Фиксированная сумма
        /// </summary>
        public Boolean IsFixSumm
        {
            get
            {
                // Both dual-currency flags are constant true for this provider.
                return true;
            }
        }
        /// <summary>
        /// Получение перевода в провайдере по CNR и проверка возможности выплаты
        /// </summary>
        /// <param name="p_objConnection">Соединение с базой данных.</param>
        /// <param name="p_objPointOfService">Пункта обслуживания для выплаты перевода.</param>
        /// <param name="p_sCNR">Идентификатор перевода</param>
        /// <param name="p_objUser">Пользователь системы.</param>
        /// <param name="p_nRemittanceID">Id перевода из базы</param>
        public void FindDischargeRemittanceInProvider(IRSaveProvider p_objConnection, RPointOfService p_objPointOfService, string p_sCNR, IUser p_objUser, decimal p_nRemittanceID, IScriptState p_ScriptState)
        {
            // The service result is not read here and its Error is not checked.
            RLeaderFindDischargeByCNRService objService
                = new RLeaderFindDischargeByCNRService(p_objPointOfService, p_sCNR, p_nRemittanceID, p_ScriptState);
            objService.Execute(p_objConnection);
        }

        /// <summary>
        /// Регистрация выплаты перевода в провайдере.
        /// </summary>
        /// <param name="p_objConnection">Провайдер сохранения объекта.</param>
        /// <param name="p_objScriptState">Текущее состояние исполнения скрипта.</param>
        /// <param name="p_nPointOfServiceID">Пункт обслуживания банка, в котором производится исполнение перевода.</param>
        public void RegisterDischargeAddInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, RPointOfService p_nPointOfServiceID)
        {
            RLeaderCreateDischargeInProviderService objService 
                = new RLeaderCreateDischargeInProviderService(this, p_objScriptState, p_nPointOfServiceID);
            objService.Execute(p_objConnection);
            if (!string.IsNullOrEmpty(objService.Error))
            {
                DischargeError = objService.Error;
                DischargeErrorParameters = objService.ErrorParams;
                throw new RGeneralException(objService.Error, objService.ErrorParams);
            }

            // With a linked remittance, the existing RecipientFeeSum is kept.
            if (LinkedRemittance == null)
                RecipientFeeSum = objService.FeeAgent;
            // ClientSum copies Sum, currency first and then amount; for example, a Sum of 100 in
            // some currency gives a ClientSum of 100 in that currency.
            ClientSum.Currency = Sum.Currency;
            ClientSum.Amount = Sum.Amount;

            // Refreshes the cached parameters from the stored record after the payout record is
            // created.
            RefreshChangedParameters();
        }
    }
}
