/*
 * Drives a wizard phase that registers an online remittance, or its payout or return, with an
 * external payment provider, and then lets the user accept, defer or abandon the result. The
 * constructor reads the activity's error-code list and cancel flag. The Register command starts a
 * BackgroundWorker whose DoWork calls RegisterRemittance, which picks the provider call by the
 * remittance's interface and by IsDischarge, and records the outcome in IsRequestSucceed and
 * SendingState. Those two values gate OnCanOkCommand, OnCanCloseCommand and IsCNREditable. OK or
 * Register later writes the activity's Success value and sets IsBtnOkPressed, which OnClose checks
 * before it either saves a changed remittance in a transaction or reports its RegisterError.
 */
namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Payment;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.Utils;
    using QUARATOR.External_System;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.BusinessFactory;
    using QUARATOR.ProviderService.DALDAVEL.Activities;
    using QUARATOR.Activity.Core;

    /// <summary>
    /// Регистрация перевода в системе платежного сервиса через RWS
    /// </summary>
    internal class RRegisterRemittanceInProviderViewModel : RBaseEditablePhaseViewModel
    {
        #region Fields

        /// <summary>
        /// Команда регистрации перевода
        /// </summary>
        private ICommand objRegisterCommand;

        /// <summary>
        /// Команда регистрации позже
        /// </summary>
        private ICommand objRegisterLaterCommand;

        /// <summary>
        /// Нужно ли блокировать на текущей стадии кнопку отмены
        /// </summary>
        private bool bIsCancelActive;

        /// <summary>
        /// Provider error codes taken from the activity's caret-separated ErrorList; stays null
        /// when that list is absent or empty.
        /// </summary>
        private string[] objErrorCodes;
        /// <summary>
        /// Zero means the point of service has not been resolved yet; the PointOfServiceID getter
        /// retries the lookup while it stays zero.
        /// </summary>
        private decimal nPointOfServiceID = 0;
        private IMessageBoxService objMessageBoxService;
        /// <summary>
        /// Set by OK and by Register later, so OnClose knows the user left deliberately and must
        /// not replace the script errors with the remittance's RegisterError.
        /// </summary>
        private bool bBtnOkPressed = false;
        /// <summary>
        /// Cache for Service, resolved once from the remittance type.
        /// </summary>
        private RAnyService service;
        private string sProviderName;
        private bool bIsAdministrationMode;
        /// <summary>
        /// True only after a provider call returned without an exception; it drives the OK, close
        /// and CNR-editing rules.
        /// </summary>
        private bool bIsRequestSucceed;
        private bool bIsCanRegisterLater;
        /// <summary>
        /// Cache for Remittance, loaded from the first operation document on first access.
        /// </summary>
        private RBaseOnlineRemittance objRemittance;
        /// <summary>
        /// Last registration outcome text: a success message or the error text from the provider
        /// call.
        /// </summary>
        private string sSendingState;
        /// <summary>
        /// Created lazily by BackgroundCalculateWorker; OnClose detaches its handlers when it
        /// exists.
        /// </summary>
        private BackgroundWorker objBackgroundRegisterWorker;

        #endregion

        #region RRegisterRemittanceInProviderViewModel

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="activity">Активити</param>
        public RRegisterRemittanceInProviderViewModel(IActivity activity)
            : base(activity)
        {
            // Both flags start false, so OK stays disabled and closing without saving depends only
            // on IsDischarge and IsCancelActive until a registration attempt runs.
            this.IsBtnOkPressed = false;
            this.IsRequestSucceed = false;
            // The base class stores the activity; this phase only works with the registration
            // activity type, which supplies ErrorList, CancelActive and Success.
            RRegisterRemittanceInProviderActivity newActivity = (RRegisterRemittanceInProviderActivity)this.Activity;
            if (newActivity.ErrorList != null && !string.IsNullOrEmpty(newActivity.ErrorList.Value))
            {
                // Example: an ErrorList value of "E1^E2" gives ErrorCodes ["E1", "E2"], which are
                // later passed to the provider calls and matched against registration errors.
                this.ErrorCodes = newActivity.ErrorList.Value.Split('^');
            }
            if (newActivity.CancelActive != null)
            {
                // IsCancelActive becomes true when CancelActive exists and its Value is nonzero or
                // null; a Value of zero, or a missing CancelActive, leaves it false.
                if (newActivity.CancelActive.Value != 0 || newActivity.CancelActive.Value == null)
                {
                    this.IsCancelActive = true;
                }
            }
        }

        #endregion

        #region RViewModelPresentation

        /// <summary>
        /// Возможность закрытия без сохранения
        /// </summary>
        protected override bool OnCanCloseCommand()
        {
            // Closing without saving is allowed for an unregistered payout or return regardless of
            // the cancel flag.
            if (this.IsDischarge && !this.IsRequestSucceed)
            {
                return true;
            }
            // For other operations, closing without saving needs both an unfinished registration
            // and an activity that enabled cancelling.
            if (!this.IsRequestSucceed && this.IsCancelActive)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Применение состояния View к созданному объекту
        /// </summary>
        protected override void OnClose()
        {
            // The error branch runs only when the user did not press OK or Register later, the
            // operation is not a payout or return, and the remittance holds a registration error;
            // the script errors are then replaced by that single error.
            if (!this.IsBtnOkPressed && !this.IsDischarge && !string.IsNullOrEmpty(this.Remittance.RegisterError))
            {
                this.ScriptState.ErrorCollection.Clear();
                this.ScriptState.AddError(this.Remittance.RegisterError, this.Remittance.RegisterErrorParameters);
            }
            else
            {
                // Saving is skipped when the remittance reports no changes.
                if (this.Remittance.Changed)
                {
                    // Сохранение объекта
                    using (IRSaveProvider objSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        try
                        {
                            // User validation is switched off before saving, so this save does not
                            // stop on interactive validation.
                            this.Remittance.NeedUserValidate = false;
                            objSaveProvider.BeginTransaction(this.ScriptState);
                            this.Remittance.Save(objSaveProvider);
                            objSaveProvider.Commit();
                        }
                        catch (Exception exc)
                        {
                            RErrorCollection objErrors = new RErrorCollection(exc);
                            // Rollback only runs when BeginTransaction actually opened a
                            // transaction, because the exception may come from BeginTransaction
                            // itself.
                            if (objSaveProvider.IsTransactionActive)
                            {
                                objSaveProvider.Rollback();
                            }
                            this.ShowErrors(objErrors);
                            // Returning here skips detaching the worker handlers and base.OnClose,
                            // so the phase stays open after a failed save.
                            return;
                        }
                    }
                }

                if (this.objBackgroundRegisterWorker != null)
                {
                    // Detaching the handlers that BackgroundCalculateWorker attached stops the
                    // worker from calling back into this view model after it closes.
                    this.objBackgroundRegisterWorker.DoWork -= this.BackgroundCalculateWorker_Register;
                    this.objBackgroundRegisterWorker.RunWorkerCompleted -= this.BackgroundCalculateWorker_WorkCompleted;
                }
            }

            base.OnClose();
        }

        /// <summary>
        /// Команда регистрации
        /// </summary>
        public ICommand RegisterCommand
        {
            get
            {
                if (this.objRegisterCommand == null)
                {
                    // Created on first access and reused, so the view always binds to the same
                    // command instance.
                    this.objRegisterCommand = new RDelegateCommand(this.btnRegister_Click);
                }

                return this.objRegisterCommand;
            }
        }

        /// <summary>
        /// Команда регистрации позже
        /// </summary>
        public ICommand RegisterLaterCommand
        {
            get
            {
                if (this.objRegisterLaterCommand == null)
                {
                    // Same lazy creation as RegisterCommand; the handler ends the activity with
                    // Success set to 0.
                    this.objRegisterLaterCommand = new RDelegateCommand(this.btnRegisterLater_Click);
                }
                return this.objRegisterLaterCommand;
            }
        }

        /// <summary>
        /// Нужно ли блокировать на текущей стадии кнопку отмены
        /// </summary>
        private bool IsCancelActive
        {
            get
            {
                return this.bIsCancelActive;
            }

            set
            {
                // Raises a change notification even though the property is private.
                this.bIsCancelActive = value;
                this.RaisePropertyChanged("IsCancelActive");
            }
        }

        /// <summary>
        /// Коды ошибок
        /// </summary>
        private string[] ErrorCodes
        {
            get
            {
                return this.objErrorCodes;
            }

            set
            {
                // Plain storage with no notification, because the codes are set once in the
                // constructor.
                this.objErrorCodes = value;
            }
        }

        /// <summary>
        /// Код пункта обслуживания
        /// </summary>
        public decimal PointOfServiceID
        {
            get
            {
                // Zero triggers the lookup; if no point of service is found the value stays zero
                // and the lookup runs again on the next read.
                if (this.nPointOfServiceID == 0)
                {
                    RPointOfService objPointOfService = null;
                    // The remittance is cast to RServerMigomRemittance to reach its provider
                    // service, payer and recipient.
                    RAnyService objProviderService = (this.Remittance as RServerMigomRemittance).ProviderService;
                    if (objProviderService != null)
                    {
                        // A payout or return uses the recipient's point of service; otherwise the
                        // payer's is used. Both are looked up together with the provider's
                        // external-system entry.
                        if (this.IsDischarge)
                        {
                            objPointOfService = RPointOfService.GetPointOfService((this.Remittance as RServerMigomRemittance).Recipient.PointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(objProviderService.ProviderSysName));
                        }
                        else
                        {
                            objPointOfService = RPointOfService.GetPointOfService((this.Remittance as RServerMigomRemittance).Payer.PointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(objProviderService.ProviderSysName));
                        }

                        if (objPointOfService != null)
                        {
                            this.nPointOfServiceID = objPointOfService.ID;
                        }
                    }
                }

                return this.nPointOfServiceID;
            }

            set
            {
                // Setting a nonzero value bypasses the lookup; setting zero makes the next read
                // look it up again.
                this.nPointOfServiceID = value;
            }
        }

        /// <summary>
        /// Заголовок страницы
        /// </summary>
        public string Caption
        {
            get
            {
                // The page title is the name of the provider service resolved for this remittance
                // type.
                return this.Service.Name;
            }
        }

        /// <summary>
        /// Заголовок поля CNR
        /// </summary>
        public string CaptionCNR
        {
            get
            {
                // Type IDs 628, 626, 694, 695, 708, 712, 1150 and 1151 label the field as a
                // control number; these are the same groups that ExternalNumber reads from.
                if (this.Remittance.TypeID == 628 || this.Remittance.TypeID == 626 || this.Remittance.TypeID == 694 || this.Remittance.TypeID == 695 || this.Remittance.TypeID == 708 || this.Remittance.TypeID == 712 || this.Remittance.TypeID == 1150 || this.Remittance.TypeID == 1151)
                {
                    return "КНП перевода:";
                }
                // The second group of type IDs labels the field as the unique transfer ID; any
                // other type gets an empty caption.
                if (this.Remittance.TypeID == 631 || this.Remittance.TypeID == 630 || this.Remittance.TypeID == 674 || this.Remittance.TypeID == 673 || this.Remittance.TypeID == 678 || this.Remittance.TypeID == 679 || this.Remittance.TypeID == 740 || this.Remittance.TypeID == 742 || this.Remittance.TypeID == 749)
                {
                    return "Уникальный ИД перевода:";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Контрольный номер
        /// </summary>
        public string ExternalNumber
        {
            get
            {
                // The first group shows the remittance's ExternalNumber, the second group its
                // ExternalId, and any other type shows an empty string.
                if (this.Remittance.TypeID == 628 || this.Remittance.TypeID == 626 || this.Remittance.TypeID == 694 || this.Remittance.TypeID == 695 || this.Remittance.TypeID == 708 || this.Remittance.TypeID == 712 || this.Remittance.TypeID == 1150 || this.Remittance.TypeID == 1151)
                {
                    return this.Remittance.ExternalNumber;
                }
                else if (this.Remittance.TypeID == 630 || this.Remittance.TypeID == 631 || this.Remittance.TypeID == 674 || this.Remittance.TypeID == 673 || this.Remittance.TypeID == 678 || this.Remittance.TypeID == 679 || this.Remittance.TypeID == 740 || this.Remittance.TypeID == 742 || this.Remittance.TypeID == 749)
                {
                    return this.Remittance.ExternalId;
                }

                return string.Empty;
            }

            set
            {
                // Writes go to ExternalNumber only for type 628 and to ExternalId only for the
                // types listed below; a value set for any other type is dropped without notice.
                if (this.Remittance.TypeID == 628)
                {
                    this.Remittance.ExternalNumber = value;
                }
                else if (this.Remittance.TypeID == 631 || this.Remittance.TypeID == 674 || this.Remittance.TypeID == 678 || this.Remittance.TypeID == 679 || this.Remittance.TypeID == 740 || this.Remittance.TypeID == 742)
                {
                    this.Remittance.ExternalId = value;
                }
            }
        }

        /// <summary>
        /// Свойство IMessageBoxService
        /// </summary>
        private IMessageBoxService MessageBoxService
        {
            get
            {
                // Resolved on first use; if resolution throws, the field stays null and the next
                // access tries again.
                if (this.objMessageBoxService == null)
                {
                    try
                    {
                        this.objMessageBoxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                    }
                    catch (ResolutionFailedException exc)
                    {
                        // A resolution failure is reported as error U0001 with the missing type
                        // name, and the activity is terminated.
                        this.ScriptState.AddError("U0001", exc.RequestedTypeName);
                        this.Activity.Terminate();
                    }
                }

                return this.objMessageBoxService;
            }
        }

        /// <summary>
        /// Признак того, что была нажата кнопка ОК
        /// </summary>
        private bool IsBtnOkPressed
        {
            get
            {
                return this.bBtnOkPressed;
            }

            set
            {
                this.bBtnOkPressed = value;
            }
        }

        /// <summary>
        /// Является ли операция выплатой или возвратом
        /// </summary>
        private bool IsDischarge
        {
            get
            {
                // Exactly three service IDs count as a payout or return; every other service is
                // treated as sending a new transfer.
                if (this.Service.ServiceId == "transfer-pay" || this.Service.ServiceId == "ServiceLegalPaymentReturn" || this.Service.ServiceId == "FreePaymentReturn")
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Сервис
        /// </summary>
        public RAnyService Service
        {
            get
            {
                if (this.service == null)
                {
                    // Resolved from the remittance TypeID, so reading Service first loads
                    // Remittance.
                    this.service = RAnyService.GetProviderServiceByMeta(this.Remittance.TypeID);
                }

                return this.service;
            }
        }

        /// <summary>
        /// Название поставщика услуг
        /// </summary>
        public string ProviderName
        {
            get
            {
                return this.sProviderName;
            }
            set
            {
                this.sProviderName = value;
                this.RaisePropertyChanged("ProviderName");
            }
        }

        /// <summary>
        /// Режим администрирования
        /// </summary>
        public bool IsAdministrationMode
        {
            get
            {
                return this.bIsAdministrationMode;
            }
            set
            {
                this.bIsAdministrationMode = value;
                this.RaisePropertyChanged("IsAdministrationMode");
            }
        }

        /// <summary>
        /// Был ли выполнен запрос к сервису
        /// </summary>
        public bool IsRequestSucceed
        {
            get
            {
                return this.bIsRequestSucceed;
            }
            set
            {
                this.bIsRequestSucceed = value;
                this.RaisePropertyChanged("IsRequestSucceed");
            }
        }

        /// <summary>
        /// Можно ли отложить регистрацию
        /// </summary>
        public bool IsCanRegisterLater
        {
            get
            {
                return this.bIsCanRegisterLater;
            }
            set
            {
                this.bIsCanRegisterLater = value;
                this.RaisePropertyChanged("IsCanRegisterLater");
            }
        }

        /// <summary>
        /// Доступность поля CNR
        /// </summary>
        public bool IsCNREditable
        {
            get
            {
                // CNR is editable only in administration mode, before a successful registration,
                // for a non-payout operation, and never for types 694 and 695.
                if (!this.IsDischarge && !this.IsRequestSucceed && this.IsAdministrationMode && this.Remittance.TypeID != 694 && this.Remittance.TypeID != 695)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Цвет сообщения о статусе регистрации
        /// </summary>
        public System.Windows.Media.Brush HandlingMessageColor
        {
            get
            {
                if (this.IsRequestSucceed)
                {
                    // Green after a successful registration, red otherwise, including before any
                    // attempt.
                    return System.Windows.Media.Brushes.Green;
                }

                return System.Windows.Media.Brushes.Red;
            }
        }

        /// <summary>
        /// Перевод
        /// </summary>
        public RBaseOnlineRemittance Remittance
        {
            get
            {
                if (this.objRemittance == null)
                {
                    // Primary object types 200 and 628 are both loaded as type 628. Example: a
                    // document with primary type 200 yields GetObject(id, 628). Any other type is
                    // loaded with its own type ID.
                    if (this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID == 200 || this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID == 628)
                    {
                        this.objRemittance = RBusinessObjectFactory.Current.GetObject(((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID, 628) as RBaseOnlineRemittance;
                    }
                    else
                    {
                        this.objRemittance = (RBusinessObjectFactory.Current.GetObject(((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID, this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID) as RBaseOnlineRemittance);
                    }
                }
                return this.objRemittance;
            }
        }

        /// <summary>
        /// Статус сообщения о регистрации
        /// </summary>
        public string SendingState
        {
            get
            {
                return this.sSendingState;
            }

            set
            {
                this.sSendingState = value;
                this.RaisePropertyChanged("SendingState");
                // HandlingMessageColor and IsCNREditable depend on IsRequestSucceed. Every success
                // path sets IsRequestSucceed before SendingState, so these notifications refresh
                // both derived properties with the final state.
                this.RaisePropertyChanged("HandlingMessageColor");
                this.RaisePropertyChanged("IsCNREditable");
            }
        }

        /// <summary>
        /// Свойство для обеспеченния многопоточной обработки
        /// </summary>
        private BackgroundWorker BackgroundCalculateWorker
        {
            get
            {
                if (this.objBackgroundRegisterWorker == null)
                {
                    // Created once, with both handlers attached here; cancellation is off, so a
                    // started registration always runs to completion.
                    this.objBackgroundRegisterWorker = new BackgroundWorker();
                    this.objBackgroundRegisterWorker.DoWork += this.BackgroundCalculateWorker_Register;
                    this.objBackgroundRegisterWorker.RunWorkerCompleted += this.BackgroundCalculateWorker_WorkCompleted;
                    this.objBackgroundRegisterWorker.WorkerSupportsCancellation = false;
                }

                return this.objBackgroundRegisterWorker;
            }
        }

        /// <summary>
        /// Регистрация перевода в фоновом потоке
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Параметры события</param>
        private void BackgroundCalculateWorker_Register(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; IsLongAction stays true until RunWorkerCompleted resets
            // it.
            this.IsLongAction = true;
            this.RegisterRemittance();
        }

        /// <summary>
        /// Возникает при выполнении работы
        /// </summary>
        /// <param name="sender">Источник</param>
        /// <param name="e">аргументы</param>
        private void BackgroundCalculateWorker_WorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Raised after DoWork returns, whether the registration succeeded or failed.
            this.IsLongAction = false;
        }

        /// <summary>
        /// Возможность выполнения команды OkCommand
        /// </summary>
        /// <returns>возможность сохранения</returns>
        protected override bool OnCanOkCommand()
        {
            // OK is available after a successful registration, or in administration mode for a
            // non-payout operation once an attempt has produced a status message, so an admin can
            // continue after a failed registration.
            if (this.IsRequestSucceed || (this.IsAdministrationMode && !this.IsDischarge && !string.IsNullOrEmpty(this.SendingState)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Обработка нажатия Регистирировать
        /// </summary>
        private void btnRegister_Click()
        {
            // The IsBusy check stops a second registration from starting while one is still
            // running; BackgroundWorker.RunWorkerAsync throws when the worker is already busy.
            if (!this.BackgroundCalculateWorker.IsBusy)
            {
                try
                {
                    this.BackgroundCalculateWorker.RunWorkerAsync();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Регистрация перевода
        /// </summary>
        private void RegisterRemittance()
        {
            // Сохранение объекта
            using (IRSaveProvider objSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Sending a new transfer and paying out or returning one call different provider
                // methods; IsDischarge selects the branch.
                if (!this.IsDischarge)
                {
                    try
                    {
                        // Register later is hidden at the start of every attempt and only
                        // reappears when the error check below allows it.
                        this.IsCanRegisterLater = false;
                        // Remittances that are not unconditional-forwarding are treated as
                        // conditional-forwarding; only the conditional call receives the
                        // ErrorCodes list.
                        if (this.Remittance is IUnconditionalForwardingOnlineRemittance)
                        {
                            (this.Remittance as IUnconditionalForwardingOnlineRemittance).RegisterInProvider(objSaveProvider, this.ScriptState, 1);
                        }
                        else
                        {
                            (this.Remittance as IConditionalForwardingOnlineRemittance).RegisterInProvider(objSaveProvider, this.ScriptState, 1, this.ErrorCodes);
                        }
                    }
                    catch (Exception exc)
                    {
                        RErrorCollection objErrors = new RErrorCollection(exc);
                        this.SendingState = objErrors.Text;
                        // Deferring registration is offered only for types 631 and 740, and only
                        // when exactly one error came back. Example: with ErrorCodes ["E1", "E2"]
                        // and a single error coded "e2", the case-insensitive compare matches and
                        // IsCanRegisterLater becomes true.
                        if (this.Remittance.TypeID == 631 || this.Remittance.TypeID == 740)
                        {
                            if (this.ErrorCodes != null && objErrors.Count() == 1)
                            {
                                foreach (IError objError in objErrors)
                                {
                                    foreach (string sErrorCode in this.ErrorCodes)
                                    {
                                        if (String.Compare(objError.Code, sErrorCode, true) == 0)
                                        {
                                            this.IsCanRegisterLater = true;
                                            // This break only leaves the inner loop over the
                                            // configured codes.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // On failure the method returns before the success state is set, so
                        // IsRequestSucceed keeps its earlier value.
                        this.ShowErrors(objErrors);
                        return;
                    }
                    // Notifies ExternalNumber because the provider registration may have filled in
                    // the remittance's external number or ID.
                    this.RaisePropertyChanged("ExternalNumber");
                    this.IsRequestSucceed = true;
                    this.SendingState = "Успешно зарегистрирован";
                }
                else
                {
                    try
                    {
                        // Three payout paths: an unconditional-forwarding remittance; a
                        // conditional one with no linked remittance, treated as a payout; or a
                        // conditional one with a linked remittance, registered as a return. Each
                        // uses the lazily resolved PointOfServiceID.
                        if (this.Remittance is IUnconditionalForwardingOnlineRemittance)
                        {
                            (this.Remittance as IUnconditionalForwardingOnlineRemittance).RegisterDischargeInProvider(objSaveProvider, this.ScriptState, this.PointOfServiceID);
                            this.IsRequestSucceed = true;
                            this.SendingState = "Выплата успешно зарегистрирована";
                        }
                        else if ((this.Remittance as RBaseRemittance).LinkedRemittance == null)
                        {
                            (this.Remittance as IConditionalForwardingOnlineRemittance).RegisterDischargeInProvider(objSaveProvider, this.ScriptState, this.PointOfServiceID, this.ErrorCodes);
                            this.IsRequestSucceed = true;
                            this.SendingState = "Выплата успешно зарегистрирована";
                        }
                        else
                        {
                            (this.Remittance as IConditionalForwardingOnlineRemittance).RegisterDischargeReturnedRemittanceInProvider(objSaveProvider, this.ScriptState, this.PointOfServiceID, this.ErrorCodes, 1);
                            this.IsRequestSucceed = true;
                            this.SendingState = "Возврат успешно зарегистрирован";
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failed payout or return only records and shows the errors; Register
                        // later is not offered on this path.
                        RErrorCollection objErrors = new RErrorCollection(exc);
                        this.SendingState = objErrors.Text;
                        this.ShowErrors(objErrors);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Регистрация позже
        /// </summary>
        private void btnRegisterLater_Click()
        {
            ((RRegisterRemittanceInProviderActivity)this.Activity).Success.Value = 0;
            // Clearing the errors and setting IsBtnOkPressed before Terminate stops OnClose from
            // adding RegisterError back, so deferring does not end the script with an error.
            this.ScriptState.ErrorCollection.Clear();
            this.IsBtnOkPressed = true;
            this.Activity.Terminate();
        }

        /// <summary>
        /// Осуществляет сохранение объекта. Вызывает событие OkCommand
        /// </summary>
        protected override void OnOkCommand()
        {
            // After a failed attempt, OK asks for confirmation and shows the error text; answering
            // No keeps the phase open. After a success, or when nothing was attempted, no question
            // is asked.
            if (!this.IsRequestSucceed && !string.IsNullOrEmpty(this.SendingState) && this.MessageBoxService.Show("При регистрации возникла ошибка: " + this.SendingState + ". Вы уверены, что хотите продолжить?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Warning) == MessageBoxServiceResult.No)
            {
                return;
            }
            ((RRegisterRemittanceInProviderActivity)this.Activity).Success.Value = 1;
            // The flag is set before base.OnOkCommand, which may close the phase, so OnClose takes
            // the save path instead of the error path.
            this.IsBtnOkPressed = true;
            base.OnOkCommand();
        }

        /// <summary>
        /// Валидация
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();

            // Type 628 requires a control number in ExternalNumber; types 631, 740 and 674 require
            // ExternalId, each reported under code L1900.
            if (this.Remittance.TypeID == 628 && string.IsNullOrEmpty(this.Remittance.ExternalNumber))
            {
                this.SetError("L1900", "Не задан контрольный номер перевода");
            }

            if (this.Remittance.TypeID == 631 || this.Remittance.TypeID == 740)
            {
                if (string.IsNullOrEmpty(this.Remittance.ExternalId))
                {
                    this.SetError("L1900", "Укажите уникальный идентификатор перевода, присвоенный платежной системой");
                }
            }

            if (this.Remittance.TypeID == 674)
            {
                if (string.IsNullOrEmpty(this.Remittance.ExternalId))
                {
                    this.SetError("L1900", "Укажите уникальный идентификатор перевода, присвоенный платежной системой");
                }
            }
        }
        #endregion
    }
}
