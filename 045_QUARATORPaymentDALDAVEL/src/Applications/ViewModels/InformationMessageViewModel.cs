/*
 * Backs the form for a single information message. The constructor requires exactly one operation
 * document of type INFO_MESSAGE_IN or INFO_MESSAGE_OUT, loads the message and looks up its
 * settlement service by the message ID and a settlement type chosen from the message's direction.
 * Setup errors go to the script state's error collection and terminate the activity. Most display
 * flags combine the message's own direction with its typical message's direction, answer mode and
 * link mode. OK and Delete confirm through the message-box service resolved in OnInitialize, then
 * SaveMessage saves or deletes in one transaction. MakeAnswer creates and runs a reply operation,
 * stores a Boolean parameter on the current operation and, if both steps are saved, terminates
 * this activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Contractual;
using QUARATOR.Business.Core;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.ProviderServices;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    class InformationMessageViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The message's own type must be one of the first two IDs. The settlement service is then
        /// looked up with the settlement type that matches the message's direction.
        /// </summary>
        private const decimal INFO_MESSAGE_IN = 646M;
        private const decimal INFO_MESSAGE_OUT = 647M;
        private const decimal SETTLEMENT_INFO_MESSAGE_IN = 643M;
        private const decimal SETTLEMENT_INFO_MESSAGE_OUT = 644M;


        /// <summary>
        /// MessageDirection casts the message's Direction.ID straight to this enum, so 1 and 2 map
        /// to named members and any other ID becomes an unnamed value.
        /// </summary>
        public enum DirectitionTypes
        {
            Input = 1,
            Output = 2
        };
        private IMessageBoxService messageboxService;

        private bool isReadOnly;
        private RProviderMessage providerMessage;

        private RBaseProviderService messageSettlementService;
        private RStandardCollection decisionCollection;
        private RLegal legal;

        public InformationMessageViewModel(IActivity activity)
            : base(activity)
        {
            // This line runs before the try block, so an exception here is not recorded in the
            // script state.
            this.isReadOnly = ((InformationMessageActivity)base.Activity).IsReadOnly.Value.Value;

            try
            {
                if (base.ScriptState.OperationDocuments.Count == 1)
                {
                    decimal docID = base.ScriptState.OperationDocuments[0].PrimaryObjectID;
                    decimal docTypeId = (decimal)base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                    if (docTypeId != INFO_MESSAGE_IN && docTypeId != INFO_MESSAGE_OUT)
                    {
                        throw new RGeneralException(String.Concat(
                             "Не верный тип объекта в основном элементе (", docTypeId, ")"));
                    }

                    this.providerMessage = RBusinessObjectFactory.Current.GetObject(docID, docTypeId) as RProviderMessage;

                    // MessageDirection reads providerMessage, so this lookup must come after the
                    // load. For example, a message with direction 1 (Input) searches with
                    // SETTLEMENT_INFO_MESSAGE_IN, and any other direction searches with
                    // SETTLEMENT_INFO_MESSAGE_OUT.
                    this.messageSettlementService = RBaseProviderService.GetProviderServiceBySourceDocID(
                        this.providerMessage.ID, this.MessageDirection == DirectitionTypes.Input ? SETTLEMENT_INFO_MESSAGE_IN : SETTLEMENT_INFO_MESSAGE_OUT);
                }
                else
                {
                    // Zero documents and several documents both end here. The message field stays
                    // null and the activity is terminated.
                    throw new RGeneralException("Количество операционных документов по операции не равно одному");
                }
            }
            catch (RGeneralException exc)
            {
                base.ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                base.Activity.Terminate();
            }
        }

        /// <summary>
        /// Информационное сообщение
        /// </summary>
        public RProviderMessage ProviderMessage
        {
            get
            {
                return this.providerMessage;
            }
        }

        /// <summary>
        /// Поручение на взаиморасчеты
        /// </summary>
        public RBaseProviderService MessageSettlementService
        {
            get
            {
                return this.messageSettlementService;
            }
        }

        /// <summary>
        /// Дата регистрации сообщения
        /// </summary>
        public DateTime? OperDateOfRegistration
        {
            get
            {
                // The date is read through the settlement service, so it depends on the
                // constructor's lookup having found one.
                return this.messageSettlementService.OperDateOfRegistration;
            }
        }

        /// <summary>
        /// Признак "Доступно для изменения"
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return !this.isReadOnly;
            }
        }

        /// <summary>
        /// Признак "Только просмотр"
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
        }

        /// <summary>
        /// Коллекция значений типа "Решение"
        /// </summary>
        public IStandardCollection DecisionCollection
        {
            get
            {
                if (this.decisionCollection == null)
                {
                    // Decisions are kept only where StringID equals the typical message ID as
                    // text. For example, a typical ID whose text is "12" keeps only entries with
                    // StringID "12". The filtered collection is cached after the first read.
                    string typicalMessageID = this.providerMessage.TypicalProviderMessage.ID.ToString();
                    IStandardCollection allDecisions = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.DecisionsForIncomingProviderMessage);
                    var filteredDecisions = allDecisions.Where(delegate(IStandardCollectionItem entry)
                        {
                            return (entry.StringID == typicalMessageID);
                        });

                    this.decisionCollection = new RStandardCollection(filteredDecisions);
                }
                return this.decisionCollection;
            }
        }

        /// <summary>
        /// Направление сообщения
        /// </summary>
        public DirectitionTypes MessageDirection
        {
            get
            {
                // Reflects the message's current direction on every read, with no caching.
                return (DirectitionTypes)this.providerMessage.Direction.ID;
            }
        }

        /// <summary>
        /// Признак "Сообщение - ответ"
        /// </summary>
        public bool IsAnswerMessage
        {
            get
            {
                // An outgoing message whose typical message is incoming counts as a reply.
                // IsRecipientPresent uses this flag.
                return (this.MessageDirection == DirectitionTypes.Output &&
                        this.providerMessage.TypicalProviderMessage.Direction.ID == 1); // входящее
            }
        }

        /// <summary>
        /// Необходимость отображения связанного сервиса
        /// </summary>
        public bool IsLinkedServicePresent
        {
            get
            {
                // The linked service is shown only when ServiceLinkMode is "1" and the typical
                // message is not transit (ID 3).
                return (this.providerMessage.TypicalProviderMessage.ServiceLinkMode.StringID == "1" &&
                        this.providerMessage.TypicalProviderMessage.Direction.ID != 3); // транзитное
            }
        }

        /// <summary>
        /// Необходимость отображения отправителя
        /// </summary>
        public bool IsSenderPresent
        {
            get
            {
                return (this.providerMessage.TypicalProviderMessage.Direction.ID != 2); // исходящее
            }
        }

        /// <summary>
        /// Необходимость отображения получателя
        /// </summary>
        public bool IsRecipientPresent
        {
            get
            {
                // The recipient is hidden only for incoming typical messages that are not replies.
                // For example, an outgoing message with an incoming typical message has
                // IsAnswerMessage true, so both sender and recipient are shown.
                return (this.providerMessage.TypicalProviderMessage.Direction.ID != 1 || // входящее
                        this.IsAnswerMessage);
            }
        }

        /// <summary>
        /// Юр.лицо контрагента
        /// </summary>
        public RLegal AgentLegal
        {
            get
            {
                if (this.legal == null)
                {
                    // The agent's owner is wrapped in an RLegal once and cached. This needs the
                    // settlement service found in the constructor.
                    this.legal = new RLegal(this.messageSettlementService.Agent.Owner);
                }
                return this.legal;
            }
        }

        /// <summary>
        /// Квитируемый сервис
        /// </summary>
        public decimal? LinkedServiceID
        {
            get
            {
                // A linked-message ID of 0 is reported as null, and CanMakeAnswer treats null as
                // "no reply yet".
                if (this.providerMessage.LinkedMessage.ID != 0)
                {
                    return this.providerMessage.LinkedMessage.ID;
                }
                return null;
            }
        }

        /// <summary>
        /// Коллекция разрешенных валют
        /// </summary>
        public RCurrencyCollection ServicingCurrency
        {
            get
            {
                return RCurrencyCollection.CurrencyServicingCollection;
            }
        }

        /// <summary>
        /// Клолекция электронных сообщений
        /// </summary>
        public ROwnerFileObjectCollection AttachedFiles
        {
            get
            {
                return this.providerMessage.AttachedFiles;
            }
        }

        /// <summary>
        /// Признак "Необходимость отображать присоединенные документы"
        /// </summary>
        public bool NeedShowAttachedFiles
        {
            get
            {
                // Attachments are shown when there are any, or when the form is editable and files
                // can still be added.
                return this.AttachedFiles.Count > 0 || !this.IsReadOnly;
            }
        }

        /// <summary>
        /// Признак "Можно создать сообщение-ответ"
        /// </summary>
        public bool CanMakeAnswer
        {
            get
            {
                // A reply is allowed only for an incoming message with no linked message whose
                // typical message has answer mode "1". MakeAnswerCommand itself does not check
                // this flag.
                return (this.MessageDirection == DirectitionTypes.Input &&
                        this.LinkedServiceID == null &&
                        this.ProviderMessage.TypicalProviderMessage.AnswerMode.StringID == "1"); // ответное сообщение разрешено
            }
        }

        /// <summary>
        /// Признак "Сообщение группового исходящего документа"
        /// </summary>
        public bool IsGroupOutputMessage
        {
            get
            {
                // An outgoing message with no recipient point is treated as a group message, and
                // IsNoneGroupOutputMessage is its inverse.
                return (this.MessageDirection == DirectitionTypes.Output &&
                        this.ProviderMessage.RecipientPoint == null);
            }
        }

        /// <summary>
        /// Признак "Сообщение НЕ группового исходящего документа"
        /// </summary>
        public bool IsNoneGroupOutputMessage
        {
            get
            {
                return !this.IsGroupOutputMessage;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                // OK, Delete and MakeAnswer all call Show on this service. A resolution failure
                // records U0001 with the type name and terminates the activity.
                this.messageboxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (ResolutionFailedException exc)
            {
                base.ScriptState.AddError("U0001", exc.RequestedTypeName);
                base.Activity.Terminate();
            }
        }

        protected override void OnClose()
        {
            // In read-only mode the script state's errors, including any added by the constructor,
            // are cleared before the base close runs.
            if (this.IsReadOnly)
            {
                base.ScriptState.ErrorCollection.Clear();
            }
            base.OnClose();
        }

        protected override bool OnCanOkCommand()
        {
            // OK is always enabled, so the save confirmation in OnOkCommand is its only gate.
            return true;
        }

        protected override void OnOkCommand()
        {
            bool isSaved = false;
            if (this.messageboxService.Show("Сохранить информационное сообщение?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                isSaved = SaveMessage(false);
            }

            if (isSaved)
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// Deletes the information message through SaveMessage(true) after confirmation. The phase
        /// completes only if the delete committed.
        /// </summary>
        private void DeleteTemplate()
        {
            bool isDelete = false;
            if (this.messageboxService.Show("Удалить информационное сообщение?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                isDelete = SaveMessage(true);
            }

            if (isDelete)
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// Runs Save or Delete on ProviderMessage in one transaction and returns true only after
        /// Commit. Any exception rolls back, shows the errors in the validation form and returns
        /// false.
        /// </summary>
        private bool SaveMessage(bool isDelete)
        {
            bool isSaved = false;

            using (IRSaveProvider saver =
                    REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saver.BeginTransaction(this.ScriptState);
                    if (isDelete)
                        this.ProviderMessage.Delete(saver);
                    else
                        this.ProviderMessage.Save(saver);
                    saver.Commit();
                    isSaved = true;
                }
                catch (RGeneralException exc)
                {
                    saver.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(exc.ErrorCollection);
                }
                catch (Exception exc)
                {
                    saver.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(exc.ToString()).ErrorCollection);
                }
            }
            return isSaved;
        }

        private void MakeAnswer()
        {
            QUARATOR.Business.TypeManager.ITypicalOperation operation = null;
            bool isCreate = false;

            try
            {
                // The reply operation type is looked up first because the prompt shows its name.
                // If the lookup or the prompt throws, the errors are shown, isCreate stays false
                // and nothing is created.
                operation =
                    QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.InformationMessageReply);

                isCreate = this.messageboxService.Show("Запустить операцию '" + operation.Name + "'?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes;
            }
            catch (RGeneralException exc)
            {
                ShowErrors(exc.ErrorCollection);
            }
            catch (Exception exc)
            {
                ShowErrors(new RGeneralException(exc.ToString()).ErrorCollection);
            }

            // Everything below runs only when the user confirmed the prompt.
            if (isCreate)
            {
                IBankOperation answerOperation = null;
                using (IRSaveProvider saver =
                    REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (saver)
                    {
                        try
                        {
                            saver.BeginTransaction(this.ScriptState);

                            // The reply gets a single draft operation document that references
                            // this message by ID and type as its primary object.
                            List<IDraftOperationDocument> opDocs = new List<IDraftOperationDocument>();
                            RDraftOperationDocument opDoc = new RDraftOperationDocument();
                            opDoc.PrimaryObjectID = this.ProviderMessage.ID;
                            opDoc.PrimaryObjectBaseTypeID = this.ProviderMessage.TypeID;
                            opDocs.Add(opDoc);

                            // The null arguments are passed as shown. User, workstation,
                            // department and ODDT come from the current script state.
                            answerOperation = base.OperationEngineHelper.CreateBankOperation(
                                                        saver,
                                                        operation,
                                                        null,
                                                        opDocs,
                                                        null,
                                                        this.ScriptState.User,
                                                        this.ScriptState.Workstation,
                                                        this.ScriptState.Department,
                                                        this.ScriptState.ODDT);
                            // Commit comes before Execute, so the new operation exists in storage
                            // before it runs. If Execute throws, the catch keeps the committed
                            // operation and only shows the errors.
                            saver.Commit();
                            if (answerOperation != null)
                            {
                                base.OperationEngineHelper.ExecuteBankOperation(answerOperation);
                            }
                        }
                        catch (RGeneralException exc)
                        {
                            // Rolling back and clearing answerOperation happen only while the
                            // transaction is still open. Once Commit has run, answerOperation
                            // keeps its value and the parameter step below still runs.
                            if (saver.IsTransactionActive)
                            {
                                saver.Rollback();
                                answerOperation = null;
                            }
                            ShowErrors(exc.ErrorCollection);
                        }
                        catch (Exception exc)
                        {
                            if (saver.IsTransactionActive)
                            {
                                saver.Rollback();
                                answerOperation = null;
                            }
                            ShowErrors(new RGeneralException(exc.ToString()).ErrorCollection);
                        }
                    }
                }

                // isCreate is reused from here on: it becomes true only if the parameter below is
                // committed.
                isCreate = false;
                // This step runs whenever the reply operation exists, even if executing it failed
                // after the commit.
                if (answerOperation != null)
                {
                    using (IRSaveProvider saver =
                        REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        lock (saver)
                        {
                            try
                            {
                                saver.BeginTransaction(this.ScriptState);

                                // A new Boolean parameter with value "1", under the name shown, is
                                // attached to this script's bank operation and to the operation
                                // document with ID OPID.
                                RBankOperationParameter parameter = new RBankOperationParameter();
                                parameter.New = true;
                                parameter.BankOperation = this.ScriptState.BankOperation;

                                ROperationDocument opDoc = new ROperationDocument();
                                opDoc.ID = this.ScriptState.OPID;

                                parameter.OperationDocument = opDoc;
                                parameter.Name = "НеМенятьСтатус";
                                parameter.Type = TypeOfParameter.Boolean;
                                parameter.Value = "1";

                                // The outer catch handles only RGeneralException, so inner
                                // failures are rolled back and rethrown as that type, which is
                                // then shown to the user.
                                try
                                {
                                    parameter.Save(saver);
                                    saver.Commit();
                                    isCreate = true;
                                }
                                catch (RGeneralException excInner)
                                {
                                    if (saver.IsTransactionActive) saver.Rollback();
                                    throw new RGeneralException(excInner.ErrorCollection);
                                }
                                catch (Exception excInner)
                                {
                                    if (saver.IsTransactionActive) saver.Rollback();
                                    throw new RGeneralException(excInner.ToString());
                                }
                            }
                            catch (RGeneralException exc)
                            {
                                ShowErrors(exc.ErrorCollection);
                            }
                        }
                    }
                }

                // The activity ends only when the reply operation and the parameter were both
                // saved. Otherwise the form stays open with the errors shown.
                if (isCreate)
                {
                    base.Activity.Terminate();
                }
            }
        }

        public ICommand MakeAnswerCommand
        {
            get
            {
                // A new command object is created on every read of this property.
                return new RDelegateCommand(
                    delegate()
                    {
                        MakeAnswer();
                    });
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new RDelegateCommand(
                    delegate()
                    {
                        DeleteTemplate();
                    });
            }
        }
    }
}
