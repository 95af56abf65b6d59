using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Payment;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Address;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary> Модель представления для окна подтверждения участия клиента в операции </summary> 
    public class ConfirmClientParticipationInOperationViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Индикатор 'Успешного' старта этапа
        /// </summary>
        private bool isOkStarting = true;

        /// <summary>
        /// Клиент
        /// </summary>
        private RClient client;

        /// <summary>
        /// Информационное уведомление
        /// </summary>
        private RTypicalNotification typicalNotification;

        /// <summary>
        /// Операционный документ
        /// </summary>
        private decimal operationDocumnentID;

        /// <summary>
        /// Исходный документ
        /// </summary>
        private RClientSourceDoc sourceDocument;

        /// <summary>
        ///  Список контактной информации для доставки уведомления
        /// </summary>
        private List<RContactInfo> contactInfoCollection;

        /// <summary>
        /// Выбранная контактная информация для доставки уведомления
        /// </summary>
        private RContactInfo selectedContactInfo;

        /// <summary>
        /// Сервис сообщений
        /// </summary>
        private IMessageBoxService messageboxService;

        /// <summary>
        /// Типовая операция доставки уведомления
        /// </summary>
        private ITypicalOperation typicalOperationForNotificationDelivery;

        /// <summary>
        /// Типовая операция ввода кода подтверждения
        /// </summary>
        private ITypicalOperation typicalOperationForNotificationConfirm;

        /// <summary>
        /// Код подтверждения
        /// </summary>
        private string confirmationCode;

        /// <summary>
        /// Правило формирования кода подтверждения
        /// </summary>
        private string confirmationCodeCreationRule;

        /// <summary>
        /// Операция для доставки уведомления
        /// </summary>
        private IActivity currentRunActivity;

        /// <summary>
        /// Текст для пользователя о статусе доставки уведомления или ожидания ввода кода
        /// </summary>
        private string notificationSendingStatus;

        /// <summary>
        /// Маска для контактной информации
        /// </summary>
        private string maskForContactInfo;

        /// <summary>
        /// Режим работы запущенной операции
        /// </summary>
        private OperationWorkModes operationMode;

        /// <summary>
        /// Максимальное количество попыток ошибочного ввода кода подтверждения
        /// </summary>
        private int numberOfWrongAttempts;

        /// <summary>
        /// Количество совершенных попыток ввода кода подтверждения
        /// </summary>
        private int attemptsNumber;

        /// <summary>
        /// Максимально - допустимое время для ввода кода
        /// </summary>
        private TimeSpan allowableTimeInterval;

        /// <summary>
        /// Таймер для контроля времени ввода кода подтверждения
        /// </summary>
        private System.Threading.Timer confirmationTimer;

        /// <summary>
        /// Время запуска записи кода подтверждения
        /// </summary>
        private DateTime? startConfirmationTime;

        /// <summary>
        /// Время завершения записи кода подтверждения
        /// </summary>
        private DateTime? mustFinishConfirmationTime;

        /// <summary>
        /// Остаток оставшийся до истечения времени ввода кода подтверждения
        /// </summary>
        private TimeSpan? leftConfirmationTime;

        /// <summary>
        /// Ноль - временной интервал
        /// </summary>
        private TimeSpan zeroTimeSpan = new TimeSpan(0, 0, 0);

        /// <summary>
        /// Признак того, что время для ввода кода подтверждения истекло
        /// </summary>
        private bool confirmationTimeIsUp;

        /// <summary>
        /// Признак того, что код подтверждения был введен верно
        /// </summary>
        private bool confirmationIsOk;

        /// <summary>
        /// Причина ошибки подтверждения 0/NULL - нет ошибки (успешное завершение), 1 -отмена операции пользователем, 2 -  неверное подтверждение, 3 - количество попыток исчерпано, 4 - время подтверждения истекло
        /// </summary>
        private decimal confirmationErrorReason;

        /// <summary>
        /// Режим подтверждения I21
        /// </summary>
        private bool useI21;

        /// <summary>
        /// Вид работы модели представления окна для подтверждения операции клиентом
        /// </summary>
        private enum OperationWorkModes
        {
            /// <summary>
            /// Отправка уведомления
            /// </summary>
            SendNotification = 1,

            /// <summary>
            /// Ожидание ввода кода подтверждения
            /// </summary>
            WaitConfirmation = 2,

            /// <summary>
            /// Нет работы
            /// </summary>
            None = 0
        }

        /// <summary> Конструктор класса </summary>
        /// <param name="activity">Активность для которой создается модель представления</param>
        /// <exception cref="RGeneralException">Ошибки запуска этапа</exception>
        public ConfirmClientParticipationInOperationViewModel(IActivity activity) : base(activity)
        {
            try
            {
                try
                {
                    messageboxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                catch (ResolutionFailedException e)
                {
                    throw new RGeneralException("U0001", e.RequestedTypeName);
                }

                decimal? opcfID = ((ConfirmClientParticipationInOperationActivity)Activity).ContactInfoID.Value;
                // The value -1 in the contact parameter is not a contact ID. It switches on I21
                // mode, in which the only delivery address offered is the client's special SMS
                // address.
                useI21 = (opcfID.HasValue && (opcfID.Value == -1));

                decimal? clientID = ((ConfirmClientParticipationInOperationActivity)Activity).ClientID.Value;
                if (!((clientID.HasValue) && (clientID.Value > 0)))
                {
                    throw new RGeneralException("Не задан параметр 'ИДКлиента'");
                }

                decimal? typicalNotificationFormID = ((ConfirmClientParticipationInOperationActivity)Activity).TypicalNotificationFormID.Value;
                if (!((typicalNotificationFormID.HasValue) && (typicalNotificationFormID.Value > 0)))
                {
                    throw new RGeneralException("Не задан параметр 'ИДТипаИнформационногоУведомления'");
                }

                decimal? typicalNotificationChannelID = ((ConfirmClientParticipationInOperationActivity)Activity).TypicalNotificationChannelID.Value;
                if (!((typicalNotificationChannelID.HasValue) && (typicalNotificationChannelID.Value > 0)))
                {
                    throw new RGeneralException("Не задан параметр 'КаналДоставкиУведомления'");
                }

                decimal? operationDocumnentID = ((ConfirmClientParticipationInOperationActivity)Activity).OperationDocumentID.Value;
                if (!((operationDocumnentID.HasValue) && (operationDocumnentID.Value > 0)))
                {
                    throw new RGeneralException("Не задан параметр 'ИДОперационногоДокумента'");
                }

                // Количество попыток может быть не задано
                decimal? mowa = ((ConfirmClientParticipationInOperationActivity)Activity).NumberOfWrongAttempts.Value;
                // A missing, zero or negative limit falls back to 3 attempts. The cast drops any
                // fraction, so 2.7 becomes 2.
                NumberOfWrongAttempts = (!((mowa.HasValue) && (mowa.Value > 0))) ? 3 : (int)mowa.Value;

                // Временной интервал предоставляемого клиенту времени на ввод кода может быть тоже не задан
                decimal? allowableTimeInterval = ((ConfirmClientParticipationInOperationActivity)Activity).AllowableTimeInterval.Value;
                // A missing or non-positive interval falls back to 60 seconds.
                allowableTimeInterval = ((allowableTimeInterval.HasValue) && (allowableTimeInterval > 0)) ? allowableTimeInterval.Value : 60;
                // The value is read as whole seconds, so 90 gives a limit of 1 minute 30 seconds.
                // The int cast drops any fraction.
                AllowableTimeInterval = new TimeSpan(0, 0, (int)allowableTimeInterval.Value);

                // Attempts are counted only for notifications that were actually delivered,
                // starting from zero on each opening of the screen.
                AttemptsNumber = 0;

                decimal? typicalOperationForNotificationDelivery = ((ConfirmClientParticipationInOperationActivity)Activity).TypicalOperationForNotificationDelivery.Value;
                if (!((typicalOperationForNotificationDelivery.HasValue) && (typicalOperationForNotificationDelivery.Value > 0)))
                {
                    throw new RGeneralException("Не задан параметр 'ТиповаяОперацияДоставкиУведомления'");
                }

                // The delivery and code-entry operations are looked up once here and reused for
                // every attempt.
                TypicalOperationForNotificationDelivery = RTypicalOperation.GetOperation((long)typicalOperationForNotificationDelivery.Value);

                decimal? typicalOperationForCofnfirmNotification = ((ConfirmClientParticipationInOperationActivity)Activity).TypicalOperationForCodeConfirmation.Value;
                if (!((typicalOperationForCofnfirmNotification.HasValue) && (typicalOperationForCofnfirmNotification.Value > 0)))
                {
                    throw new RGeneralException("Не задан параметр 'ТиповаяОперацияПодтверждения'");
                }

                TypicalOperationForNotificationConfirm = RTypicalOperation.GetOperation((long)typicalOperationForCofnfirmNotification.Value);

                ConfirmationCodeCreationRule = ((ConfirmClientParticipationInOperationActivity)Activity).ConfirmationCodeCreationRule.Value as string;

                Client = new RClient();
                Client.ID = clientID.Value;

                // The event form and the channel are resolved by ID. The channel also decides
                // which contact types are offered.
                TypicalNotification = new RTypicalNotification(
                    RNotificationCollectionPull.NotificationEvents.FindByID(typicalNotificationFormID.Value),
                    RNotificationChannelList.NotificationChannelList.FindByID(typicalNotificationChannelID.Value)
                );

                OperationDocumnentID = operationDocumnentID.Value;

                SourceDocument = new RClientSourceDoc(OperationDocumnentID);

                SelectedContactInfo = null;
                if (opcfID.HasValue)
                {
                    // ContactInfoCollection is built lazily from Client and TypicalNotification.
                    // Both must be assigned above this point, or the list would stay uninitialised
                    // or the loop would fail.
                    foreach (RContactInfo info in ContactInfoCollection)
                    {
                        if (info.ID == opcfID.Value)
                        {
                            SelectedContactInfo = info;
                            break;
                        }
                    }
                }

                // When no contact ID was given or it matched nothing, a single available contact
                // is chosen automatically. With several contacts the operator has to pick one.
                if ((SelectedContactInfo == null) && (ContactInfoCollection.Count == 1))
                {
                    SelectedContactInfo = ContactInfoCollection[0];
                }

                MaskForContactInfo = ((ConfirmClientParticipationInOperationActivity)Activity).MaskForContactInfo.Value as string;
            }
            catch (RGeneralException e)
            {
                base.ShowErrors(e.ErrorCollection);
                // Для случая, когда запуск этапа неуспешен, необходима передача ошибок в выполняемый скрипт
                ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                // Startup errors are kept in the script state and shown. This flag then makes
                // OnInitialize terminate the activity, and it stops OnClose from replacing those
                // errors with USER_BREAK.
                isOkStarting = false;
            }
        }

        /// <summary> Действия, выполняемые при запуске этапа </summary>
        protected override void OnInitialize()
        {
            // Termination happens only after base initialisation, so the failed phase is still set
            // up well enough to close normally.
            base.OnInitialize();
            if (!isOkStarting)
            {
                Activity.Terminate();
            }
        }

        #region Свойства

        /// <summary> Клиент </summary>
        public RClient Client
        {
            get
            {
                return client;
            }
            set
            {
                client = value;
                RaisePropertyChanged("Client");
            }
        }

        /// <summary> Информационное уведомление </summary>
        public RTypicalNotification TypicalNotification
        {
            get
            {
                return typicalNotification;
            }
            set
            {
                typicalNotification = value;
                RaisePropertyChanged("TypicalNotification");
            }
        }

        /// <summary> Операционный документ </summary>
        public decimal OperationDocumnentID
        {
            get
            {
                return operationDocumnentID;
            }
            set
            {
                operationDocumnentID = value;
                RaisePropertyChanged("OperationDocumnentID");
            }
        }

        /// <summary> Исходный документ </summary>
        public RClientSourceDoc SourceDocument
        {
            get
            {
                return sourceDocument;
            }
            set
            {
                sourceDocument = value;
                RaisePropertyChanged("SourceDocument");
            }
        }

        /// <summary> Список контактной информации для доставки уведомления </summary>
        public List<RContactInfo> ContactInfoCollection
        {
            get
            {
                // The list is built only once, on the first read after TypicalNotification is set.
                // Later changes to the client's contacts are not picked up.
                if ((contactInfoCollection == null) && (TypicalNotification != null))
                {
                    contactInfoCollection = new List<RContactInfo>();
                    if (!useI21)
                    {
                        // Outside I21 mode, only contacts whose type fits the notification channel
                        // are offered.
                        List<RContactInfoType> contactInfoTypes = Client.ContactInfoTypes.GetContactInfoTypesForNotificationChannel(TypicalNotification.Channel);
                        foreach (IContactInfo iContactInfo in Client.ContactInfoCollection)
                        {
                            RContactInfo pContactInfo = (RContactInfo)iContactInfo;
                            if (contactInfoTypes.Exist(pContactInfo.ContactInfoType))
                            {
                                contactInfoCollection.Add(pContactInfo);
                            }
                        }
                    }
                    else
                        if (!string.IsNullOrEmpty(Client.SpecialNotificationAddresses.SMS))
                        {
                            // In I21 mode the list has at most one entry, and it is empty when the
                            // client has no special SMS address.
                            contactInfoCollection.Add(Client.SpecialNotificationAddresses.SMSAsContactInfo);
                        }
                }

                return contactInfoCollection;
            }
        }

        /// <summary> Выбранная контактная информация для доставки уведомления </summary>
        public RContactInfo SelectedContactInfo
        {
            get
            {
                return selectedContactInfo;
            }
            set
            {
                selectedContactInfo = value;
                RaisePropertyChanged("SelectedContactInfo");
                // The status text depends on the selection, so setting it to null also tells the
                // operator whether any address exists at all.
                if (selectedContactInfo == null)
                {
                    // Формируем статус в зависимости от наличия полного списка
                    if ((ContactInfoCollection == null) || (ContactInfoCollection.Count == 0))
                    {
                        NotificationSendingStatus = "У клиента нет доступной контактной информации для доставки уведомления по указанному каналу";
                    }
                    else
                    {
                        NotificationSendingStatus = "Укажите адрес доставки уведомления";
                    }
                }
                else
                {
                    NotificationSendingStatus = "Адрес доставки указан, инициируйте отправку уведомления";
                }
            }
        }

        /// <summary> Максимальное количество попыток ошибочного ввода кода подтверждения </summary>
        public int NumberOfWrongAttempts
        {
            get
            {
                return numberOfWrongAttempts;
            }
            set
            {
                numberOfWrongAttempts = value;
                RaisePropertyChanged("NumberOfWrongAttempts");
            }
        }

        /// <summary> Максимально - допустимое время для ввода кода </summary>
        public TimeSpan AllowableTimeInterval
        {
            get
            {
                return allowableTimeInterval;
            }
            set
            {
                allowableTimeInterval = value;
                RaisePropertyChanged("AllowableTimeInterval");
            }
        }

        /// <summary> Количество оставшихся попыток ввода кода подтверждения </summary>
        public int AttempsRemaining
        {
            get
            {
                // This is derived rather than stored. With a limit of 3 and one delivered
                // notification, 2 remain. It reaches 0 when the limit is used up.
                return NumberOfWrongAttempts - AttemptsNumber;
            }
        }

        /// <summary> Типовая операция доставки уведомления </summary>
        public RTypicalOperation TypicalOperationForNotificationDelivery
        {
            get
            {
                return typicalOperationForNotificationDelivery as RTypicalOperation;
            }
            set
            {
                typicalOperationForNotificationDelivery = value;
                RaisePropertyChanged("TypicalOperationForNotificationDelivery");
            }
        }

        /// <summary> Типовая операция ввода кода подтверждения </summary>
        public RTypicalOperation TypicalOperationForNotificationConfirm
        {
            get
            {
                return typicalOperationForNotificationConfirm as RTypicalOperation;
            }
            set
            {
                typicalOperationForNotificationConfirm = value;
                RaisePropertyChanged("TypicalOperationForNotificationConfirm");
            }
        }

        /// <summary> Правило формирования кода подтверждения </summary>
        public string ConfirmationCodeCreationRule
        {
            get
            {
                // An empty string is returned instead of null, so the rule is always passed as a
                // string when the notification is created.
                if (string.IsNullOrEmpty(confirmationCodeCreationRule))
                {
                    confirmationCodeCreationRule = string.Empty;
                }
                return confirmationCodeCreationRule;
            }
            set
            {
                confirmationCodeCreationRule = value;
                RaisePropertyChanged("ConfirmationCodeCreationRule");
            }
        }

        /// <summary> Количество совершенных попыток ввода кода подтверждения </summary>
        public int AttemptsNumber
        {
            get
            {
                return attemptsNumber;
            }
            set
            {
                attemptsNumber = value;
                RaisePropertyChanged("AttemptsNumber");
                // AttempsRemaining has no setter, so its change is announced here, where the value
                // it depends on changes.
                RaisePropertyChanged("AttempsRemaining");
            }
        }

        /// <summary> Текст для пользователя о статусе доставки уведомления или ожидания ввода кода </summary>
        public string NotificationSendingStatus
        {
            get
            {
                if (string.IsNullOrEmpty(notificationSendingStatus))
                {
                    notificationSendingStatus = string.Empty;
                }
                return notificationSendingStatus;
            }
            set
            {
                notificationSendingStatus = value;
                RaisePropertyChanged("NotificationSendingStatus");
            }
        }

        /// <summary> Операция для доставки уведомления </summary>
        public IActivity CurrentRunActivity
        {
            get
            {
                return currentRunActivity;
            }
            set
            {
                currentRunActivity = value;
                RaisePropertyChanged("CurrentRunActivity");
            }
        }

        /// <summary> Остаток оставшийся до истечения времени ввода кода подтверждения </summary>
        public TimeSpan? LeftConfirmationTime
        {
            get
            {
                return leftConfirmationTime;
            }
            set
            {
                leftConfirmationTime = value;
                RaisePropertyChanged("LeftConfirmationTime");
            }
        }

        /// <summary> Признак того, что время для ввода кода подтверждения истекло </summary>
        public bool ConfirmationTimeIsUp
        {
            get
            {
                return confirmationTimeIsUp;
            }
            set
            {
                confirmationTimeIsUp = value;
                RaisePropertyChanged("ConfirmationTimeIsUp");
            }
        }

        /// <summary> Признак того, что код подтверждения был введен верно </summary>
        public bool ConfirmationIsOk
        {
            get
            {
                return confirmationIsOk;
            }
            set
            {
                confirmationIsOk = value;
                RaisePropertyChanged("ConfirmationIsOk");
            }
        }

        /// <summary> Маска для контактной информации </summary>
        public string MaskForContactInfo
        {
            get
            {
                if (string.IsNullOrEmpty(maskForContactInfo))
                {
                    maskForContactInfo = string.Empty;
                }
                return maskForContactInfo;
            }
            set
            {
                maskForContactInfo = value;
                RaisePropertyChanged("MaskForContactInfo");
            }
        }
        #endregion

        #region Действия и события

        /// <summary> Отправка уведомления </summary>
        private void SendNotification()
        {
            // The check comes before any database work, so no notification is created once the
            // attempts are used up.
            if (AttempsRemaining > 0)
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        NotificationSendingStatus = "Формирование текста уведомления...";
                        // The notification and the confirmation code are saved in their own
                        // transaction. This happens before the delivery operation is created, so
                        // the operation receives an existing notification ID.
                        provider.BeginTransaction(ScriptState);
                        // The generated code is kept only in memory, in confirmationCode. The code
                        // entered later is compared against it.
                        RNotification notoficationItem = TypicalNotification.CreateNotificationForClientConfirmation(provider, ScriptState, OperationDocumnentID, SelectedContactInfo.Value, ConfirmationCodeCreationRule, out confirmationCode);
                        provider.Commit();

                        // The delivery operation is created in a second transaction. If this step
                        // fails, only this step is rolled back, and the notification committed
                        // above remains.
                        provider.BeginTransaction(ScriptState);

                        //Запускаем операцию
                        RNamedNullableValueListBase operationArguments = new RNamedNullableValueList();
                        RNamedNullableValue argItem = new RNamedNullableValue("ИДУведомления", new NumberWrapper(notoficationItem.ID));
                        operationArguments.Add(argItem);
                        IBankOperation bankOperation = OperationEngineHelper.CreateBankOperation(provider,
                                                                                                TypicalOperationForNotificationDelivery,
                                                                                                null,
                                                                                                null,
                                                                                                operationArguments,
                                                                                                ScriptState.User,
                                                                                                ScriptState.Workstation,
                                                                                                ScriptState.Department,
                                                                                                ScriptState.ODDT);
                        provider.Commit();

                        NotificationSendingStatus = "Отправка уведомления...";
                        // The mode is set before the operation starts, so activity_Terminated can
                        // tell a delivery result from a code-entry result.
                        operationMode = OperationWorkModes.SendNotification;

                        //Запуск операции. Панель выполнения операций не запускаем.
                        CurrentRunActivity = OperationEngineHelper.ExecuteBankOperation(bankOperation, activity_Terminated);
                    }
                    catch (RGeneralException e)
                    {
                        // The rollback is done only when a transaction is still open. A failure
                        // after Commit has nothing to undo.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        REnvironment.Current.ValidateResultForm.ShowErrors(e.ErrorCollection);
                        return;
                    }
                    catch (Exception e)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(e.ToString()).ErrorCollection);
                        return;
                    }
                }
            }
            else
            {
                // Once the limit is used up, the operator can only close the screen. The result
                // passed to the script then carries reason 3 from the last code check.
                messageboxService.Show("Количество попыток подтверждения исчерпано!", "Внимание", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Warning);
            }
        }

        /// <summary> Запуск операции для получения ответа пользователя о подтверждении операции </summary>
        private void ConfirmationNotification()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // The timeout flag and the reason are reset for each new code-entry round, so
                    // an earlier round's outcome does not carry over.
                    ConfirmationTimeIsUp = false;
                    confirmationErrorReason = 0;
                    NotificationSendingStatus = "Запуск операции ввода  кода подтверждения...";
                    provider.BeginTransaction(ScriptState);

                    //Запускаем операцию
                    RNamedNullableValueListBase operationArguments = new RNamedNullableValueList();
                    IBankOperation bankOperation = OperationEngineHelper.CreateBankOperation(provider,
                                                                                            TypicalOperationForNotificationConfirm,
                                                                                            null,
                                                                                            null,
                                                                                            operationArguments,
                                                                                            ScriptState.User,
                                                                                            ScriptState.Workstation,
                                                                                            ScriptState.Department,
                                                                                            ScriptState.ODDT);
                    provider.Commit();

                    NotificationSendingStatus = "Ожидание ввода кода подтверждения...";
                    // As with delivery, the mode is set before execution so the termination
                    // handler takes the code-check branch.
                    operationMode = OperationWorkModes.WaitConfirmation;

                    //Запуск операции. Панель выполнения операций не запускаем.
                    CurrentRunActivity = OperationEngineHelper.ExecuteBankOperation(bankOperation, activity_Terminated);

                    //Запуск таймера для подсчета времени отведенного на ввод кода подтверждения
                    StartTimer();
                }
                catch (RGeneralException e)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    REnvironment.Current.ValidateResultForm.ShowErrors(e.ErrorCollection);
                }
                catch (Exception e)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(e.ToString()).ErrorCollection);
                }
            }
        }

        /// <summary> Событие окончания работы операции </summary>
        /// <param name="sender"> Операция, которая завершилась </param>
        private void activity_Terminated(IActivity sender)
        {
            // This one handler serves both operations. The current mode decides how the result is
            // read.
            IActivity activity = sender;

            if (activity != null)
            {
                // The handler unsubscribes so that the same activity cannot report to this screen
                // twice.
                activity.Terminated -= activity_Terminated;

                if (operationMode == OperationWorkModes.SendNotification)
                {
                    //режим отправки уведомления
                    operationMode = OperationWorkModes.None;
                    // Clearing the running activity enables the close command again.
                    CurrentRunActivity = null;

                    if (activity.Result.Status == ActivityResultStatus.Successful)
                    {
                        NotificationSendingStatus = "Уведомление доставлено, ожидается ввод кода подтверждения (кол-во символов кода: " + confirmationCode.Length.ToString() + ")";
                        // The attempt is counted when delivery succeeds, not when the code is
                        // entered. A failed delivery costs nothing and can simply be repeated.
                        AttemptsNumber++;

                        //Запуск операции для получения кода подтверждения
                        ConfirmationNotification();
                    }
                    else
                    {
                        NotificationSendingStatus = "Ошибка доставки уведомления, попробуйте повторить попытку.";
                    }
                }
                //конец отправки уведомления
                else
                    if (operationMode == OperationWorkModes.WaitConfirmation)
                    {
                        operationMode = OperationWorkModes.None;
                        CurrentRunActivity = null;
                        // Stopping the timer here keeps it from marking a round that has already
                        // ended as timed out.
                        LeftConfirmationTime = null;

                        //Остановка таймера для подсчета времени отведенного на ввод кода подтверждения
                        StopTimer();

                        // Обработка результата операции ответа пользователя о подтверждении операции
                        string secondConfirmationCode = string.Empty;
                        if (activity.Result.Status == ActivityResultStatus.Successful)
                        {
                            // The entered code comes from the bank operation result. A missing
                            // result, or a result without a value, counts as no code entered.
                            if ((activity.Result.ResultObject != null) && (((IBankOperationResult)(object)activity.Result.ResultObject).Value != null))
                            {
                                secondConfirmationCode = ((IBankOperationResult)(object)activity.Result.ResultObject).Value.ToString();
                            }

                            // "USER_BREAK" возвращается независимо от регистра, поэтому необходимо приводить входную строку к одному регистру
                            if ((!string.IsNullOrEmpty(secondConfirmationCode)) && (secondConfirmationCode.ToUpper().Equals("USER_BREAK")))
                            {
                                // Пользователь прервал операцию подтверждения
                                secondConfirmationCode = string.Empty;
                                // Reason 1 is set here, and the code is cleared so that the
                                // branches below treat the round as "code not entered".
                                confirmationErrorReason = 1; // прервано пользователем
                            }
                        }

                        if (!(string.IsNullOrEmpty(secondConfirmationCode)))
                        {
                            // The comparison is exact and case-sensitive against the code
                            // generated for the last delivered notification.
                            if (confirmationCode != secondConfirmationCode)
                            {
                                NotificationSendingStatus = "Код подтверждения набран неверно, сформируйте повторно уведомление или завершите операцию";
                            }
                            else
                            {
                                // A correct code entered after the deadline still fails. The flag
                                // is set from the timer thread in CheckWaitingTime.
                                if (!ConfirmationTimeIsUp)
                                {
                                    NotificationSendingStatus = "Подтверждение успешно выполнено";
                                    ConfirmationIsOk = true;
                                }
                                else
                                {
                                    NotificationSendingStatus = "Время отведенное на подтверждение истекло, сформируйте повторно уведомление или завершите операцию";
                                    confirmationErrorReason = 4; // время подтверждения истекло
                                }
                            }
                        }

                        // This applies both to no input and to USER_BREAK, and it overwrites any
                        // earlier status text for the round.
                        if (string.IsNullOrEmpty(secondConfirmationCode))
                        {
                            NotificationSendingStatus = "Код подтверждения не введен, сформируйте повторно уведомление или завершите операцию";
                        }

                        // On success the window closes at once, and OnClose reports result 1 to
                        // the script.
                        if (ConfirmationIsOk)
                        {
                            //Закрываем окно подтверждения операции и продолжаем работу
                            OnOkCommand();
                        }
                        else
                        {
                            // Определимся с причиной неудачи
                            if (confirmationErrorReason == 0)
                            {
                                // A failed round uses up the last attempt when the remaining count
                                // is 0. That gives reason 3, otherwise reason 2. A reason already
                                // set, such as 1, is kept.
                                if (AttempsRemaining == 0)
                                {
                                    // Количество попыток исчерпано
                                    confirmationErrorReason = 3;
                                }
                                else
                                {
                                    // Подтверждение неправильное
                                    confirmationErrorReason = 2;
                                }
                            }
                        }
                    } //конец ожидания кода подтверждения
            }
        }

        /// <summary> Обработчик логики определения доступности команды закрытия </summary>
        /// <returns>Возможность закрытия</returns>
        protected override bool OnCanCloseCommand()
        {
            // The window cannot be closed while a delivery or code-entry operation is running.
            // Otherwise its result would arrive after the outcome had already been passed to the
            // script.
            return (CurrentRunActivity == null) && (base.OnCanCloseCommand());
        }

        ///<summary>Действия при закрытии окна: передача результата подтверждения в скрипт
        ///</summary>
        protected override void OnClose()
        {
            if (CurrentRunActivity != null)
            {
                // The handler is detached so that a termination arriving later does not update a
                // window that is already closed.
                CurrentRunActivity.Terminated -= activity_Terminated;
            }

            //Остановка таймера для подсчета времени отведенного на ввод кода подтверждения
            StopTimer();

            //Если хоть раз нажали кнопку "Подтверждение" и введен код подтверждения, то выполнилась операция
            //предоставления согласия клиента
            if (AttemptsNumber == 0)
            {
                //Ошибок нет вносим информацию, что скрипт прерван пользователем
                if (isOkStarting)
                {
                    // This runs only after a successful start. After a failed start, the errors
                    // collected in the constructor are kept for the script.
                    ScriptState.ErrorCollection.Clear();
                    ScriptState.ErrorCollection.Add(new RError("USER_BREAK"));
                }
            }
            else
            {
                // At least one notification was delivered, so the script receives a result value:
                // 1 for a confirmed code, 0 otherwise. Earlier errors are cleared.
                ScriptState.ErrorCollection.Clear();
                ((ConfirmClientParticipationInOperationActivity)Activity).ResultValue.Value = ConfirmationIsOk ? 1 : 0;
            }

            //Если подтверждение неуспешное, то вернём причину ошибки для ветвления в скрипте
            if (ConfirmationIsOk == false)
            {
                ((ConfirmClientParticipationInOperationActivity)Activity).ConfirmationErrorReason.Value = confirmationErrorReason;
            }

            base.OnClose();
        }

        #endregion

        /// <summary> Запуск таймера интервального контроля времени ввода кода подтверждения </summary>
        private void StartTimer()
        {
            startConfirmationTime = DateTime.Now;
            // The deadline is fixed when the round starts. For example, a start at 10:00:00 with a
            // 60-second limit must finish by 10:01:00.
            mustFinishConfirmationTime = startConfirmationTime + AllowableTimeInterval;

            System.Threading.TimerCallback timerCallback = new System.Threading.TimerCallback(CheckWaitingTime);
            object obj = new object();
            // The first check runs after 100 ms and then every 1000 ms. The callback runs on a
            // thread-pool thread, not on the UI thread.
            confirmationTimer = new System.Threading.Timer(timerCallback, obj, 100, 1000); // раз в секунду
        }

        /// <summary> Остановка таймера контроля времени ввода кода подтверждения </summary>
        private void StopTimer()
        {
            if (confirmationTimer != null)
            {
                // Disposing the timer stops further callbacks, though a callback already running
                // may still complete. The field is cleared so that a second stop does nothing.
                confirmationTimer.Dispose();
                confirmationTimer = null;
            }
        }

        /// <summary> Проверка истечения времени ввода кода подтверждения </summary>
        /// <param name="state"> Состояние таймера </param>
        private void CheckWaitingTime(object state)
        {
            DateTime currTime = DateTime.Now;
            // The remaining time can go below zero between ticks. For example, a tick 300 ms after
            // the deadline gives -0.3 s, which is clamped to zero below.
            LeftConfirmationTime = mustFinishConfirmationTime.Value - currTime;
            if (LeftConfirmationTime <= zeroTimeSpan)
            {
                StopTimer();
                // The flag is only set here, and the running code-entry operation is not stopped.
                // The outcome is decided when the operator finishes that operation.
                ConfirmationTimeIsUp = true;
                LeftConfirmationTime = zeroTimeSpan;
                NotificationSendingStatus = "Время отведенное на подтверждение истекло, прервите операцию подтверждения";
                return;
            }
        }

        /// <summary> Прерывание операци и пользователем по нажатию кнопки </summary>
        private void OnBreak()
        {
            // Break goes through the normal close command, so the same rule applies: it is refused
            // while an operation is still running.
            OnCloseCommand();
        }

        #region команды

        /// <summary> Команда запуска формирования уведомления </summary>
        public ICommand SendNotificationCommand
        {
            get
            {
                // Each read of the property returns a new command object bound to the same action.
                return new RDelegateCommand(() => SendNotification());
            }
        }

        /// <summary> Команда прерывания операции </summary>
        public ICommand BreakCommand
        {
            get
            {
                return new RDelegateCommand(() => OnBreak());
            }
        }

        #endregion
    }
}
