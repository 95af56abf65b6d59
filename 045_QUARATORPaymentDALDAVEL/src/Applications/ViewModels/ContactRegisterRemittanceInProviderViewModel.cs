using System;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL.Business;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;
using System.Windows.Input;
using QUARATOR.Common;
using QUARATOR.Business.Payment;
using System.Windows.Media;
using QUARATOR.View.Core;
using System.Windows;
using QUARATOR.Core.TypeManager;
using QUARATOR.Unity.Core;
using QUARATOR.BankProduct.Global.Util;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления формы регистрации перевода в Contact Online.
    /// </summary>
    public class ContactRegisterRemittanceInProviderViewModel : RBaseEditablePhaseViewModel
    {
        #region Members

        /// <summary>
        /// ID подразделения, производящего выплату перевода
        /// </summary>
        private decimal m_nPointOfServiceID;

        /// <summary>
        /// Состояние отправки
        /// </summary>
        private string m_sSendingState;

        /// <summary>
        /// Имя провайдера отправки
        /// </summary>
        private string m_sProviderName;

        /// <summary>
        /// Булева переменная определяющая нажатие кнопки "Оформить" при регистрации
        /// </summary>
        private bool m_bBtnOkPressed;

        /// <summary>
        /// Флаг Режима Администратирования (в этом режиме скрывается некоторый функционал)
        /// </summary>
        private bool m_bIsAdministrationMode;

        /// <summary>
        /// Флаг успеха выполнения запроса регистрации (далее пользователю "запрещается" повторный запрос)
        /// </summary>
        private bool m_bIsRequestSucceed;

        /// <summary>
        /// Объект для обращения к процедуре провайдера регистрации перевода
        /// </summary>
        private RContactRegisterRemittanceInProviderService m_objServiceRegisterRemittance;

        /// <summary>
        /// Объект для обращения к процедуре провайдера выплаты перевода
        /// </summary>
        private RContactDischargeRemittanceInProviderService m_objServiceDischargeRemittance;

        /// <summary>
        /// Built lazily from the first operation document; see Remittance.
        /// </summary>
        private RContactRemittance m_objRemittance;

        protected IMessageBoxService m_objMessageBoxService;

        #endregion

        #region Constructor
        /// <summary>
        /// Конструктор
        /// </summary> 
        public ContactRegisterRemittanceInProviderViewModel(IActivity activity)
            : base(activity)
        {
            // PointOfServiceID is a nullable wrapper; -1 marks that no paying-out branch was
            // given, and it is passed as such to the discharge procedure.
            if (Activity != null && (Activity as ContactRegisterRemittanceInProviderActivity).PointOfServiceID != null && (Activity as ContactRegisterRemittanceInProviderActivity).PointOfServiceID.Value != null)
            {
                PointOfServiceID = (Activity as ContactRegisterRemittanceInProviderActivity).PointOfServiceID.Value.Value;
            }
            else
            {
                PointOfServiceID = -1;
            }


            ProviderName = "Contact";

            // Employees, administrators and CreatorQVC users get administration mode, which lets
            // OK proceed after a failed request and the control number be edited.
            var user = ScriptState.User as RUser; //Получаем объект текущего пользователя, под именем которого осуществляется сессия
            if (user.UserType == RUserType.User || user.UserType == RUserType.Administrator || user.UserType == RUserType.BaseCreator)
            {
                IsAdministrationMode = true;//Режим Администратирования (здесь админ. доступ - значит работнику банка можно вводить данные в том числе и в редактируемое поле "КНП")
            }
            else
            {
                IsAdministrationMode = false;//Режим простого работника-кассира (здесь админ. доступа нет)
            }

            IsBtnOkPressed = false;
            IsRequestSucceed = false;
        }

        #endregion


        #region Properties

        public decimal PointOfServiceID
        {
            get
            {
                return m_nPointOfServiceID;
            }
            set
            {
                m_nPointOfServiceID = value;
            }
        }

        public string Caption
        {
            get
            {
                // Type 631 is an outgoing transfer to register; 630 is a payout. Any other type
                // leaves the caption empty.
                if (this.Remittance.TypeID == 631)
                {
                    return "Регистрация перевода в платежной системе Contact";
                }
                else if (this.Remittance.TypeID == 630)
                {
                    return "Регистрация выплаты перевода в платежной системе Contact";
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Сервис вывода сообщения
        /// </summary>
        private IMessageBoxService MessageBoxService
        {
            get
            {
                // Resolved once; on failure the error is logged and the activity terminated, and
                // null is returned, so callers must not rely on a box being shown then.
                if (m_objMessageBoxService == null)
                {
                    try
                    {
                        m_objMessageBoxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                    }
                    catch (ResolutionFailedException ex)
                    {
                        ScriptState.AddError("U0001", ex.RequestedTypeName);
                        Activity.Terminate();

                    }
                }
                return m_objMessageBoxService;
            }
        }


        private Boolean IsBtnOkPressed
        {
            get { return m_bBtnOkPressed; }
            set{ m_bBtnOkPressed = value;}
        }

        /// <summary>
        /// Свойство, отображаемое имя провайдера
        /// </summary>
        public string ProviderName
        {
            get { return m_sProviderName; }
            set
            {
                m_sProviderName = value;
                RaisePropertyChanged("ProviderName");
            }
        }

        /// <summary>
        /// Флаг находится ли в Режиме Администратирования
        /// </summary>
        public bool IsAdministrationMode
        {
            get { return m_bIsAdministrationMode; }
            set 
            {
                m_bIsAdministrationMode = value;
                RaisePropertyChanged("IsAdministrationMode");
            }
        }

        /// <summary>
        /// Флаг успеха выполнения запроса регистрации перевода
        /// </summary>
        public bool IsRequestSucceed
        {
            get { return m_bIsRequestSucceed; }
            set
            {
                m_bIsRequestSucceed = value;
                RaisePropertyChanged("IsRequestSucceed");
            }
        }
        
        /// <summary>
        /// Если пользователь находится в Режиме Администратирования и запрос успешно не прошел, то разрешается редактирование поля КНП
        /// </summary>
        public bool IsCNREditable
        {
            get
            {
                // Only true once the register service has been created, i.e. after Register was
                // clicked for a 631 transfer, the request failed and the user is in administration
                // mode.
                if ((m_objServiceRegisterRemittance != null) && (!IsRequestSucceed) && (IsAdministrationMode))//если включен режим администратирования и данный запрос неуспешно завершился, то даем возможность редактировать поле КНП
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Сервис обращения к регистрации перевода в провайдере
        /// </summary>
        private RContactRegisterRemittanceInProviderService ServiceRegisterRemittance
        {
            get
            {
                if (m_objServiceRegisterRemittance == null)
                {
                    m_objServiceRegisterRemittance = new RContactRegisterRemittanceInProviderService(this.Remittance, ScriptState);
                    // Phase 1 is sent to the procedure as p_nPhase.
                    m_objServiceRegisterRemittance.NumberOfPhaseOfSend = 1;//выставляем признак первой фазы
                }

                return m_objServiceRegisterRemittance;
            }
        }

        /// <summary>
        /// Сервис обращения к выплате перевода в провайдере
        /// </summary>
        private RContactDischargeRemittanceInProviderService ServiceDischargeRemittance
        {
            get
            {
                if (m_objServiceDischargeRemittance == null)
                {
                    // The point of service is fixed when the service is first created; later
                    // changes to PointOfServiceID do not reach it.
                    m_objServiceDischargeRemittance = new RContactDischargeRemittanceInProviderService(this.Remittance, ScriptState, PointOfServiceID);
                }

                return m_objServiceDischargeRemittance;
            }
        }

        /// <summary>
        /// Цвет текста статуса - состояние проводимой операции
        /// </summary>
        public System.Windows.Media.Brush HandlingMessageColor
        {
            get
            {
                return IsRequestSucceed ? Brushes.Green : Brushes.Red;
            }
        }

        /// <summary>
        /// Провайдерный перевод из скрипта
        /// </summary>
        public RContactRemittance Remittance
        {
            get
            {
                if (m_objRemittance == null)
                {
                    // Only the first operation document is used. Any type other than 631 is
                    // treated as a payout (630).
                    if (ScriptState.OperationDocuments[0].PrimaryObjectTypeID == 631)
                    {
                        m_objRemittance = new RContactRemittance((ScriptState.OperationDocuments[0] as IDraftOperationDocument).PrimaryObjectID, 631);
                    }
                    else
                    {
                        m_objRemittance = new RContactRemittance((ScriptState.OperationDocuments[0] as IDraftOperationDocument).PrimaryObjectID, 630);
                    }
                }

                return m_objRemittance;
            }
        }

        /// <summary>
        /// Строка состояния отправки
        /// </summary>
        public string SendingState
        {
            get
            {
                return m_sSendingState;
            }
            set
            {
                // Color and editability depend on IsRequestSucceed, so they are refreshed whenever
                // the status text changes; IsRequestSucceed must be set before SendingState for
                // the view to pick it up.
                m_sSendingState = value;
                RaisePropertyChanged("SendingState");
                RaisePropertyChanged("HandlingMessageColor");
                RaisePropertyChanged("IsCNREditable");
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Осуществление вызова процедуры по отправке запроса
        /// </summary> 
        public ICommand RegisterCommand
        {
            get
            {
                // A new command object is returned on every read.
                return new RDelegateCommand(() => btnRegister_Click());
            }
        }
        #endregion

        #region Methods
        
        /// <summary>
        /// Определить возможность создавать документы
        /// </summary>
        /// <returns></returns>
        protected override Boolean OnCanOkCommand()
        {
            // OK stays disabled until the matching service was called at least once; after that it
            // opens on success, or on any outcome in administration mode.
            if (this.Remittance.TypeID == 631)
            {
                if (m_objServiceRegisterRemittance != null)//Если сервис вызывался - успех или нет не важно
                {
                    if (this.IsRequestSucceed || this.IsAdministrationMode)//можно создать документы регистрации перевода если успешно зарегистрирован запрос, или, если админ. режим (разрешающий ввод данных)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (m_objServiceDischargeRemittance != null)//Если сервис вызывался - успех или нет не важно
                {
                    if (this.IsRequestSucceed || this.IsAdministrationMode)//можно создать документы выплаты перевода, если успешно выплачен запрос, или, если админ. режим (разрешающий ввод данных)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Определить необходимость проверки данных на форме перед закрытием
        /// </summary>
        /// <returns></returns>
        protected override Boolean OnCanCloseCommand()
        {
            // Once OK is allowed, closing skips the check of form data.
            if (OnCanOkCommand()) 
            {
                return false;//проверка не нужна
            }
            return true;
        }

        /// <summary>
        /// Отправка запроса на регистрацию перевода
        /// </summary>
        private void btnRegister_Click()
        {
            try
            {
                // One pooled provider serves the whole request and is released by the using block.
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    if (this.Remittance.TypeID == 631)
                    {
                        //В момент вызова процедурой заполняются ErrorParams and Error
                        try
                        {
                            // An exception from the call itself shows errors and leaves
                            // IsRequestSucceed false; a procedure-reported failure comes back in
                            // Error instead.
                            ServiceRegisterRemittance.Execute(provider);
                        }
                        catch(System.Exception exception)
                        {
                            QUARATOR.Common.RErrorCollection errors = new RErrorCollection(exception);
                            this.ShowErrors(errors);
                            return;
                        }
                        if (!string.IsNullOrEmpty(ServiceRegisterRemittance.Error))
                        {
                            RError err = new RError(ServiceRegisterRemittance.Error, ServiceRegisterRemittance.ErrorParams);
                            SendingState = err.Text;
                        }
                        else 
                        {
                            // The control number returned by the provider is copied to the
                            // transfer only on success; it is saved later by OK.
                            Remittance.ExternalNumber = ServiceRegisterRemittance.CNR;
                            IsRequestSucceed = true;
                            SendingState = "Успешно зарегистрирован";
                        }
                    }
                    else//выплата перевода
                    {
                        //В момент вызова процедурой заполняются ErrorParams and Error
                        try
                        {
                            ServiceDischargeRemittance.Execute(provider);
                        }
                        catch (System.Exception exception)
                        {
                            QUARATOR.Common.RErrorCollection errors = new RErrorCollection(exception);
                            this.ShowErrors(errors);
                            return;
                        }
                        if (!string.IsNullOrEmpty(ServiceDischargeRemittance.Error))
                        {
                            RError err = new RError(ServiceDischargeRemittance.Error, ServiceDischargeRemittance.ErrorParams);
                            SendingState = err.Text;
                        }
                        else
                        {
                            // On payout success nothing is copied back to the transfer.
                            IsRequestSucceed = true;
                            SendingState = "Выплата успешно зарегистрирована";
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                QUARATOR.Common.RErrorCollection errors = new RErrorCollection(e);
                this.ShowErrors(errors);
            }
        }
        /// <summary>
        /// Отклик действия ОК с переносом данных на форму
        /// </summary>
        /// <returns></returns>
        protected override void OnOkCommand()
        {
            // A failed or never-sent request needs explicit confirmation; answering No leaves the
            // form open with nothing saved.
            if (IsRequestSucceed == false)//если запрос не прошел спрашиваем подтверждение менеджера на продолжение операции
            {
                if (MessageBoxService.Show("При регистрации возникла ошибка: " + this.SendingState + ". Вы уверены, что хотите продолжить?", "Внимание",
                    MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.No)
                {
                    return;
                }
            }

            // Only registrations (631) save the transfer here, so the control number from the
            // provider is persisted; payouts skip the save.
            if (this.Remittance.TypeID == 631)
            {
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        // Validation is turned off for this save, and a failed save is rolled back
                        // and stops OK.
                        Remittance.NeedUserValidate = false;
                        provider.BeginTransaction(ScriptState);
                        this.Remittance.Save(provider);
                        provider.Commit();
                    }
                    catch (System.Exception e)
                    {
                        QUARATOR.Common.RErrorCollection errors = new RErrorCollection(e);
                        if (provider.IsTransactionActive)
                            provider.Rollback();
                        this.ShowErrors(errors);
                        return;
                    }
                }
            }

            // Set just before base OK so OnClose can tell a close by OK from Cancel, Close or Esc.
            IsBtnOkPressed = true;//флаг того, что была нажата кнопка "ОК" и именно поэтому мы зашли в метод OnClose
            base.OnOkCommand();//вызываем действия для кнопки ОК
        }

        #endregion 


        #region Validate
        /// <summary>
        /// Выполнение серверной валидации
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();

            // The transfer must carry a control number before it can pass validation.
            if (String.IsNullOrEmpty(this.Remittance.ExternalNumber))
                SetError("L1900", "Не задан контрольный номер перевода");
        }
        #endregion

        #region OnClose
        /// <summary>
        /// Действия при закрытии формы
        /// </summary>
        protected override void OnClose()
        {
            if (IsBtnOkPressed == false)//если закрытие произошло НЕ по причине клика на "ОК" (Это, например, отрицательный ответ на вопрос "Вы уверены, что хотите продолжить?" или нажатие на кнопку "Закрыть" или "Крестик" или "ESC")
            {
                // Reading ServiceRegisterRemittance here creates the service if it was never
                // called, which marks IsCNREditable as reachable; its Error is then null and
                // nothing is added.
                if (!String.IsNullOrEmpty(ServiceRegisterRemittance.Error))
                {
                    // All script errors are cleared, not only this service's, so only the provider
                    // error remains for the script to see.
                    ScriptState.ErrorCollection.Clear();//Удаляем все ошибки, даже какие не относятся к вызванному сервису.

                    /*После того как мы удалили ошибки мы записали ту ошибку которая возникла в том случае 
                     * если не была нажата кнопка ОК или было выдано сообщение не будем продолжать (ответить "Нет") */
                    ScriptState.AddError(ServiceRegisterRemittance.Error,ServiceRegisterRemittance.ErrorParams);
                }
            }
            
            base.OnClose();//вызываем обработчик события Close
        }
        #endregion
    }

    /// <summary>
    /// Определяет процедуру вызываемую при удаленной отправке перевода в провайдера
    /// </summary>
    [RServiceName("CONTACTNG_ONLINE.ContactSendRemittance", AutoAddErrorParam=false)]
    internal class RContactRegisterRemittanceInProviderService : RExecServiceAdapter
    {

        private RBaseRemittance objRemittance;
        private IScriptState objSS;
        private string sCNR;
        private decimal m_NumberOfPhaseOfSend;
        private string sError;
        private string sErrorParams;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_objRemittance">Перевод</param>
        /// <param name="p_objSS">Контекст операции</param>
        public RContactRegisterRemittanceInProviderService(RBaseRemittance p_objRemittance, IScriptState p_objSS)
        {
            objRemittance = p_objRemittance;
            objSS = p_objSS;
        }

        /// <summary>
        /// Marked as non-service so it is not sent as a procedure parameter.
        /// </summary>
        [RNonServicePropertyAttribute]
        private RBaseRemittance Remittance
        {
            get 
            {
                return objRemittance;
            }
        }

        [RNonServicePropertyAttribute]
        private IScriptState ScriptState
        {
            get
            {
                return objSS;
            }
        }

        [RServicePropertyAttribute("p_nSEID")]
        private decimal RemittanceID
        {
            get
            {
                return Remittance.ID;
            }
        }
        [RServicePropertyAttribute("p_nOPID")]
        private decimal OperationID
        {
            get
            {
                return ScriptState.OPID;
            }
        }

        /// <summary>
        /// Sent and returned as p_sCNR, up to 128 characters; the procedure fills it with the
        /// control number.
        /// </summary>
        [RServicePropertyAttribute("p_sCNR", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.VarChar, Size = 128)]
        public string CNR
        {
            get
            {
                return sCNR;
            }
            private set {
                sCNR = value;            
            }            
        }

        [RServicePropertyAttribute("p_nPhase", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal NumberOfPhaseOfSend
        {
            get
            {
                return m_NumberOfPhaseOfSend;
            }
            set 
            {
                m_NumberOfPhaseOfSend = value;            
            }
        }


        /// <summary>
        /// A non-empty Error is the only sign of a procedure-reported failure; ErrorParams holds up
        /// to 4000 characters used to build the message text.
        /// </summary>
        [RServicePropertyAttribute("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size=100)]
        public string Error
        {
            get
            {
                return sError;
            }
            private set {
                sError = value;            
            }
        }

        [RServicePropertyAttribute("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4000)]
        public string ErrorParams
        {
            get
            {
                return sErrorParams;
            }
            private set {
                sErrorParams = value;            
            }
        }
    }

    /// <summary>
    /// Определяет процедуру вызываемую перед непосредственной выплатой перевода для отправки запроса в ПС
    /// </summary>
    [RServiceName("CONTACTNG_ONLINE.ContactDischargeRemittance", AutoAddErrorParam=false)]
    internal class RContactDischargeRemittanceInProviderService : RExecServiceAdapter
    {
        #region Fields

        /// <summary>
        /// Перевод
        /// </summary>
        private RBaseRemittance objRemittance;

        /// <summary>
        /// Рабочая среда
        /// </summary>
        private IScriptState objSS;

        /// <summary>
        /// Филиал выплаты
        /// </summary>
        private decimal nPointOfServiceID;

        /// <summary>
        /// Возвращаемая ошибка из процедуры Contact
        /// </summary>
        private string sError;

        /// <summary>
        /// Параметры ошибки для формирования сообщения внутреннего вида
        /// </summary>
        private string sErrorParams;
        #endregion


        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_objRemittance">Перевод</param>
        /// <param name="p_objSS">Контекст среды</param>
        public RContactDischargeRemittanceInProviderService(RBaseRemittance p_objRemittance, IScriptState p_objSS, decimal p_nPointOfServiceID)
        {
            objRemittance = p_objRemittance;
            objSS = p_objSS;
            nPointOfServiceID = p_nPointOfServiceID;
        }
        #endregion

        #region Properties
        [RNonServicePropertyAttribute]
        private RBaseRemittance Remittance
        {
            get
            {
                return objRemittance;
            }
        }

        [RNonServicePropertyAttribute]
        private IScriptState ScriptState
        {
            get
            {
                return objSS;
            }
        }

        [RServicePropertyAttribute("p_nSEID")]
        private decimal RemittanceID
        {
            get
            {
                return Remittance.ID;
            }
        }

        [RServicePropertyAttribute("p_nEMID")]
        private decimal EmployerID
        {
            get
            {
                return ScriptState.EMID;
            }
        }

        [RServicePropertyAttribute("p_nOPID")]
        private decimal OperationID
        {
            get
            {
                return ScriptState.OPID;
            }
        }

        /// <summary>
        /// The paying-out branch as given to the view model, -1 when the activity had none.
        /// </summary>
        [RServicePropertyAttribute("p_nOBID")]
        private decimal PointOfServiceID
        {
            get
            {
                return nPointOfServiceID;
            }
        }

        /// <summary>
        /// Same error contract as the register service: an empty Error means the payout was
        /// accepted.
        /// </summary>
        [RServicePropertyAttribute("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size=100)]
        public string Error
        {
            get
            {
                return sError;
            }
            private set {
                sError = value;            
            }
        }

        [RServicePropertyAttribute("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4000)]
        public string ErrorParams
        {
            get
            {
                return sErrorParams;
            }
            private set {
                sErrorParams = value;            
            }
        }
        #endregion
    }
}
