namespace QUARATOR.Business.Payment
{
    using System;

    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Payment.Service;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core.OperationEngine;

    public class RNormeNoLegalPaymentRemittance : RBaseOnlineLegalPaymentRemittance, IConditionalForwardingOnlineRemittance
    {
        /// <summary>
        /// Инициализиует новый экземпляр класса <see cref="RNormeNoLegalPaymentRemittance"/>.
        /// </summary>
        public RNormeNoLegalPaymentRemittance()
        {
            this.Initialize();
        }

        /// <summary>
        /// Инициализиует новый экземпляр класса <see cref="RNormeNoLegalPaymentRemittance"/> заданными ID и типом перевода.
        /// </summary>
        /// <param name="p_nID">ID объекта.</param>
        /// <param name="p_sType">Тип перевода.</param>
        /// <remarks> Конструктор требуется для корректной работы фабрики бизнес-объектов. </remarks>
        public RNormeNoLegalPaymentRemittance(decimal p_nID, long p_nType)
            : base(p_nID, p_nType)
        {
            this.Initialize();
        }

        /// <summary>
        /// Инициализиует новый экземпляр класса <see cref="RNormeNoLegalPaymentRemittance"/>.
        /// </summary>
        /// <param name="p_objBankOperation">Банковская операция</param>
        /// <param name="p_objPayerPointOfService">Плательщик.</param>
        /// <param name="p_objRemitSumm">Сумма к оплате, включая комиссию банка плательщика.</param>
        /// <param name="p_objPayerFeeSumm">Комиссия банка-плательщика.</param>
        /// <param name="p_objUser">Создатель перевода.</param>
        /// <param name="p_objPhaseExecutingDepartment">Банковское подразделение, исполнившее операцию в соответствии с выполненной фазой.</param>
        /// <param name="p_objRecipientPointOfService">Получатель.</param>
        /// <param name="p_objTypicalKindOfPayment">Тип перевода.</param>
        /// <param name="p_dtDate">Дата создания перевода.</param>
        public RNormeNoLegalPaymentRemittance(
                IBankOperation p_objBankOperation, RPointOfService p_objPayerPointOfService, RSum p_objRemitSumm, RSum p_objPayerFeeSumm,
                RUser p_objUser, IDepartment p_objPhaseExecutingDepartment, RPointOfService p_objRecipientPointOfService,
                IStandardCollectionItem p_objTypicalKindOfPayment, long p_nTypeID, DateTime? p_dtDate)
            : base(p_objBankOperation, p_objPayerPointOfService, p_objRemitSumm, p_objPayerFeeSumm, p_objUser,
                p_objPhaseExecutingDepartment, p_objRecipientPointOfService, p_objTypicalKindOfPayment, p_dtDate)
        {
            base.TypeID = p_nTypeID;
        }

        private void Initialize()
        {
        }

