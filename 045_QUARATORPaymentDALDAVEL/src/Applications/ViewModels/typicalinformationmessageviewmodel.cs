using System;
using System.Collections.Generic;
using System.Windows;

using QUARATOR.Activity.Core;
using QUARATOR.ActivityModel;
using QUARATOR.ApplicationServices.Controls.View;
using QUARATOR.ApplicationServices.Controls.ViewModel;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Client;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ExternalSystem;
using QUARATOR.Financial;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Printing.Interface;
using QUARATOR.ProviderServices;
using QUARATOR.TypeManager;
using QUARATOR.Unity.Core;
using QUARATOR.Utils;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

using QUARATOR.BusinessFactory;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления интерфейса пользователя
    /// типовое информационное сообщение
    /// </summary>
    internal class TypicalInformationMessageViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// На уровне активности определяет режим работы с типовым информационным сообщением:
        /// ввод\просмотр (по умолчанию) или удаление
        /// </summary>
        private WorkModeType workingMode;

        /// <summary>
        /// Типовое информационное сообщение.
        /// </summary>
        private RTypicalProviderMessage typicalMessage;

        /// <summary>
        /// На уровне активности - определеяет, редактируемое ли окно
        /// </summary>
        public bool IsEnabled { get { return WorkingMode == WorkModeType.Edit ? true : false; } }

        /// <summary>
        /// Коллекция типов направлений
        /// 1 для входящих; 2 для исходящих; 3 для транзитных
        /// </summary>
        public RStandardCollection DirectionCollection
        {
            get
            {
                return RProviderServicesCollectionPull.GetTypicalProviderMessageDirections();
            }
        }

        /// <summary>
        /// Коллекция типов признаков необходимости ответа. 0 - Ответ не требуется, 1- Запрос ответа,
        /// 2 - Ответ на запрос
        /// </summary>
        public RStandardCollection NeedAnswerCollection { get { return RProviderServicesCollectionPull.GetTypicalProviderMessageAnswerModeTypes(); } }

        /// <summary>
        /// Коллекция типов вариантов передачи типового информационного сообщения.
        /// </summary>
        public RStandardCollection DeliveryModeCollection { get { return RProviderServicesCollectionPull.GetTypicalProviderMessageDeliveryModeTypes(); } }

        /// <summary>
        /// Коллекция типов вариантов подписки получателей на текст типового информационного сообщения.
        /// </summary>
        public RStandardCollection SubscriptionModeCollection { get { return RProviderServicesCollectionPull.GetTypicalProviderMessageSubscriptionModeTypes(); } }

        /// <summary>
        /// Коллекция типов вариантов привязки типового информационного сообщения к тарифным линиям.
        /// </summary>
        public RStandardCollection MessageServiceLinkCollection { get { return RProviderServicesCollectionPull.GetTypicalProviderMessageServiceLinkTypes(); } }

        /// <summary>
        /// Коллекция типов признаков необходимости решения. 0 - Решение не требуется, 1- Решение требуется.
        /// </summary>
        public RStandardCollection NeedDecisionCollection { get { return RProviderServicesCollectionPull.GetTypicalProviderMessageNeedDecisionTypes(); } }

        /// <summary>
        /// Режим работы с типовым информационным сообщением.
        /// </summary>
        public WorkModeType WorkingMode { get { return workingMode; } }

        /// <summary>
        /// Количество информационных сообщений указанного типа.
        /// </summary>
        private Decimal messageCount;

        /// <summary>
        /// Количество информационных сообщений указанного типа.
        /// </summary>
        public Decimal MessageCount { get { return messageCount; } }

        /// <summary>
        /// На уровне активности - указывает, является ли добавляемое тип. сооб. новым
        /// </summary>
        public bool IsNew { get { return TypicalMessage.ID == 0; } }

        /// <summary>
        /// Типовое информационное сообщение.
        /// </summary>
        public RTypicalProviderMessage TypicalMessage { get { return typicalMessage; } }

        /// <summary>
        /// На уровне активности - сохранен ли тип. сооб.
        /// </summary>
        private bool isSaved;

        /// <summary>
        /// На уровне активности - MessageBox используемый в данной активности
        /// </summary>
        private IMessageBoxService messageboxService;

        /// <summary>
        /// Режимы работы с типовым информационным сообщением.
        /// </summary>
        public enum WorkModeType
        {
            Edit = 0,
            View = 1,
            Delete = 2
        }

        /// <summary>
        /// Типы направлений
        /// </summary>
        public enum DirectionTypes
        {
            /// <summary>
            /// Входящее сообщение
            /// </summary>
            Input = 1,
            /// <summary>
            /// Исходящее сообщение
            /// </summary>
            Output = 2,
            /// <summary>
            /// Транзитное сообщение
            /// </summary>
            Tranzit = 3
        }

        /// <summary>
        /// Идентификатор класса типового информационного сообщения.
        /// </summary>
        private static decimal TYPICAL_INFO_MESSAGE_CLASS_ID = 37M;

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="activity">активность</param>
        public TypicalInformationMessageViewModel(IActivity activity)
            : base(activity)
        {
            // The activity's WorkingMode value is cast straight to WorkModeType, so it must hold
            // 0, 1 or 2; any other number yields an unnamed enum value that is neither Edit nor
            // Delete.
            workingMode = (WorkModeType)((TypicalInformationMessageActivity)this.Activity).WorkingMode.Value.Value;
            isSaved = false;

            //Срабатывает при первом создании операционного документа
            try
            {
                // No operation documents means a new message is being entered; exactly one means
                // an existing message is opened; any other count raises an error and ends the
                // activity.
                if (ScriptState.OperationDocuments.Count == 0)
                {
                    systemName = ((TypicalInformationMessageActivity)(this).Activity).SysName.Value;
                    // Type 37 here matches TYPICAL_INFO_MESSAGE_CLASS_ID; ID 0 gives an unsaved
                    // object, which is why IsNew checks for ID == 0.
                    typicalMessage = RBusinessObjectFactory.Current.GetObject(0, 37) as RTypicalProviderMessage;
                    typicalMessage.Create();
                    // A new message defaults to the first entry of the direction list, and its
                    // external system is looked up by the system name passed in through the
                    // activity.
                    typicalMessage.Direction = DirectionCollection[0];
                    typicalMessage.ExternalSystemName = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemNames).FindByID(systemName);
                }
                else
                {
                    if (ScriptState.OperationDocuments.Count == 1)
                    {
                        Decimal primaryObjID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                        Decimal primObjTypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                        // The primary object of the single operation document must be of the
                        // typical message class; anything else is refused before the object is
                        // loaded.
                        if (primObjTypeID != TYPICAL_INFO_MESSAGE_CLASS_ID)
                        {
                            throw new RGeneralException("Не верный тип объекта в основном элементе (" + primObjTypeID + ")");
                        }
                        typicalMessage = RBusinessObjectFactory.Current.GetObject(primaryObjID, primObjTypeID) as RTypicalProviderMessage;
                        // The count of messages of this type is read once, when an existing
                        // message is opened; a new message keeps the default of zero.
                        messageCount = typicalMessage.GetProviderMessageCount();
                    }
                    else
                        throw new RGeneralException("Количество операционных документов по операции не равно одному");
                }
            }
            catch (RGeneralException e)
            {
                // Errors from loading are moved into the script state and the activity is
                // terminated, so the fields may stay null and later members must not be relied on.
                ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                Activity.Terminate();
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            //ищем MessageBoxService:
            try
            {
                // Without a message box service the confirmation in OnOkCommand cannot be shown,
                // so a failed lookup records error U0001 with the requested type name and ends the
                // activity.
                messageboxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (ResolutionFailedException e)
            {
                ScriptState.AddError("U0001", e.RequestedTypeName);
                Activity.Terminate();
                return;
            }
        }

        /// <summary>
        /// Обрабатывает команду окончательного нажатия на кнопку ОК (без промежуточных сообщений)
        /// </summary>
        protected override void OnOkCommand()
        {
            string questionMessageString;
            if (workingMode == WorkModeType.Delete)
                questionMessageString = "Удалить типовое информационное сообщение?";
            else
                questionMessageString = "Сохранить типовое информационное сообщение?";

            // Nothing is written unless the user answers Yes; on No the window stays open because
            // isSaved stays false.
            if (messageboxService.Show(questionMessageString, "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        // Save or delete runs inside one transaction, so a failure leaves nothing
                        // half written and the window stays open with the errors shown.
                        provider.BeginTransaction(ScriptState);
                        if (workingMode != WorkModeType.Delete)
                            TypicalMessage.Save(provider);
                        else
                            TypicalMessage.Delete(provider);
                        provider.Commit();
                        // isSaved is set only after Commit succeeds; it gates both the base OK
                        // handling here and the rollback of edits in OnClose.
                        isSaved = true;
                    }
                    catch (RGeneralException ex)
                    {
                        // Exceptions from the business layer keep their own error collection; any
                        // other exception is wrapped so it can be shown through the same result
                        // form.
                        provider.Rollback();
                        REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                    }
                    catch (Exception exc)
                    {
                        provider.Rollback();
                        REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(exc.ToString()).ErrorCollection);
                    }
                }
            }
            if (isSaved)
                base.OnOkCommand();
        }

        /// <summary>
        /// Перегружаем OnClose для тех случаев, когда пользователь закрывает редактирование сразу
        /// после добавления типового информационного сообщения
        /// Откат введёных данных(не нажали OK)
        /// </summary>
        protected override void OnClose()
        {
            // Closing without a successful save reloads the values read at load time, discarding
            // unsaved edits; in View mode nothing could change, so no reload is done.
            if (!isSaved)
                if (IsEnabled || WorkingMode == WorkModeType.Delete)
                    TypicalMessage.SetLoadValues();
            base.OnClose();
        }

        /// <summary>
        /// Системное наименование внешней системы
        /// </summary>
        private string systemName = null;

        /// <summary>
        /// Коллекция свободных наименований констант
        /// </summary>
        private RStandardCollection constantNames = null;

        /// <summary>
        /// Коллекция свободных наименований констант
        /// </summary>
        public RStandardCollection ConstantNames
        {
            get
            {
                // The list of free constant names is loaded once, on first access, and cached for
                // the life of this view model.
                if (constantNames == null)
                {
                    constantNames = new RStandardCollection(true);
                    // The adapter sends the current message's ID as p_nTYPE, or null for a message
                    // that has no object.
                    constantNames.Load(new RTypicalMessageLoadUnusedConstantNameServiceAdapter(typicalMessage));
                }
                return constantNames;
            }
        }

        public RStandardCollectionItem ConstantName
        {
            get
            {
                // The item with ID 0 is the fallback shown while the message has no constant name
                // set.
                RStandardCollectionItem Result = ConstantNames.FindByID(0);
                if (typicalMessage != null)
                    if (typicalMessage.ConstantName != null)
                        Result = typicalMessage.ConstantName;
                return Result;
            }
            set
            {
                typicalMessage.ConstantName = value;
            }
        }

        /// <summary>
        /// Вариант доставки внутри системы
        /// </summary>
        public Boolean InsideDeliveryMode
        {
            get
            {
                // The delivery flags are stored as collection items whose string ID is "1" for on
                // and "0" for off; the check box maps true to "1" and false to "0".
                return this.TypicalMessage.InsideDeliveryMode.StringID == "1" ? true : false;
            }
            set
            {
                // Each flag is set by finding the item with ID "1" or "0" in its own lookup
                // collection, so both entries must be in that collection.
                TypicalMessage.InsideDeliveryMode = RProviderServicesCollectionPull.GetTypicalProviderMessageInsideDeliviryModeTypes().FindByID(value ? "1" : "0");
            }
        }

        /// <summary>
        /// Вариант доставки по почте
        /// </summary>
        public bool EMailDeliveryMode
        {
            get
            {
                return this.TypicalMessage.EMailDeliveryMode.StringID == "1" ? true : false;
            }
            set
            {
                this.TypicalMessage.EMailDeliveryMode = RProviderServicesCollectionPull.GetTypicalProviderMessageEMailDeliviryModeTypes().FindByID(value ? "1" : "0");
            }
        }

        /// <summary>
        /// Вариант доставки по SMS
        /// </summary>
        public bool SMSDeliveryMode
        {
            get
            {
                return this.TypicalMessage.SMSDeliveryMode.StringID == "1" ? true : false;
            }
            set
            {
                this.TypicalMessage.SMSDeliveryMode = RProviderServicesCollectionPull.GetTypicalProviderMessageSMSDeliviryModeTypes().FindByID(value ? "1" : "0");
            }
        }
    }

    /// <summary>
    /// Адаптер получения коллекции наименований констант из типового информационного сообщения
    /// </summary>
    [RReadCollection("PROVIDER_MESSAGES.TypicalMessage_GetFreeSysNames",
        Method = RReadMethod.Core,
        ColID = "T80CNMK")]
    class RTypicalMessageLoadUnusedConstantNameServiceAdapter : RCollectionServiceAdapter
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="mess">типовое информационное сообщение</param>
        public RTypicalMessageLoadUnusedConstantNameServiceAdapter(RTypicalProviderMessage mess)
        {
            typicalMessage = mess;
        }

        private RTypicalProviderMessage typicalMessage;

        /// <summary>
        /// Типовое информационное сообщение.
        /// </summary>
        [RNonServiceProperty()]
        public RTypicalProviderMessage TypicalMessage
        {
            get { return typicalMessage; }
            set { typicalMessage = value; }
        }

        /// <summary>
        /// Идентификатор типового информационного сообщения
        /// </summary>
        [RServiceProperty("p_nTYPE")]
        private Decimal? TypicalMessageID
        {
            get
            {
                // Null is sent when no message is attached, so the read call is made with no
                // message ID.
                Decimal? result = null;
                if (typicalMessage != null)
                    result = result = this.typicalMessage.ID;
                return result;
            }
        }

    }
}
