namespace QUARATOR.Business.Payment
{
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Payment.Service;
    using QUARATOR.Common;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Localization;

    public class RMigom2Remittance : RBaseOnlineRemittance, IUnconditionalForwardingOnlineRemittance, IUniqueCNRDischargeOnlineRemittance, IRegisterDischargeAddOnlineRemittance
    {
        /// <summary>
        /// Инициализиует новый экземпляр класса <see cref="RMigom2Remittance"/>.
        /// </summary>
        public RMigom2Remittance()
        {
            this.Initialize();
        }

        private void Initialize()
        {
        }

        /// <summary>
        /// Регистрация перевода в провайдере и получения номера перевода (CNR)
        /// </summary>
        /// <param name="p_objConnection">Провайдер сохранения объекта.</param>
        /// <param name="p_objScriptState">Текущее состояние исполнения скрипта.</param>
        /// <param name="p_nActAtOnce">
        /// Если 0 - регистрация перевода в провайдере и получения CNR, иначе - актуализация параметров перевода в провайдере.
        /// </param>
        public void RegisterInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal? p_nActAtOnce)
        {
            decimal? nActAtOnce = p_nActAtOnce;
            // Only an act flag equal to 0 registers; a null flag compares unequal to 0 and leads
            // to actualization.
            if (nActAtOnce == 0)
            {
                // This uses the shared registration service rather than a provider-specific one
                // and does no two-currency amount handling.
                RRegisterRemittanceInProviderService objService
                        = new RRegisterRemittanceInProviderService(this, p_objScriptState, p_nActAtOnce, true);
                // The old identifiers are cleared first, so after a failed registration the
                // transfer carries no number from an earlier attempt.
                this.ExternalNumber = string.Empty;
                this.ExternalId = string.Empty;
                objService.Execute(p_objConnection);
                // The error is stored on the object before the throw so the caller can still
                // display it.
                if (!string.IsNullOrEmpty(objService.Error))
                {
                    RegisterError = objService.Error;
                    RegisterErrorParameters = objService.ErrorParams;
                    throw new RGeneralException(objService.Error, objService.ErrorParams);
                }

                // A registration without both fees calculated is treated as failed.
                if (objService.FeePayer == null || objService.FeeAgent == null)
                    throw new RGeneralException("TEXT", "При регистрации перевода в провайдере не были расчитаны кимиссии");
                this.PayerFeeSum = objService.FeePayer;
                this.RecipientFeeSum = objService.FeeAgent;

                this.ExternalNumber = objService.CNR;
                this.ExternalId = objService.EXID;
            }
            else
            {
                // A nonzero or null flag sends the confirmation message for the already registered
                // transfer.
                RRemittanceActualizationInProviderService objService
                        = new RRemittanceActualizationInProviderService(this, p_objScriptState, "MsgRemittanceActRq");
                objService.Execute(p_objConnection);
                if (!string.IsNullOrEmpty(objService.Error))
                {
                    RegisterError = objService.Error;
                    RegisterErrorParameters = objService.ErrorParams;
                    throw new RGeneralException(objService.Error, objService.ErrorParams);
                }
            }
        }

        /// <summary>
        /// Выплата перевода в провайдере.
        /// </summary>
        /// <param name="p_objConnection">Провайдер сохранения объекта.</param>
        /// <param name="p_objScriptState">Текущее состояние исполнения скрипта.</param>
        /// <param name="p_nPointOfServiceID">Пункт обслуживания банка, в котором производится исполнение перевода.</param>
        public virtual void RegisterDischargeInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID)
        {
            RDischargeActRemittanceInProviderService objService
                    = new RDischargeActRemittanceInProviderService(this, p_objScriptState, p_nPointOfServiceID, false, "MsgRemittanceDischargeActRq");
            objService.Execute(p_objConnection);
            if (!string.IsNullOrEmpty(objService.Error))
            {
                DischargeError = objService.Error;
                DischargeErrorParameters = objService.ErrorParams;
                throw new RGeneralException(objService.Error, objService.ErrorParams);
            }
        }

        /// <summary>
        /// Получение перевода в провайдере по CNR
        /// </summary>
        /// <param name="p_objConnection">Соединение с базой данных.</param>
        /// <param name="p_objPointOfService">Пункта обслуживания для выплаты перевода.</param>
        /// <param name="p_sCNR">Идентификатор перевода</param>
        /// <param name="p_objUser">Пользователь системы.</param>
        /// <param name="p_nRemittanceID">Id перевода из базы</param>
        public void FindDischargeRemittanceInProvider(IRSaveProvider p_objConnection, RPointOfService p_objPointOfService, string p_sCNR, IUser p_objUser, decimal p_nRemittanceID, IScriptState p_ScriptState)
        {
            // The provider's errors are not checked here, and this call has no extra flag, unlike
            // the Begom variant.
            RRemittanceFindInProviderByCNRService objService
                = new RRemittanceFindInProviderByCNRService(p_objPointOfService, p_sCNR, p_nRemittanceID, null, p_ScriptState);
            objService.Execute(p_objConnection);
        }

        /// <summary>
        /// Регистрация выплаты перевода в провайдере.
        /// </summary>
        /// <param name="p_objConnection">Провайдер сохранения объекта.</param>
        /// <param name="p_objScriptState">Текущее состояние исполнения скрипта.</param>
        /// <param name="p_objPointOfService">Пункт обслуживания банка, в котором производится исполнение перевода.</param>
        public void RegisterDischargeAddInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, RPointOfService p_objPointOfService)
        {
            // The payout-add call uses the Begom service for this provider too.
            RBegomDischargeRemittanceAddInProviderService objService
                    = new RBegomDischargeRemittanceAddInProviderService(this, p_objScriptState, p_objPointOfService);
            objService.Execute(p_objConnection);
            if (!string.IsNullOrEmpty(objService.Error))
            {
                DischargeError = objService.Error;
                DischargeErrorParameters = objService.ErrorParams;
                throw new RGeneralException(objService.Error, objService.ErrorParams);
            }

            // Only the recipient fee is updated; the payer fee and the client sum stay as they
            // were before payout.
            RecipientFeeSum = objService.FeeAgent;
        }

        /// <summary>
        /// Изменение параметров перевода в провайдере
        /// </summary>
        /// <param name="pConnection">Соединение с базой данных.</param>
        /// <param name="pUser">Пользователь системы.</param>
        public override void ModifyInProvider(IRSaveProvider p_objConnection, IUser p_objUser, string p_sProtocolVersion)
        {
            RModifyRemittanceInProviderService objService
                   = new RModifyRemittanceInProviderService(this, p_objUser, p_sProtocolVersion, true);
            objService.Execute(p_objConnection);
            if (!string.IsNullOrEmpty(objService.Error))
                throw new RGeneralException(objService.Error, objService.ErrorParams);
        }
    }
}