        /// <summary>
        /// Регистрация перевода в провайдере и получения номера перевода (CNR)
        /// </summary>
        /// <remarks>
        /// В случае возникновения одного из тех статусов в ответе от NormeNo которые указаны в списке
        /// <paramref name="p_sUnknownRemittanceStateErrorList"/>, обработка перевода останавливаеться
        /// до определения состояния перевода в NormeNo. Об этом свидетельствует установленный признак
        /// <see cref="RBaseOnlineLegalPaymentRemittance.IsRegisterNotSuccess"/>.
        /// Для определения состояния перевода необходимо зарегистрировать перевод в NormeNo повторно,
        /// вызовом метода RegisterInProvider с параметром p_nActAtOnce=2.
        /// </remarks>
        /// <param name="p_objConnection">Соединение с базой данных.</param>
        /// <param name="p_objScriptState">Текущее состояние исполнения скрипта.</param>
        /// <param name="p_nActAtOnce">
        /// Если 0 - регистрация перевода в провайдере и получения CNR,
        /// иначе - актуализация параметров перевода в провайдере.
        /// </param>
        /// <param name="p_sUnknownRemittanceStateErrorList">Список кодов ошибки регистрации перевода в NormeNo,
        /// при которых обработка перевода, обязана остановится, до уточнении статуса перевода (выполнен ли он или нет).</param>
        public void RegisterInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal? p_nActAtOnce, string[] p_sUnknownRemittanceStateErrorList)
        {
            decimal? nActAtOnce = p_nActAtOnce;
            // A zero flag creates the payment at NormeNo; any other value, including null,
            // checks or repeats it.
            if (nActAtOnce == 0)
            {
                RNormeNoRegisterRemittanceInProviderService objService
                        = new RNormeNoRegisterRemittanceInProviderService(this, p_objScriptState);

                // Выполняем регистрацию перевода в провайдере.
                objService.Execute(p_objConnection);
                if (!string.IsNullOrEmpty(objService.Error))
                {
                    RegisterError = objService.Error;
                    RegisterErrorParameters = objService.ErrorParams;
                    throw new RGeneralException(objService.Error, objService.ErrorParams);
                }
                // The NormeNo transaction id becomes the external number and the session becomes
                // the external id; the authorization code is kept in Comment.
                this.ExternalNumber = objService.TRANSID;
                this.ExternalId = objService.SESSION;
                this.AdditionalInfo = objService.ADDI;
                this.Comment = objService.AUTHCODE;
            }
            else
            {
                // The service receives the current unknown-state flag and the error codes joined
                // with commas, for example {"1","2"} gives "1,2". A null list throws before the
                // service is built.
                RNormeNoActRemittanceInProviderService objService
                        = new RNormeNoActRemittanceInProviderService(
                                this, p_objScriptState, this.IsRegisterNotSuccess, string.Join(",", p_sUnknownRemittanceStateErrorList));

                // The connection is locked so the transaction is not shared with other threads
                // while the check runs.
                lock (p_objConnection)
                {
                    try
                    {
                        p_objConnection.BeginTransaction(p_objScriptState);
                        objService.Execute(p_objConnection);
                        // The transaction is always rolled back, after success as well, so nothing
                        // the service wrote inside it stays in the database.
                        p_objConnection.Rollback();
                    }
                    catch (Exception)
                    {
                        p_objConnection.Rollback();
                        throw;
                    }
                }

                // The flag is updated before the error check, so an unknown state stays recorded
                // even when the method then throws.
                this.IsRegisterNotSuccess = objService.UnknownStatusFlag == 0 ? false : true;
                if (!string.IsNullOrEmpty(objService.Error))
                {
                    RegisterError = objService.Error;
                    RegisterErrorParameters = objService.ErrorParams;
                    throw new RGeneralException(objService.Error, objService.ErrorParams);
                }
                this.ExternalNumber = objService.TRANSID;
                this.ExternalId = objService.SESSION;
                this.AdditionalInfo = objService.ADDI;
                this.Comment = objService.AUTHCODE;
            }
        }

        /// <summary>
        /// Выплата перевода в провайдере.
        /// </summary>
        /// <param name="p_objConnection">Соединение с базой данных.</param>
        /// <param name="p_objScriptState">Текущее состояние исполнения скрипта.</param>
        /// <param name="p_nPointOfServiceID">Пункт обслуживания банка, в котором производится исполнение перевода.</param>
        /// <param name="p_sUnknownRemittanceStateErrorList">Список кодов ошибки регистрации перевода в NormeNo,
        /// при которых обработка перевода, обязана остановится, до уточнении статуса перевода (выполнен ли он или нет).</param>
        public void RegisterDischargeInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList)
        {
            // NormeNo payments cannot be paid out; every call throws.
            throw new RGeneralException("Выплата платежа NormeNo не предусмотрена");
        }

        /// <summary>
        /// Поставить в признак необходимости проверки CНР.
        /// </summary>
        public bool IsRegisterNotSuccess
        {
            get
            {
                // The flag is stored in EXIS as 1 or 0; any other value reads as false.
                if (EXIS == 1)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                    EXIS = 1;
                else
                    EXIS = 0;
                // Any assignment raises the change notification, even when the value does not
                // change.
                NotifyPropertyChanged("IsRegisterNotSuccess");
            }
        }

        /// <summary>
        /// Спрашивает в процессинге, существует ли перевод с такими же экстернал-id, TRANSID, SESSION
        /// </summary>
        /// <param name="p_objConnection"></param>
        public void VerifyUnique(IRSaveProvider p_objConnection)
        {
            RProviderRemittanceVerifyUniqueService objService
                = new RProviderRemittanceVerifyUniqueService(this);
            objService.Execute(p_objConnection);
        }

        /// <summary>
        /// Возврат перевода в провайдере
        /// </summary>
        /// <param name="p_objConnection">Соединение с базой данных.</param>
        /// <param name="p_objScriptState">Текущее состояние исполнения скрипта.</param>
        /// <param name="p_sUnknownRemittanceStateErrorList">неизвестные коды ошибок</param>
        /// <param name="p_nPointOfServiceID">Пункт обслуживания банка.</param>        
        public void RegisterDischargeReturnedRemittanceInProvider(
            IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID, string[] p_sUnknownRemittanceStateErrorList, decimal? p_nActAtOnce)
        {
            // Returns are not supported for NormeNo; every call throws.
            throw new RGeneralException("Возврат платежа NormeNo не предусмотрен");
        }
    }
}
