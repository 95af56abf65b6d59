/*
 * Drives the form that composes an outgoing or answer provider message for one external system and
 * saves it. The constructor picks the mode from the script's operation documents. No document
 * gives a new outgoing message; an incoming message gives an answer addressed to its sender; any
 * other single document is read as a provider service and gives an outgoing message fixed to that
 * service and its point. The view binds lazily built collections (typical messages, receivers,
 * services, templates, decisions), and each command getter pairs a private action with its
 * condition. The find commands start a separate bank operation whose termination handler adds the
 * chosen point or service, and OK confirms and then saves or group-delivers the message inside one
 * transaction.
 */
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels 
{
    using QUARATOR.View.Core;
    using QUARATOR.Core;
    using System;
    using System.Windows.Input;
    using QUARATOR.Payment.DALDAVEL.Applications.Activities;
    using Common;
    using Activity.Core;
    using Business.TypeManager;
    using ViewModel.Core;
    using System.Collections.Generic;
    using System.Linq;
    using BusinessFactory;
    using Unity.Core;
    using QUARATOR.Business.Core;

    using QUARATOR.Business.ProviderServices;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.External_System;
    using QUARATOR.Collection;

    using QUARATOR.Business.BankOperation;

    using QUARATOR.Engine.Core;


    /// <summary>
    /// ViewModelКласс: создание информационного сообщения
    /// </summary>
    internal class InformationMessageCreateViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Информационное сообщение - входящие сообщения
        /// </summary>
        private const long INFO_MESSAGE_IN = 646;

        /// <summary>
        /// Информационное сообщение - исходящие сообщения
        /// </summary>
        private const long INFO_MESSAGE_OUT = 647;

        /// <summary>
        /// Варианты направления сообщения
        /// </summary>
        public enum OutMessageTypes
        {
            /// <summary>
            /// Исходящее сообщение
            /// </summary>
            Out = 0,
            /// <summary>
            /// Ответное сообщение
            /// </summary>
            Answer = 1
        }
        
        /// <summary>
        /// Вид сообщения
        /// </summary>
        private OutMessageTypes messageType;

        /// <summary>
        /// Типовые сообщения
        /// </summary>
        private RTypicalProviderMessageCollection typicalMessageCollection;
        
        /// <summary>
        /// Имя АС
        /// </summary>
        private string systemName;

        /// <summary>
        /// Список получателей сообщения
        /// </summary>
        private RPointOfServiceCollection receiverList;

        /// <summary>
        /// Список получателей сообщения
        /// </summary>
        private RCollectionView receiverListView;

        /// <summary>
        /// Точка услуги, добавляемая в список получателей
        /// </summary>
        private string addindPointCode = "";

        /// <summary>
        /// Коллекция адполнительных услуг
        /// </summary>
        private RAnyServiceCollection selviceCollection;

        /// <summary>
        /// Сервис отображения сообщений на форме
        /// </summary>
        private IMessageBoxService messageboxService;

        /// <summary>
        /// Услуга провайдера
        /// </summary>
        private RBaseProviderServiceCollection providerServices;

        /// <summary>
        /// Услуга провайдера
        /// </summary>
        private RCollectionView providerServicesView;

        /// <summary>
        /// Выделенная услуга
        /// </summary>
        private RPointOfService selectedPointOfService;

        /// <summary>
        /// Сообщение провайдера
        /// </summary>
        private RProviderMessage providerMessage;

        /// <summary>
        /// Сообщение провайдера
        /// </summary>
        private RProviderMessage inputProviderMessage;

        /// <summary>
        /// Разрешение отправки сообщения по умолчанию
        /// </summary>
        private RStandardCollection decisionCollection;

        /// <summary>
        /// Флаг создания сообщения другой операцией
        /// </summary>
        private bool isCreateByOtherService;

        /// <summary>
        /// Ид. созданного типового сообщения провайдера
        /// </summary>
        private decimal createdTypicalMessageID;

        /// <summary>
        /// Флаг активности шаблонов
        /// </summary>
        private bool isOpenTemplate;

        /// <summary>
        /// Список шаблонов
        /// </summary>
        private RProviderMessageCollection templates;

        /// <summary>
        /// Выбранный шаблон
        /// </summary>
        private RProviderMessage selectedTemplate;


        /// <summary>
        /// Признак доступности выбора точки по ОО
        /// </summary>
        private bool enableFindPoint = true;

        /// <summary>
        ///  Признак доступности выбора услуги по ОО
        /// </summary>
        private bool enableFindService = true;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Действие</param>
        public InformationMessageCreateViewModel(IActivity activity)
            : base(activity)
        {

            // The activity's system name feeds the form header, the ExternalSystems lookup for a
            // new message, the ServiceCollection filter and the lookup of points by code.
            this.systemName = ((InformationMessageCreateActivity)this.Activity).SysName.Value;
            // Default mode. The answer branch below changes it before TypicalMessagesCollection is
            // first read, because that collection is filtered by OutMessageType and cached on
            // first read.
            this.messageType = OutMessageTypes.Out;
          
            // A nonzero ID preselects the typical message and makes IsReadOnlyTypicalMessage true;
            // zero leaves the choice to the user.
            this.createdTypicalMessageID = ((InformationMessageCreateActivity)this.Activity).TypicalMessageID.Value.Value;

            // Any RGeneralException thrown while the message is built, including the
            // document-count check below, goes to the script errors and ends the activity.
            try
            {
                // No operation documents means a new outgoing message that is not tied to any
                // service.
                if (this.ScriptState.OperationDocuments.Count == 0)
                {
                    //Действие создано без операции
                    this.providerMessage = new RProviderMessage();
                    // providerMessage must exist before the TypicalMessage setter runs below,
                    // because that setter writes into it.
                    this.providerMessage.Create(INFO_MESSAGE_OUT);

                    // Обновление начального документа в соответствии c выбранным кодом АС
                    this.providerMessage.ExternalSystemName = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(this.systemName);

                    // This first read builds and caches the typical message collection for the Out
                    // direction.
                    if (this.TypicalMessagesCollection != null && this.TypicalMessagesCollection.Count > 0)
                    {
                        // Only a nonzero preset ID is looked up; a zero ID goes straight to the
                        // fallback below.
                        if (this.createdTypicalMessageID != 0)
                        {
                            this.TypicalMessage = this.TypicalMessagesCollection.FindTypicalProviderMessageByID(this.createdTypicalMessageID);

                        }

                        // When no typical message is set by now, because the preset ID was zero or
                        // was not in the filtered collection, the first entry is used.
                        if (this.TypicalMessage == null)
                        {
                            this.TypicalMessage = this.TypicalMessagesCollection[0];
                            // Resetting the ID makes IsReadOnlyTypicalMessage false, so the user
                            // can still change the fallback choice.
                            this.createdTypicalMessageID = 0;
                        }

                    }



                }
                else if (this.ScriptState.OperationDocuments.Count == 1)
                {
                    // Exactly one document: its primary object ID and type decide between
                    // answering an incoming message and writing about a provider service.
                    decimal id = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
                    decimal typeID = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                    this.providerMessage = new RProviderMessage();
                    // In both branches the new message is created with the outgoing type; the
                    // document only supplies context.
                    this.providerMessage.Create(INFO_MESSAGE_OUT);
                    // An incoming-message document turns this into an answer; any other type is
                    // read as a provider service.
                    if (typeID == INFO_MESSAGE_IN)
                    {
                        // Создание ответного сообщения
                        messageType = OutMessageTypes.Answer;
                        // The incoming message supplies the external system, the link back to
                        // itself and, as the only receiver, its sender point.
                        RProviderMessage documetn = RBusinessObjectFactory.Current.GetObject(id, typeID) as RProviderMessage;
                        this.providerMessage.ExternalSystemName = documetn.ExternalSystemName;
                        this.providerMessage.LinkedMessage = documetn;
                        // Adds to receiverList directly, which is null until ReceiverCollection
                        // has been read once, so that getter is read first.
                        RCollectionView answerReceivers = this.ReceiverCollection;
                        this.receiverList.Add(documetn.SenderPoint);

                        // messageType is already Answer, so this first read filters by the answer
                        // direction value, and the incoming message's own typical message is
                        // looked up in that set.
                        if (this.TypicalMessagesCollection != null && this.TypicalMessagesCollection.Count > 0)
                        {
                            this.TypicalMessage = this.TypicalMessagesCollection.FindTypicalProviderMessageByID(documetn.TypicalProviderMessage.ID);

                        }

                        // This object is kept for AcceptTemplate, which quotes the original text
                        // again above any template text.
                        inputProviderMessage = RBusinessObjectFactory.Current.GetObject(id, typeID) as RProviderMessage;

                        if (inputProviderMessage != null)
                        {
                            // The original text is placed between begin and end markers, and the
                            // user writes below them.
                            this.MessageBody = "<----- Original messsage begin ----->\n\n" + inputProviderMessage.Message.Value;
                            this.MessageBody += "\n\n<----- Original messsage end ----->\n\n";
                        }
                        
                    }
                    else
                    {
                        // Создание из карточки услуги
                        isCreateByOtherService = true;

                        // isCreateByOtherService, set just above, disables every command that
                        // edits receivers or services, so the service and point taken from this
                        // document stay fixed.
                        RBaseProviderService service = RBusinessObjectFactory.Current.GetObject(id, typeID) as RBaseProviderService;

                        // SelectedService and AddingServiceCode both write straight into
                        // providerMessage, as its typical service and its CNR.
                        this.SelectedService = service.TypicalService;
                        this.AddingServiceCode = service.Name;
                        // Adds to providerServices and receiverList directly, which stay null until
                        // ProviderServices and ReceiverCollection have been read once, so those getters
                        // are read first.
                        RCollectionView serviceView = this.ProviderServices;
                        RCollectionView serviceReceivers = this.ReceiverCollection;
                        // The service is added directly, not through GetService, so no CNR lookup
                        // or typical-service match takes place.
                        this.providerServices.Add(service);

                        this.receiverList.Add(service.PointOfService);

                        // For a service, the external system comes from the provider system name
                        // of its typical service, not from the activity's system name.
                        this.providerMessage.ExternalSystemName = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(service.TypicalService.ProviderSysName);
        

                        // Same preset-or-first choice of typical message as in the no-document
                        // branch.
                        if (this.TypicalMessagesCollection != null && this.TypicalMessagesCollection.Count > 0)
                        {
                            if (this.createdTypicalMessageID != 0)
                            {
                                this.TypicalMessage = this.TypicalMessagesCollection.FindTypicalProviderMessageByID(this.createdTypicalMessageID);
                            }


                            if (this.TypicalMessage == null)
                            {
                                this.TypicalMessage = this.TypicalMessagesCollection[0];
                            }
                        }

                    }
                }
                else
                {
                    // Two or more documents are rejected. The catch below turns this into a script
                    // error and ends the activity.
                    throw new RGeneralException("Количество операционных документов по операции не равно одному");
                }

                // Every path that reaches this line records the current script user on the
                // message.
                this.providerMessage.User = (RUser)this.ScriptState.User;

            }
            catch (RGeneralException e)
            {
                // The exception's errors are appended to the script state's error collection and
                // the activity is ended; no dialog is shown here.
                this.ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                this.Activity.Terminate();
            }

        }


        /// <summary>
        /// Провайдер сообщение
        /// </summary>
        public RProviderMessage ProviderMessage
        {
            // The message being edited. Most other properties read and write through it instead of
            // keeping their own fields.
            get { return this.providerMessage; }

        }


        /// <summary>
        /// Вариант формирования сообщения
        /// </summary>
        public OutMessageTypes OutMessageType
        {
            // The view can only read this. The constructor is the only place that changes the
            // mode.
            get { return this.messageType; }
            
        }

        /// <summary>
        /// Заголовок формы
        /// </summary>
        public string HeaderText
        {
            get
            {

                // The header is the system name, a colon, then the caption for the current mode.
                return systemName + ": " + (this.messageType == OutMessageTypes.Out ? "Исходящее сообщение" : "Ответное сообщение");
            }
        }

        #region typicalMessage

        /// <summary>
        /// Основная коллекция типовых сообщений
        /// </summary>
        public RTypicalProviderMessageCollection TypicalMessagesCollection
        {
            get
            {
                // Built on first read and cached. Nothing resets it, so the OutMessageType at that
                // moment decides which typical messages are offered.
                if (this.typicalMessageCollection == null)
                {
                    RTypicalProviderMessageCollection fullCollection = new RTypicalProviderMessageCollection();
                    fullCollection.Load();

                    // Найти входящие типовые сообщения
                    decimal inputType = (this.OutMessageType == OutMessageTypes.Out ? 2 : 1); // TypicalMessageDirection

                    // Out mode keeps the typical messages whose Direction ID is 2, Answer mode
                    // those with ID 1. The full loaded set is dropped once it is filtered.
                    IEnumerable<RTypicalProviderMessage> datumInput = from entry in fullCollection where entry.Direction.ID == inputType select entry;

                    this.typicalMessageCollection = new RTypicalProviderMessageCollection(datumInput);

                   
                }

                return this.typicalMessageCollection;
            }


        }

        /// <summary>
        /// Типовое сообщение
        /// </summary>
        public RTypicalProviderMessage TypicalMessage 
        {
            set
            {
                // The value is stored on providerMessage, not in a field, so it is saved with the
                // message.
                this.providerMessage.TypicalProviderMessage = value;
                this.RaisePropertyChanged(() => TypicalMessage);

                // Whether receivers and a service are needed depends on the typical message's
                // delivery and link modes, so both flags are raised again.
                this.RaisePropertyChanged(() => IsNeedReceiverList);
                this.RaisePropertyChanged(() => IsNeedService);
                
                // Clearing templates makes the next Templates read rebuild the list for the new
                // typical message and choose its selection again. CanUseTemplate is raised for the
                // same reason.
                this.templates = null;
                this.RaisePropertyChanged(() => this.Templates);
                this.RaisePropertyChanged(() => this.CanUseTemplate);

            }
            get
            {
                return this.providerMessage.TypicalProviderMessage;
            }
        }


        /// <summary>
        /// Признак необходимости указывать точку
        /// </summary>
        public bool IsNeedReceiverList // вид взаимодействия, доставка всем, или ОО/услуга
        {
            get
            {
                // Short-circuit: in Out mode with no typical message the left part is false, so
                // DeliveryMode is never read and the result is false. A typical message whose
                // DeliveryMode StringID is "0" needs a receiver list, which matches the
                // group-delivery branch in OnOkCommand.
                return ((this.OutMessageType != OutMessageTypes.Out || this.TypicalMessage != null) && this.TypicalMessage.DeliveryMode.StringID == "0");
            }
        }

        /// <summary>
        /// Код точки для добавления в список получателей
        /// </summary>
        public string AddindPointCode
        {
            set 
            {
                // Clearing this to an empty string makes AddServicePointToReceiverListCanExecute
                // false.
                this.addindPointCode = value;


                this.RaisePropertyChanged(() => AddindPointCode);
            }

            get
            {
                return this.addindPointCode;
            }
        }

        /// <summary>
        /// Получатели сообщения
        /// </summary>
        public RCollectionView ReceiverCollection
        {
            get
            {
                // The list and its view are created together on first read, and the view wraps
                // that same list instance. Commands and handlers add to and remove from
                // receiverList directly.
                if (this.receiverListView == null)
                {
                    this.receiverList = new RPointOfServiceCollection();
                    this.receiverListView = new RCollectionView(this.receiverList);
                }
               
                return this.receiverListView;
            }
        }


        /// <summary>
        /// Выделенная точка
        /// </summary>
        public RPointOfService SelectedPointOfService
        {
            set
            {
                // Set from the view's selection. DeleteServicePointToReceiverList removes this
                // point, and its condition requires it to be non-null.
                this.selectedPointOfService = value;
            }
            get
            {
                return this.selectedPointOfService;
            }
        }



        /// <summary>
        /// Признак необходимости указывать востребованную услугу
        /// </summary>
        public bool IsNeedService // вид взаимодействия, доставка всем, или ОО/услуга
        {
            get
            {
                // Same short-circuit as IsNeedReceiverList, but true when the typical message's
                // ServiceLinkMode StringID is "1".
                return ((this.OutMessageType != OutMessageTypes.Out || this.TypicalMessage != null) && this.TypicalMessage.ServiceLinkMode.StringID == "1");
            }
        }

        /// <summary>
        /// Коллекция выбора услуги
        /// </summary>
        public RAnyServiceCollection ServiceCollection
        {
            get
            {
                if (this.selviceCollection == null)
                {
                    // The services offered are limited by the activity's system name and loaded
                    // once, on first read.
                    this.selviceCollection = new RAnyServiceCollection(this.systemName);                 
                    this.selviceCollection.Load();
                    
                }
                return this.selviceCollection;
            }
        }

        /// <summary>
        /// Выделенная востребованная услуга
        /// </summary>
        public RAnyService SelectedService
        {
            set
            {
                // Stored on the message. GetService later keeps only the found services whose
                // typical service ID equals this one's.
                this.providerMessage.TypicalProviderService = value;
                this.RaisePropertyChanged(()=>SelectedService);
            }
            get
            {
                return this.providerMessage.TypicalProviderService;
            }
        }

        /// <summary>
        /// Код услуги для добавления
        /// </summary>
        public string AddingServiceCode
        {
            set
            {
                // The code is kept in the message's CNR, so it is saved with the message, and it
                // is the key GetService searches by.
                this.providerMessage.CNR = value;               
                this.RaisePropertyChanged(() => AddingServiceCode);
            }

            get
            {
                return this.providerMessage.CNR;
            }
        }
        /// <summary>
        /// Коллекция услуг
        /// </summary>
        public RCollectionView ProviderServices
        {
            get
            {
                // Created lazily, like ReceiverCollection. providerServices stays null until this
                // is read, yet GetService, ClearService and the find handler use the field
                // directly.
                if (this.providerServicesView == null)
                {
                    this.providerServices = new RBaseProviderServiceCollection();
                    this.providerServicesView = new RCollectionView(this.providerServices);
                }

                return this.providerServicesView;
            }
        }


        /// <summary>
        /// Признак наличия услуг
        /// </summary>
        public bool HasService
        {
            get
            {

                // Reads through ProviderServices so the collection exists. A nonzero count blocks
                // both search commands and enables clearing.
                return (this.ProviderServices.Count > 0);
            }
        }

        #endregion



        /// <summary>
        /// Разрешение отправки сообщения
        /// </summary>
        public IStandardCollection DecisionCollection
        {
            get
            {
                // Built once, on first read, from the current TypicalMessage. The TypicalMessage
                // setter does not clear it.
                if (this.decisionCollection == null)
                {
                    // Сформировать список разрешений
                    string sID = this.TypicalMessage.ID.ToString();
                    // Keeps only the decisions whose StringID equals the typical message ID as
                    // text, so each typical message has its own set of allowed decisions.
                    IStandardCollection avaliableDecisions = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.DecisionsForIncomingProviderMessage);
                    IEnumerable<IStandardCollectionItem> items = from entry in avaliableDecisions where entry.StringID == sID select entry;
                    this.decisionCollection = new RStandardCollection(items);
                }


                return this.decisionCollection;
            }
        }


        /// <summary>
        /// Признак определенности типового сообщения
        /// </summary>
        public bool IsReadOnlyTypicalMessage
        {
            get
            {
                // Locked for answers and for a nonzero preset ID. The constructor zeroes the ID
                // when it falls back to the first entry.
                return ( this.OutMessageType == OutMessageTypes.Answer || this.createdTypicalMessageID != 0);
            }
        }

        /// <summary>
        /// Признак заполняемости колекции получателей
        /// </summary>
        public bool IsEditableReceiver
        {
            get
            {
                // Receivers can be edited only for outgoing messages that were not built from a
                // service card. The point command conditions repeat this test.
                return !this.isCreateByOtherService && this.OutMessageType == OutMessageTypes.Out;
            }
        }

        /// <summary>
        /// Коллекция приложенных программных файлов
        /// </summary>
        public ROwnerFileObjectCollection AttachedFiles
        {
            get
            {
                // The message's own file collection; AcceptTemplate replaces its contents.
                return this.providerMessage.AttachedFiles;
            }
        }

        /// <summary>
        /// Коллекция шаблонов
        /// </summary>
        public RProviderMessageCollection Templates
        {
            get
            {
                if (this.templates == null)
                {
                    // Only templates whose Direction ID is 2 are offered. That is the same value
                    // Out mode uses to filter typical messages.
                    IEnumerable<RProviderMessage> items = from entry in
                                                          this.TypicalMessage.Templates
                                                          where entry.Direction.ID == 2
                                                 select entry;


                    this.templates = new RProviderMessageCollection(items);

                    // Reading this property has a side effect. A single template is selected at
                    // once; otherwise the selection is cleared, so a template left from an earlier
                    // typical message cannot be accepted.
                    if (this.templates.Count == 1)
                    {
                        SelectedTemplate = this.templates[0];
                    }
                    else
                    {
                        SelectedTemplate = null;
                    }

                }
                return this.templates;
            }
        }

        /// <summary>
        /// Признак наличия шаблонов
        /// </summary>
        public bool CanUseTemplate
        {
            get
            {
                // Forces Templates to be rebuilt if it was cleared, which can change
                // SelectedTemplate as well.
                return this.Templates.Count > 0;
            }
        }

        /// <summary>
        /// Признак открытия полного списка сообщений
        /// </summary>
        public bool IsOpenTemplate
        {
            get
            {
                return this.isOpenTemplate;
            }
            set
            {
                // Changed only by ShowTemplate and CloseTemplate, which AcceptTemplate also calls.
                this.isOpenTemplate = value;
                this.RaisePropertyChanged(() => IsOpenTemplate);

            }
        }


        /// <summary>
        /// Выделенный шаблон
        /// </summary>
        public RProviderMessage SelectedTemplate
        {
            get
            {
                return this.selectedTemplate;
            }
            set
            {
                this.selectedTemplate = value;
                this.RaisePropertyChanged(() => this.SelectedTemplate);
        
            }
        }
     

        /// <summary>
        /// Текст сообщения (легкий доступ к тексту сообщения для редактирования)
        /// </summary>
        public string MessageBody
        {
            get
            {
                // A shortcut to providerMessage's text. Each write raises a MessageBody change,
                // including the several writes AcceptTemplate makes in a row.
                return this.ProviderMessage.Message.Value;
            }
            set
            {
                this.ProviderMessage.Message.Value = value;
                this.RaisePropertyChanged(() => MessageBody);
                
            }

        }


        /// <summary>
        /// Признак доступности выбора точки по ОО
        /// </summary>
        public bool EnableFindPoint
        {
            get
            {
                return enableFindPoint;
            }
            set
            {
                // Set to false while a point-search operation runs and back to true by its
                // termination handler. FindServicePointToReceiverListCanExecute checks it, so this
                // view model starts only one point search at a time.
                this.enableFindPoint = value;
                this.RaisePropertyChanged(() => EnableFindPoint);

            }
        }

        /// <summary>
        ///   Признак доступности выбора услуги по ОО
        /// </summary>
        public bool EnableFindService
        {
            get
            {
                return enableFindService;
            }
            set
            {
                // Same scheme as EnableFindPoint, for the service-search operation and
                // FindServiceCanExecute.
                this.enableFindService = value;
                this.RaisePropertyChanged(() => this.EnableFindService);

            }
        }

        #region Команды для точек

        /// <summary>
        /// Добавление точки (по коду) в список получателей
        /// </summary>
        public ICommand AddPointOfServiceCommand
        {
            get
            {
                // Each read builds a new command object from a private action and its condition
                // method.
                return new RDelegateCommand(() => AddServicePointToReceiverList(), () => AddServicePointToReceiverListCanExecute());
            }
        }


        /// <summary>
        /// Удаление точки списка получателей
        /// </summary>
        public ICommand DeletePointOfServiceCommand
        {
            get
            {
                // Removes the selected point; it is allowed only while the receiver list is
                // editable.
                return new RDelegateCommand(() => DeleteServicePointToReceiverList(), () => DeleteServicePointToReceiverListCanExecute());
            }
        }

        /// <summary>
        /// Поиск точки услуги, включения её в список получателей
        /// </summary>
        public ICommand FindPointOfServiceCommand
        {
            get
            {
                // Starts a separate point-search operation. Its result arrives later through
                // FindServicePointActivity_Terminated.
                return new RDelegateCommand(() => FindServicePointToReceiverList(), () => FindServicePointToReceiverListCanExecute());
            }
        }


        #endregion

        #region Команды для услуг

        /// <summary>
        /// Команда поиска услуги
        /// </summary>
        public ICommand GetServiceCommand
        {
            get
            {
                // Looks up services by the typed CNR code, filtered by the selected typical
                // service.
                return new RDelegateCommand(() => GetService(), () => GetServiceCanExecute());
            }
        }


        /// <summary>
        /// Команда очистки загруженных услуг
        /// </summary>
        public ICommand ClearServiceCommand
        {
            get
            {
                // Empties the loaded service list so a new search can run.
                return new RDelegateCommand(() => ClearService(), () => ClearServiceCanExecute());
            }
        }

        /// <summary>
        /// Команда поиска услуги по ОО
        /// </summary>
        public ICommand FindServiceCommand
        {
            get
            {
                // Starts a separate service-search operation, with the result handled in
                // FindServiceActivity_Terminated.
                return new RDelegateCommand(() => FindService(), () => FindServiceCanExecute());
            }
        }

        #endregion

        #region Команды по работе с шаблоном
        /// <summary>
        /// Команда подключения шаблонов к сообщению
        /// </summary>
        public ICommand ShowTemplateCommand
        {
            get
            {
                // Only an action delegate is passed here; no condition method is given.
                return new RDelegateCommand(() => ShowTemplate());
            }
        }

        /// <summary>
        /// Команда отключения шаблонов к сообщению
        /// </summary>
        public ICommand CloseTemplateCommand
        {
            get
            {
                return new RDelegateCommand(() => CloseTemplate());
            }
        }

        /// <summary>
        /// Команда использования выбранного шаблона
        /// </summary>
        public ICommand AcceptTemplateCommand
        {
            get
            {
                // Accepting needs a selected template. Templates may set one on its own when
                // exactly one template exists.
                return new RDelegateCommand(() => AcceptTemplate(), () => CanAcceptTemplate());
            }
        }
        #endregion


        /// <summary>
        /// Действия при инициализации модели представлений.
        /// </summary>
        protected override void OnInitialize()
        {
            // Base initialization runs before the message box service is resolved.
            base.OnInitialize();

            try
            {
                
                // The service is used for the OK confirmation and for the point-lookup warnings.
                this.messageboxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();

            }
            catch (ResolutionFailedException ex)
            {
                
                // A failed resolution records error U0001 with the requested type name and ends
                // the activity.
                this.ScriptState.AddError("U0001", ex.RequestedTypeName);
                this.Activity.Terminate();
            }

        }


        /// <summary>
        /// Действия, которые необходимы при выборе дальнейшего перехода в переходе
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // OK is always enabled. A missing receiver list is caught inside OnOkCommand instead.
            return true;
        }

        /// <summary>
        /// Действия, производимые при получении команды ОК
        /// </summary>
        protected override void OnOkCommand()
        {

            // Stays false unless the transaction commits, so a No answer or any error skips
            // base.OnOkCommand.
            bool exit = false;

            // Добавить запрос о формировании сообщения
            string question = (this.messageType == OutMessageTypes.Out ? "Сформировать исходящее сообщение?" : "Сформировать ответное сообщение?");
            // The question's wording follows the mode, and only Yes goes on to saving.
            MessageBoxServiceResult mbsr = this.messageboxService.Show(question, "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);

            if (mbsr == MessageBoxServiceResult.Yes)
            {
                // One save provider covers the whole save, and the using block releases it on
                // every path.
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState);

                        // Out mode branches on the typical message's delivery mode. Answer mode
                        // always group-delivers to receiverList, which the constructor filled with
                        // the sender point.
                        if (this.messageType == OutMessageTypes.Out)
                        {
                            // Доставка сообщения
                            if (providerMessage.TypicalProviderMessage.DeliveryMode.StringID == "0")
                            {
                                // Доставить в несколько точек сообщения

                                if (this.receiverList.Count == 0)
                                {
                                    // Group delivery with no receivers is rejected before anything
                                    // is written. The catch rolls back the open transaction and
                                    // shows this error.
                                    throw new RGeneralException("Не задан список получателей сообщения");
                                }

                                // Group delivery receives the message, the receivers, the script
                                // state and this provider, so its writes share the open
                                // transaction.
                                RProviderMessage.GroupDeliveryMessage(providerMessage, receiverList, ScriptState, provider);

                            }
                            else
                            {
                                // Доставка одному получателю            
                                providerMessage.Direction = RProviderServicesCollectionPull.GetTypicalProviderMessageDirections().FindByID(2);
                                // Single-recipient delivery sets Direction ID 2 and takes the
                                // typical message's external system, replacing the one set in the
                                // constructor.
                                providerMessage.ExternalSystemName = providerMessage.TypicalProviderMessage.ExternalSystemName;

                                // Сохранить сообщение
                                providerMessage.RegistrationDate = null;
                                // RegistrationDate is cleared just before this single message is
                                // saved.
                                providerMessage.Save(provider);
                            }


                        }
                        else
                        {
                            // Только ответное сообщение
                            if (this.receiverList.Count == 0)
                            {
                                // An answer with no receiver, for instance after its sender point
                                // was missing, is rejected the same way.
                                throw new RGeneralException("Не определен получатель сообщения");
                            }
                            RProviderMessage.GroupDeliveryMessage(providerMessage, receiverList, ScriptState, provider);

                        }


                        // The commit runs only after delivery or save finished without an
                        // exception. exit then lets the base OK handling run.
                        provider.Commit();
                        exit = true;
                    }
                    catch (RGeneralException ex)
                    {
                        // Business errors are logged, rolled back if the transaction is still
                        // open, and shown with their own error collection.
                        REnvironment.Current.Protocol.PutExceptionMessage(ex);
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(ex);
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        // Any other exception is wrapped as a general exception built from its
                        // full text, so it is shown the same way.
                        REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);

                    }

                }

            }


            if (exit)
            {
                base.OnOkCommand();
            }

        }


        /// <summary>
        /// Добавить точку в список получателей
        /// </summary>
        private void AddServicePointToReceiverList()
        {
            
            // Duplicates are checked by code against receiverList first. A code already in the
            // list only shows a warning.
            if (this.receiverList.FindPointByCode(this.AddindPointCode) == null)
            {
                // The point is looked up by code within the activity's external system.
                RPointOfService receiver =RPointOfService.GetPointOfService(this.AddindPointCode, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(this.systemName));
                
                if (receiver != null)
                {
                    this.receiverList.Add(receiver);
                    // Clearing the code disables the add command until a new code is typed.
                    this.AddindPointCode = "";
                }
                else
                {
                    // An unknown code leaves both the list and the typed code unchanged.
                    messageboxService.Show("Точка с кодом " + AddindPointCode + " не найдена!", "Внимание", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);


                }

            }
            else
            {

                messageboxService.Show("Точка с кодом " + AddindPointCode + " уже задана!", "Внимание", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
            }
        }


        /// <summary>
        /// Добавить точку в список получателей, условие выполнения
        /// </summary>
        private bool AddServicePointToReceiverListCanExecute()
        {

            // Needs a non-empty code and an editable outgoing receiver list. The blank value
            // tested here is an empty string, not null.
            return (this.AddindPointCode != "" && !this.isCreateByOtherService && this.OutMessageType == OutMessageTypes.Out);
        }


        /// <summary>
        /// Найти точку для добавления в список получателей
        /// </summary>
        private void FindServicePointToReceiverList()
        {
                      
            // TypicalOperationSystemName.FIND_POINT_BY_CODE 373

            bool startOP = FindObjectByStartOperation(TypicalOperationSystemName.FIND_POINT_BY_CODE, FindServicePointActivity_Terminated);
            // Search is disabled only if the operation really started. If starting failed, the
            // command stays usable.
            if (startOP)
            {
                this.EnableFindPoint = false;
            }

        }

        /// <summary>
        /// Найти точку для добавления в список получателей, условие 
        /// </summary>
        private bool FindServicePointToReceiverListCanExecute()
        {

            // Allowed only for editable outgoing receivers and while no point search is running.
            return (!this.isCreateByOtherService && this.OutMessageType==OutMessageTypes.Out && this.EnableFindPoint);
        }


        /// <summary>
        /// Обработка действия по получению точки по ОО
        /// </summary>
        /// <param name="sender">Действие</param>
        private void FindServicePointActivity_Terminated(IActivity sender)
        {
            //0 - выполнили
            // 1 отменили
            if (sender.Result.Status == ActivityResultStatus.Finish)
            {
                // The finished operation returns the chosen point's ID. Zero means nothing was
                // selected and is ignored; any other status skips straight to re-enabling.
                decimal pointID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                if (pointID != 0)
                {
                    // The point is loaded by ID with object type 33, as the inline note says. A
                    // null result shows a not-found message.
                    RPointOfService service = RBusinessObjectFactory.Current.GetObject(pointID, 33) as RPointOfService; // 33 - RPointOfServiceCollection
                    if (service != null)
                    {
                        // The same duplicate-by-code rule as for adding a point by code applies.
                        if (this.receiverList.FindPointByCode(service.Code) == null)
                        {
                            this.receiverList.Add(service);
                        }
                        else
                        {
                            messageboxService.Show("Точка с кодом " + service.Code + " уже задана!", "Внимание", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
     
                        }


                    }
                    else
                    {
                        messageboxService.Show("Точка с ИД " + pointID + " не найдена!", "Внимание", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                    }

                }

            }


            // Re-enabled on every termination, whether finished or cancelled, so the search can be
            // started again.
            this.EnableFindPoint = true;
        }

        /// <summary>
        /// Найти услугу для добавления в список услуг 
        /// </summary>
        private void FindService()
        {
            
            // TypicalOperationSystemName.FIND_SERVICE 365

            bool startOP = FindObjectByStartOperation(TypicalOperationSystemName.FIND_SERVICE, FindServiceActivity_Terminated);
            // Disabled only after a successful start, mirroring the point search.
            if (startOP)
            {
                this.EnableFindService = false;
            }


        }

        /// <summary>
        /// Найти услугу для добавления в список услуг, условие 
        /// </summary>
        private bool FindServiceCanExecute()
        {
            // Searching is allowed only while no service is loaded, the message did not come from
            // a service card and no service search is running.
            return (!this.HasService && !this.isCreateByOtherService && this.EnableFindService);
        }



        /// <summary>
        /// Обработка действия по получению услуги по ОО
        /// </summary>
        /// <param name="sender">Действие</param>
        private void FindServiceActivity_Terminated(IActivity sender)
        {
            //0 - выполнили
            // 1 отменили
            if (sender.Result.Status == ActivityResultStatus.Finish)
            {
                // Same result convention as the point search: a zero ID means no selection.
                decimal serviceID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                if (serviceID != 0)
                {
                    // After this handler the list holds exactly one service, because old entries
                    // are cleared before the found one is added.
                    this.providerServices.Clear();
                    RBaseProviderService target = new RBaseProviderService(serviceID);

                    this.providerServices.Add(target);
                    // The found service's name becomes the CNR code and its typical service the
                    // selected service, so the search fields agree with the list.
                    this.AddingServiceCode = target.Name;
                    this.SelectedService = target.TypicalService;

                    // HasService is raised because the list now holds one entry.
                    this.RaisePropertyChanged(() => this.HasService);
                }

            }

            // Re-enabled on every termination, as in the point handler.
            this.EnableFindService = true;
        }

        /// <summary>
        /// Поиск точки или  услуги по ОО
        /// </summary>
        /// <param name="operationName">Имя бизнес операции</param>
        /// <param name="terminatedActiviteHandler">обработчик </param>
        private bool FindObjectByStartOperation(TypicalOperationSystemName operationName, TerminateEventHandler terminatedActiviteHandler)
        {

            // Returns true only when the operation definition was found and the operation was
            // created, committed and launched.
            bool startOP = false;

            ITypicalOperation findOP = null;
            try
            {
                // First stage: fetch the operation definition. On failure the errors are shown and
                // startOP stays false, which skips the second stage.
                findOP = RTypicalOperation.GetOperation(operationName);
                startOP = true;
            }
            catch (RGeneralException ex)
            {

                REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
                
            }
            

            if (startOP)
            {

                // Reset so that the second stage must succeed on its own.
                startOP = false;
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {

                        provider.BeginTransaction(this.ScriptState);

                        // Создание операции 2 в 1, двигаемся по пути ручных параметров
                        RNamedNullableValueList opInput = new RNamedNullableValueList();
                        // The operation input holds a single named flag, ВыбиратьОбъект, set to
                        // true.
                        RNamedNullableValue objectSelecting = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                        opInput.Add(objectSelecting);


                        // The bank operation is created inside the transaction with the script's
                        // user, workstation, department and ODDT, and with null for the two other
                        // object arguments.
                        IBankOperation operation = this.OperationEngineHelper.CreateBankOperation(provider, findOP, null, null, opInput, this.ScriptState.User, this.ScriptState.Workstation, this.ScriptState.Department, this.ScriptState.ODDT);


                        // Запуск
                        provider.Commit();
                        // Commit comes before execution, so the created operation is stored before
                        // it runs. The handler is passed along so it is called when the launched
                        // activity terminates.
                        this.OperationEngineHelper.ExecuteBankOperation(operation, terminatedActiviteHandler);

                        startOP = true;

                    }
                    catch (RGeneralException ex)
                    {

                        // Rollback runs only if the transaction is still open, for instance when
                        // the failure came before the commit.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);

                    }

                }
            }

            return startOP;

        }


        /// <summary>
        /// Удалить точку из списка получателей
        /// </summary>
        private void DeleteServicePointToReceiverList()
        {
                // Removes the selected point; the condition has already checked that a selection
                // exists.
                this.receiverList.Remove(SelectedPointOfService);
        }


        /// <summary>
        /// Удалить точку спиcка получателей, условие выполнения
        /// </summary>
        private bool DeleteServicePointToReceiverListCanExecute()
        {

            return this.SelectedPointOfService != null && !this.isCreateByOtherService && this.OutMessageType == OutMessageTypes.Out;
        }


        /// <summary>
        /// Поиск услуги
        /// </summary>
        private void GetService() 
        {
          
            // The list is emptied first, so a search that finds no match leaves HasService false.
            this.providerServices.Clear();
            RBaseProviderServiceCollection scSerivces = RBaseProviderServiceCollection.GetBaseProviderServiceCollectionByCNR(this.AddingServiceCode);
            
            foreach (RBaseProviderService service in scSerivces)
            {
                // Only services whose typical service matches the selected one are kept, and with
                // no selected service nothing is added. Example: if the code returns three
                // services and one of them shares the selected typical service ID, the list ends
                // with that one.
                if (this.SelectedService != null && service.TypicalService.ID == this.SelectedService.ID)
                {
                    this.providerServices.Add(service);
                }

            }

            this.RaisePropertyChanged(() => HasService);
        }


        /// <summary>
        /// Нужно ли выполнить поиск услуги
        /// </summary>
        private bool GetServiceCanExecute()
        {

            // Requires a code, no loaded service and a message that was not created from a service
            // card.
            return this.AddingServiceCode != "" && !this.HasService && !this.isCreateByOtherService;
        }


        /// <summary>
        /// Очистка наденной услуги, если 1
        /// </summary>
        private  void ClearService()
        {
            // HasService is raised after clearing so a new search can be made.
            this.providerServices.Clear();
            this.RaisePropertyChanged(() => HasService);

        }


        /// <summary>
        /// Очистка наденной услуги, если 1, условие выполнения
        /// </summary>
        private bool ClearServiceCanExecute()
        {

            // Clearing is allowed only when a service is loaded and the message did not come from
            // a service card.
            return this.HasService && !this.isCreateByOtherService;
        }

        /// <summary>
        /// Отобразить шаблоны сообщений
        /// </summary>
        private void ShowTemplate()
        {
            this.IsOpenTemplate = true;
        }

        /// <summary>
        /// Скрыть шаблоны сообщений
        /// </summary>
        private void CloseTemplate()
        {
            this.IsOpenTemplate = false;
        }


        /// <summary>
        /// Применить выбранный шаблон
        /// </summary>
        private void AcceptTemplate()
        {
            //Применить выделенный шаблон
            this.ProviderMessage.Subject = string.Empty;
            // The subject is emptied and then joined with the template subject, so the result
            // equals the template's subject.
            this.ProviderMessage.Subject = this.ProviderMessage.Subject + this.SelectedTemplate.Subject;

            // The body is rebuilt from scratch, which discards what the user typed.
            this.MessageBody = string.Empty;
            
            // For answers the quoted original is restored first, so applying a template keeps the
            // quote above the template text.
            if (this.messageType == OutMessageTypes.Answer && this.inputProviderMessage != null)
            {
                this.MessageBody = "<----- Original messsage begin ----->\n\n" + inputProviderMessage.Message.Value;
                this.MessageBody += "\n\n<----- Original messsage end ----->\n\n";
            }
            
            this.MessageBody += this.SelectedTemplate.Message.Value;


            // Attachments are replaced, not merged. The current files are cleared and each
            // template file is added as a Clone, not as the template's own object.
            this.ProviderMessage.AttachedFiles.Clear();
                
            foreach (var item in this.SelectedTemplate.AttachedFiles)
            {
                this.ProviderMessage.AttachedFiles.Add((RFileObject)item.Clone());
            }


            // The template panel closes once the template is applied.
            this.CloseTemplate();
        }
        

        /// <summary>
        /// Возможность использовать выделенный шаблон
        /// </summary>
        private bool CanAcceptTemplate()
        {
            // A selected template is the only condition; Templates clears it whenever there is not
            // exactly one template to choose.
            return !(this.SelectedTemplate == null);
        }


    }
}
