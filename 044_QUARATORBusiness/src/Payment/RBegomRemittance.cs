namespace QUARATOR.Business.Payment
{
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Payment.Service;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Documents;
    using QUARATOR.Localization;

    /// <summary>
    /// Класс для работы с бизнес-объектом "Перевод Онлайн Протокола Аэрофлот".
    /// </summary>
    public class RBegomRemittance : RBaseOnlineRemittance, IUnconditionalForwardingOnlineRemittance, IUniqueCNRDischargeOnlineRemittance, IRegisterDischargeAddOnlineRemittance, IDualCurrencyRemittanceUse, IDualCurrencyRemittance
    {
        /// <summary>
        /// Инициализиует новый экземпляр класса <see cref="RBegomRemittance"/>.
        /// </summary>
        public RBegomRemittance()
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
            if (nActAtOnce == 0)
            {
                // Only an act flag equal to 0 registers anew; a null flag compares unequal to 0
                // and falls through to actualization.
                RBegomRegisterRemittanceInProviderService objService
                        = new RBegomRegisterRemittanceInProviderService(this, p_objScriptState, p_nActAtOnce, true);
                // The provider identifiers are cleared before the call, so a failed registration
                // never leaves an earlier number on the transfer.
                this.ExternalNumber = string.Empty;
                this.ExternalId = string.Empty;
                objService.Execute(p_objConnection);
                // A provider error is kept in RegisterError and RegisterErrorParameters before the
                // throw, so callers can still read it after catching the exception.
                if (!string.IsNullOrEmpty(objService.Error))
                {
                    RegisterError = objService.Error;
                    RegisterErrorParameters = objService.ErrorParams;
                    throw new RGeneralException(objService.Error, objService.ErrorParams);
                }

                // Both fees must come back from registration; a transfer with only one of them set
                // is rejected rather than saved with a missing fee.
                if (objService.FeePayer == null || objService.FeeAgent == null)
                    throw new RGeneralException("TEXT", "При регистрации перевода в провайдере не были расчитаны кимиссии");
                this.PayerFeeSum = objService.FeePayer;
                this.RecipientFeeSum = objService.FeeAgent;

                this.ExternalNumber = objService.CNR;
                this.ExternalId = objService.EXID;

                // For a two-currency transfer only the side left at zero is filled from the
                // provider's minimal-unit amount; if both sums are nonzero, neither is touched.
                if (IsDualCurrencyRemittance)
                {
                    if (Sum.Amount == 0)
                    {
                        // The send amount was not given, so it takes the amount the provider
                        // computed from the paid-in sum.
                        Sum.AmountInMinimalUnit = objService.DualCurrencyRemittanceMinAmount;
                    }
                    else if (ClientSum.Amount == 0)
                    {
                        // The paid-in amount was not given, so it takes the value the provider
                        // returned for it.
                        ClientSum.AmountInMinimalUnit = objService.DualCurrencyRemittancePaidInMinAmount;
                    }

                }
            }
            else
            {
                // Any nonzero act flag, including null, confirms the already registered transfer
                // instead of creating a new one.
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
            // The false flag and the message name are passed as they stand; errors are kept in
            // DischargeError before the throw.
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
        /// Получение перевода в провайдере по CNR и проверка возможности выплаты
        /// </summary>
        /// <param name="p_objConnection">Соединение с базой данных.</param>
        /// <param name="p_objPointOfService">Пункта обслуживания для выплаты перевода.</param>
        /// <param name="p_sCNR">Идентификатор перевода</param>
        /// <param name="p_objUser">Пользователь системы.</param>
        /// <param name="p_nRemittanceID">Id перевода из базы</param>
        public void FindDischargeRemittanceInProvider(IRSaveProvider p_objConnection, RPointOfService p_objPointOfService, string p_sCNR, IUser p_objUser, decimal p_nRemittanceID, IScriptState p_ScriptState)
        {
            // Unlike RMigom2Remittance, this passes the extra true flag. The service's errors are
            // not checked here.
            RRemittanceFindInProviderByCNRService objService
                = new RRemittanceFindInProviderByCNRService(p_objPointOfService, p_sCNR, p_nRemittanceID, null, p_ScriptState, true);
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
            RBegomDischargeRemittanceAddInProviderService objService
                    = new RBegomDischargeRemittanceAddInProviderService(this, p_objScriptState, p_objPointOfService);
            objService.Execute(p_objConnection);
            if (!string.IsNullOrEmpty(objService.Error))
            {
                DischargeError = objService.Error;
                DischargeErrorParameters = objService.ErrorParams;
                throw new RGeneralException(objService.Error, objService.ErrorParams);
            }

            // The agent fee becomes the recipient fee and the service's recipient fee becomes the
            // payer fee; the two assignments cross over.
            RecipientFeeSum = objService.FeeAgent;
            PayerFeeSum = objService.FeeRecipient;

            // The paid-in sum from payout replaces the client sum only when it is present and
            // positive, so a zero amount never clears what was entered.
            if (IsDualCurrencyRemittance && objService.PaidInSum != null)
            {
                if (objService.PaidInSum.Amount > 0)
                    ClientSum.Amount = objService.PaidInSum.Amount;
            }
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

        /// <summary>
        /// Проверка вычета межбанковской комиссии при выплате перевода
        /// </summary>
        public override bool HasRecipientFeeOnDischarge
        {
            // For this provider, the interbank fee is always deducted when the transfer is paid
            // out.
            get { return true; }
        }

        public bool IsUse
        {
            get { return true; }
        }

        /// <summary>
        /// The amount is not fixed, so either side of a two-currency transfer may be entered and
        /// the other one computed on registration.
        /// </summary>
        public bool IsFixSumm
        {
            get { return false; }
        }
    }
}
