using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Address;
using QUARATOR.BankOperation;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Interfaces;
using QUARATOR.Business;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Business.Client.Services;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.DALDAVEL;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel карточки клиента
    /// </summary>
    public class ClientViewModel : PhysicalPersonViewModel
    {
        #region Поля

        /// <summary>
        /// Нужно сохранить новое соответствие типов активных документов
        /// </summary>
        private Boolean m_bNeedToSaveActiveDocumentChange = false;

		/// <summary>
		/// Нужно сохранить информацию о вхождениях клиента в стоп-листы
		/// </summary>
		private Boolean m_bNeedToSaveClientStoplistInfo = false;

		/// <summary>
		/// Нужно добавить запись в журнал проверок клиента на вхождение в стоп-лист
		/// </summary>
		private Boolean m_bNeedToAddStoplistCheckProtocol = false;

		/// <summary>
		/// Режим обслуживания
		/// </summary>
		private Boolean m_bIsServiceMode = false;

        /// <summary>
        /// Основная форма активна/неактивна
        /// </summary>
        private Boolean m_bIsMainFormEnabled = false;

        /// <summary>
        /// Поля ФИО доступны только для чтения
        /// </summary>
        private Boolean m_bIsFioReadOnly = false;

		/// <summary>
		/// Логика отображения клиента в окне со стоп-листами (для вызова переделать отображение вхождений клиента в стоп-листы)
		/// </summary>
		private IClientStoplistChangesActivity m_ClientStoplistChangesActivity;

		/// <summary>
		/// Активность изменения соответствия типа документа для объектов клиента
		/// </summary>
		private ClientObjectsDocumentTypeChangeActivity m_ClientObjectsDocumentTypeChangeActivity;

		/// <summary>
		/// Активность для запуска операции из раздела сервиса
		/// </summary>
		private IOperationEngineActivity m_OperationEngineActivity;

		/// <summary>
		/// Менеджер информации о вхождениях клиента в стоп-листы
		/// </summary>
		private RClientStoplistInfoManager m_ClientStoplistInfoManager;

        /// <summary>
        /// Менеджер изменения соответствия типа документа для объектов клиента
        /// </summary>
        private ClientObjectsDocumentTypeChangeManager m_ClientObjectsDocumentTypeChangeManager;

        /// <summary>
        /// Сервис показа сообщений
        /// </summary>
        private IMessageBoxService m_MessageBox;

        /// <summary>
        /// Команда изменение фамилии, имени и отчества
        /// </summary>
        private ICommand m_LostFocusNameCommand;

        /// <summary>
        /// Список стран
        /// </summary>
        ObservableCollectionWithViewFactory<ICountry> m_CountryList;

        /// <summary>
        /// Список кодов доступа
        /// </summary>
        IStandardCollection m_AccessTagList;

        #endregion Поля

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">ссылка на создавшую модель активность</param>
        /// <param name="isFioReadOnly">Признак того, что ФИО клиента доступно только для просмотра</param>
        /// <param name="isServiceMode">Признак режима обслуживания</param>
        public ClientViewModel(IActivity activity, CardChangeDocumentStrategy changeDocumentStrategy, Boolean isFioReadOnly = false, Boolean isServiceMode = false)
            : base(activity)
        {
            // In create mode the client must exist before the event subscriptions below, because
            // they dereference Client.
            if (PhaseActivity.WorkingMode == ViewModelEditMode.Create)
            {
                Client = GetNewClient();
            }

            EditMode = PhaseActivity.WorkingMode;
            IsMainFormEnabled = true;
            IsFioReadOnly = isFioReadOnly;
            IsServiceMode = isServiceMode;
            CardChangeDocumentStrategy = changeDocumentStrategy;

            // Changes to the name, patronymic or birth date, and any change to the identity
            // document list, re-read potential stop-list matches. OnClose removes both handlers.
            Client.PropertyChanged += Client_PropertyChanged;
            Client.IdentDocs.CollectionChanged += IdentDocs_CollectionChanged;
        }

        private void IdentDocs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ClientStoplistInfoManager.ReReadPotentialMatches();
        }

        private void Client_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these property names feed the stop-list match. Other client properties do not
            // trigger a re-read.
            if (e.PropertyName == "NAMF" || e.PropertyName == "NAMI" || e.PropertyName == "NAMO" || e.PropertyName == "BITH")
            {
                ClientStoplistInfoManager.ReReadPotentialMatches();
            }
        }

        #endregion Конструкторы

        /// <summary>
        /// Получить/задать стратегию изменения МДЛЦ на карте клиента
        /// </summary>
        private CardChangeDocumentStrategy CardChangeDocumentStrategy { get; set; }

        #region Реализация интерфейса ViewModel

        /// <summary>
        /// Получить/задать режим "Режим обслуживания"
        /// В этом режиме работы карточка создается автоматически при открытии карты по параметрам
        /// из внешней системы и пользователь не может изменить содержимое карточки. При закрытии
        /// карточки она тоже не сохраняется, т.к. просматривается её содержимое. Основное назначение
        /// режима "Режим обслуживания" - это сервисная информация, например на карте возникла ошибка
        /// по причине некорректно сформированных параметров карточки клиента (НП.5)
		/// Также этот режим открытия карточки клиента можно использовать для просмотра содержимого
		/// карточки клиента без риска изменить внутренне содержимое объекта
        /// </summary>
        public Boolean IsServiceMode
        {
            get
            {
                return m_bIsServiceMode;
            }

            set
            {
                m_bIsServiceMode = value;
                RaisePropertyChanged(() => IsServiceMode);
            }
        }

        /// <summary>
        /// Признак отображения кнопки "Сохранить"
        /// </summary>
        public Boolean IsSaveButtonVisible
        {
            get
            {
                // Save and Delete never appear together, and neither appears in service mode.
                return !IsServiceMode && !IsDeleteObject;
            }
        }

        /// <summary>
        /// Признак отображения кнопки "Удалить"
        /// </summary>
        public Boolean IsDeleteButtonVisible
        {
            get
            {
                return !IsServiceMode && IsDeleteObject;
            }
        }

        /// <summary>
        /// Интерфейс активности
        /// </summary>
        protected IClientActivity PhaseActivity
        {
            get
            {
                return Activity as IClientActivity;
            }
        }

        /// <summary>
        /// Получить/задать основную форму активна/неактивна
        /// </summary>
        public Boolean IsMainFormEnabled
        {
            get
            {
                return m_bIsMainFormEnabled;
            }

            set
            {
                m_bIsMainFormEnabled = value;
                RaisePropertyChanged(() => IsMainFormEnabled);
            }
        }

        /// <summary>
        /// Получить признак того, что ФИО клиента доступно только для просмотра
        /// Влияет на доступность кнопки транслитерации
        /// </summary>
        public Boolean IsFioReadOnly
        {
            get
            {
                // The name is read-only either by the constructor flag or when the whole card is
                // read-only.
                return m_bIsFioReadOnly ||
                    IsViewObject;
            }
            private set
            {
                m_bIsFioReadOnly = value;
            }
        }

        /// <summary>
        /// Признак того, что СНИЛС доступно только для просмотра
        /// </summary>
        public Boolean IsSnilsReadOnly
        {
            get
            {
                // The SNILS can be edited only while its document is new, that is, not yet stored.
                return IsViewObject || !Client.SnilsDocument.New;
            }
        }

        /// <summary>
        /// Флаг, установленый в "Да" означает, что клиент является умершим. 
        /// При этом для некоторых типов клиента деактивируются кнопки редактирования документов 
        /// идентификации клиента, кнопки добавления нового документа идентификации, 
        /// DataGrid документов идентификации. При этом кнопка удаления документа идентификации 
        /// активируется, если документ был добавлен в текущей сессии. Если в БД существовали документы удалить их нельзя.
        /// </summary>
        public Boolean IsClientDead
        {
            get
            {
                return Client.DeathDate != null;
            }
        }

        /// <summary>
        /// Получить признак необходимости проверки вхождений клиента в стоп-листы при изменении у клиента данных, 
        /// от которых зависит проверка стоп-листов (ФИО, тип документа и серия-номер документа)
        /// </summary>
        private StoplistCheckForChangedClientOptions NeedToCheckForStoplistChanges
        {
            get
            {
                // The setting is read on every access. The first element's Name is parsed as a
                // number and cast to the enum, so "2" becomes option value 2. An empty collection
                // means no check.
                IStandardCollection needToCheckForStoplistChanges = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.USERCOLL_STOPLIST_OPTIONS_FOR_SUBJECT_CHECK_FOR_CHANGE);

                if (needToCheckForStoplistChanges.Count == 0)
                {
                    return StoplistCheckForChangedClientOptions.No;
                }
                else
                {
                    // Decimal.Parse allows a value written as "2.0". The value is truncated to int
                    // before the enum cast. A non-numeric Name throws FormatException.
                    return (StoplistCheckForChangedClientOptions)(int)Decimal.Parse(needToCheckForStoplistChanges[0].Name);
                }
            }
        }

        /// <summary>
        /// Получить активность для логики отображения клиента в окне со стоп-листами
        /// </summary>
        private IClientStoplistChangesActivity ClientStoplistChangesActivity
        {
            get
            {
                if (m_ClientStoplistChangesActivity == null)
                {
                    m_ClientStoplistChangesActivity = ServiceLocator.Instance.Resolve<IClientStoplistChangesActivity>();
                }

                return m_ClientStoplistChangesActivity;
            }

            set
            {
                m_ClientStoplistChangesActivity = value;
            }
        }

        /// <summary>
        /// Получить активность изменения соответствия типа документа для объектов клиента
        /// </summary>
        private ClientObjectsDocumentTypeChangeActivity ClientObjectsDocumentTypeChangeActivity
        {
            get
            {
                if (m_ClientObjectsDocumentTypeChangeActivity == null)
                {
                    ClientObjectsDocumentTypeChangeActivity = new ClientObjectsDocumentTypeChangeActivity();
                }

                return m_ClientObjectsDocumentTypeChangeActivity;
            }

            set
            {
                m_ClientObjectsDocumentTypeChangeActivity = value;
            }
        }

        /// <summary>
        /// Получить активность для запуска операции из раздела сервиса
        /// </summary>
        private IOperationEngineActivity OperationEngineActivity
        {
            get
            {
                if (m_OperationEngineActivity == null)
                {
                    m_OperationEngineActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                }

                return m_OperationEngineActivity;
            }

            set
            {
                m_OperationEngineActivity = value;
            }
        }

		/// <summary>
		/// Получить менеджер информации о вхождениях клиента в стоп-листы
		/// </summary>
        private RClientStoplistInfoManager ClientStoplistInfoManager
        {
            get
            {
                if (m_ClientStoplistInfoManager == null)
                {
                    m_ClientStoplistInfoManager = new RClientStoplistInfoManager(Client);
                }

                return m_ClientStoplistInfoManager;
            }
        }

        /// <summary>
        /// Получить менеджер изменения соответствия типа документа для объектов клиента
        /// </summary>
        private ClientObjectsDocumentTypeChangeManager ClientObjectsDocumentTypeChangeManager
        {
            get
            {
                if (m_ClientObjectsDocumentTypeChangeManager == null)
                {
                    m_ClientObjectsDocumentTypeChangeManager = new ClientObjectsDocumentTypeChangeManager(Client);
                }

                return m_ClientObjectsDocumentTypeChangeManager;
            }
        }

        /// <summary>
        /// Сервис показа сообщений
        /// </summary>
        protected IMessageBoxService MessageBox
        {
            get
            {
                if (m_MessageBox == null)
                {
                    m_MessageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }

                return m_MessageBox;
            }
        }

        /// <summary>
        /// Клиент
        /// </summary>
        public RClient Client
        {
            get
            {
                return PhysicalPerson as RClient;
            }

            set
            {
                PhysicalPerson = value;
            }
        }

        /// <summary>
        /// Получить текст для длительной операции в зависимости от режима
        /// </summary>
        /// <param name="mode">Режим сохранения клиента</param>
        /// <returns>Текст для длительной операции</returns>
        private String getLongActionText(ClientSaveMode mode)
        {
            // Modes that are not listed give an empty text.
            String newText = String.Empty;

            if (mode == ClientSaveMode.Save)
            {
                newText = "Сохранение клиента";
            }
            else if (mode == ClientSaveMode.Delete)
            {
                newText = "Удаление клиента";
            }
            else if (mode == ClientSaveMode.Choose || mode == ClientSaveMode.ChooseWithValidate)
            {
                newText = "Выбор клиента";
            }

            return newText;
        }

        /// <summary>
        /// Обработка команды ОК в режиме работы с клиентом "Сохранение"
        /// </summary>
        protected override void OnOkCommand()
        {
            OnOkCommand(ClientSaveMode.Save);
        }

        /// <summary>
        /// Обработка команды ОК
        /// </summary>
        /// <param name="param">Параметр события</param>
        protected override void OnOkCommand(Object param)
        {
            ClientSaveMode mode = (ClientSaveMode)param;

            // The protocol flag is reset on every OK, so it is only set again if step 1 actually
            // runs the stop-list check in this pass.
            m_bNeedToAddStoplistCheckProtocol = false;

            // The long-action indicator stays on while a modal child activity runs. Every path
            // that stops without finishing must set IsLongAction back to false.
            IsLongAction = true;
            LongActionText = getLongActionText(mode);

            if (mode == ClientSaveMode.Save)
            {
                MessageBoxServiceResult confirmation = MessageBoxServiceResult.Yes;

                // Service mode skips the confirmation and treats the answer as Yes.
                if (!IsServiceMode)
                {
                    String question = "Сохранить?";
                    confirmation = MessageBox.Show(question, "Подтверждение операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                }

                if (confirmation == MessageBoxServiceResult.Yes)
                {
					// Удалить лишние пробелы в ФИО
                    Client.TrimFio();

                    // Проверка корректности ссылочных объектов клиента (анкет, id-документов) при необходимости заменить тип документов на объектах
                    ClientObjectsDocumentTypeChangeManager.CheckForInvalidObjects();

                    // Saving is asynchronous from here. The document type window is modal, and
                    // OnChildModalActivityTerminate resumes at OnOkStep1 only if the user
                    // confirms.
                    if (ClientObjectsDocumentTypeChangeManager.FoundInvalidReferencedObjects)
                    {
						// Найдены объекты, тип документа для которых нужно заменить, для этого запускаем модальное окно
						// для заполнения печатной формы и запроса у пользователя необходимого типа документа
						IActivityParameters parameters = new ActivityParameters();

						ClientObjectsDocumentTypeChangeActivity.Client = Client;
						ClientObjectsDocumentTypeChangeActivity.CheckResultText = ClientObjectsDocumentTypeChangeManager.CheckResultText;
                        ClientObjectsDocumentTypeChangeActivity.Start(parameters, PhaseActivity as IVisualActivity, "Ожидание обработки изменений в наборе активных документов клиента");
                    }
                    else
                    {
						// Анкеты и документы клиента корректны - перейти к дальнейшим шагам по изменению стоп-листов
						OnOkStep1(mode);
					}
                }
                else
                {
                    // The user declined, so nothing is saved and the indicator is cleared.
                    IsLongAction = false;
                }
            }
            else if (mode == ClientSaveMode.Choose || mode == ClientSaveMode.ChooseWithValidate)
            {
                // Choose modes do not save the client. They only optionally validate it and write
                // the output parameters inside a transaction.
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);

                        if (mode == ClientSaveMode.ChooseWithValidate)
                        {
                            var errorCollection = Validate(ClientSaveMode.ChooseWithValidate, provider);
                            if (errorCollection.Count > 0)
                            {
                                // A false result from ShowErrors is taken as the user not
                                // continuing. The transaction is rolled back and base.OnOkCommand
                                // is skipped.
                                if (!ShowErrors(errorCollection))
                                {
                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Rollback();
                                    }

                                    IsLongAction = false;
                                    return;
                                }
                            }
                        }

                        setOutParameters(provider);

                        provider.Commit();
                    }
                    catch (RGeneralException exc)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        ShowErrors(exc);
                    }
                    catch (Exception exc)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        ShowErrors(exc);
                    }
                }

                // This runs after the using block whether or not an exception was caught above.
                // Only the declined-validation path returns early.
                base.OnOkCommand(mode);
            }
            else
            {
                // Any other mode, such as Delete, goes straight to saving. It skips the
                // confirmation, the document type check and the stop-list check.
                OnOkStep2(mode);
            }
        }

        /// <summary>
        /// Обработка команды ОК(шаг 1)
        /// </summary>
        /// <param name="mode">Режим сохранения карты клиента</param>
        private void OnOkStep1(ClientSaveMode mode)
        {
			// When the option says no check is needed, neither the stop-list info nor the check
			// protocol is written.
			if (NeedToCheckForStoplistChanges != StoplistCheckForChangedClientOptions.No)
			{
				// Нужно проверить, что вхождения клиента в стоп-листы не изменились, после проверки перейти ко второму шагу
				m_bNeedToAddStoplistCheckProtocol = true;

				// The protocol flag is already set, so the check record is written even when no
				// differences are found.
				if (ClientStoplistInfoManager.HasDifferences)
				{
					// Есть различия во вхождениях клиента в стоп-листы, выдать окно со списком стоп-листов только если это нужно 
					// На стадии входящих и исходящих документов это окно должно показываться только тогда, когда клиент входил или входит 
					// в события стоп-листов напрямую или через принадлежность к ЮЛ, на стадии ввода анкет это окно не показывать (НП.2)

					PhaseActivity.ChangesInStopLists = true;

					// AskUserForStoplistChanges opens a modal window. Saving then resumes from
					// OnChildModalActivityTerminate, not from here.
					if (NeedToCheckForStoplistChanges == StoplistCheckForChangedClientOptions.YesInstantConfirmation)
					{
						IActivityParameters parameters = new ActivityParameters();
						ClientStoplistChangesActivity.SetClientStoplistInfoManager(ClientStoplistInfoManager);
						ClientStoplistChangesActivity.Start(parameters, PhaseActivity as IVisualActivity,
							"Ожидание обработки изменений вхождений клиента в стоп-листы");
					}
					else
					{
						// Вместо окна со списком стоп-листов отложить подтверждение изменений
						// и сохранить информацию о вхождениях клиента в стоп-листы вместе с клиентом

						ClientStoplistInfoManager.DelayedConfirm = true;
						// With delayed confirmation the stop-list changes are written in the same
						// transaction as the client, without asking the user.
						m_bNeedToSaveClientStoplistInfo = true;

						OnOkStep2(mode);
					}
				}
				else
				{
					OnOkStep2(mode);
				}
			}
			else
			{
				OnOkStep2(mode);
			}
        }

        /// <summary>
        /// Обработка команды ОК(шаг 2)
        /// </summary>
        /// <param name="mode">Режим сохранения карты клиента</param>
        private void OnOkStep2(ClientSaveMode mode)
        {
            Boolean isDocumentTypeChangeSaved = false;

            IsLongAction = true;
            LongActionText = getLongActionText(mode);

            // The provider stays locked for the whole transaction, including the retry path in the
            // catch block. Other users of the same provider instance cannot interleave with it.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            lock (provider)
            {
                try
                {
                    // Order inside the transaction: client, then stop-list info, then check
                    // protocol, then document type changes, then output parameters. A failure at
                    // any point rolls back everything.
                    provider.BeginTransaction(ScriptState);

                    SaveClient(provider, mode);

					if (m_bNeedToSaveClientStoplistInfo)
					{
						ClientStoplistInfoManager.SaveStoplistChanges(provider);
					}

					if (m_bNeedToAddStoplistCheckProtocol)
					{
						ClientStoplistInfoManager.StoplistCheckAddProtocol(provider, Client);
					}

                    if (m_bNeedToSaveActiveDocumentChange)
                    {
                        // The flag is set before the save, so the catch block knows the agreement
                        // data may already be changed in memory and must be re-read.
                        isDocumentTypeChangeSaved = true;

                        // Сохранить соответствие типа активного документа и заменить тип активного документа на картах клиента
                        SaveDocumentTypeChangesForClientObjects(provider);

                        // признак того, что тип документа - иностранный паспорт, значит придётся запускать 
                        // редактирование формы 170. Во внешних пакетах также есть такой код.
                        // Используется в том числе при запуске редактирования ФАТКА документов.
                        PhaseActivity.NewDocumentType = ClientObjectsDocumentTypeChangeManager.NewDocumentTypeForObjects.ID;
                    }

                    setOutParameters(provider);

                    provider.Commit();

                    // Once the client is committed, the FATCA document created for a new client
                    // must be kept. Clearing the flag stops OnClose from deleting it.
                    m_Show340_FZOnNewClient = false;
                    base.OnOkCommand(mode);
                }
                catch (Exception exc)
                {
                    if (provider.IsTransactionActive)
                    {
                        // The agreements are re-read before the rollback, so the in-memory
                        // agreements match the database again.
                        if (isDocumentTypeChangeSaved)
                        {
                            isDocumentTypeChangeSaved = false;
                            ClientObjectsDocumentTypeChangeManager.ReReadClientAgreements();
                        }

                        provider.Rollback();
                    }

                    // ShowErrors returning true means the user chose to continue, for example past
                    // warnings. The save is then retried in a fresh transaction.
                    Boolean confirmation = ShowErrors(exc);

                    if (confirmation)
                    {
                        try
                        {
                            // The retry saves only the client at first. The stop-list, protocol
                            // and document type steps run later, only when the failure consisted
                            // of warnings alone.
                            provider.BeginTransaction(ScriptState);

                            SaveClient(provider, mode);

                            setOutParameters(provider);

                            provider.Commit();

                            m_Show340_FZOnNewClient = false;
                            base.OnOkCommand(mode);
                        }
                        catch (RGeneralException generalError)
                        {
                            // If the exception carries real errors, the retry stops. If it carries
                            // only warnings and the transaction is still active, the remaining
                            // steps continue in that same transaction.
                            if (generalError.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                            {
                                if (provider.IsTransactionActive)
                                {
                                    provider.Rollback();
                                }

                                ShowErrors(generalError);

                                IsLongAction = false;
                            }
                            else if (provider.IsTransactionActive)
                            {
                                try
                                {
                                    // The warnings are cleared first, so that they do not fail the
                                    // steps that follow.
                                    provider.ErrorCollection.Clear();

									if (m_bNeedToSaveClientStoplistInfo)
									{
										ClientStoplistInfoManager.SaveStoplistChanges(provider);
									}

									if (m_bNeedToAddStoplistCheckProtocol)
									{
										ClientStoplistInfoManager.StoplistCheckAddProtocol(provider, Client);
									}

                                    if (m_bNeedToSaveActiveDocumentChange)
                                    {
                                        isDocumentTypeChangeSaved = true;

                                        // Сохранить соответствие типа активного документа и заменить тип активного документа на картах клиента
                                        SaveDocumentTypeChangesForClientObjects(provider);

                                        // признак того, что тип документа - иностранный паспорт, значит придётся запускать 
                                        // редактирование формы 170. Во внешних пакетах также есть такой код.
                                        // Используется в том числе при запуске редактирования ФАТКА документов.
                                        PhaseActivity.NewDocumentType = ClientObjectsDocumentTypeChangeManager.NewDocumentTypeForObjects.ID;
                                    }

                                    setOutParameters(provider);

                                    provider.Commit();

                                    m_Show340_FZOnNewClient = false;
                                    base.OnOkCommand(mode);
                                }
                                catch (Exception exceptionNEW)
                                {
                                    ShowErrors(exceptionNEW);

                                    // The rollback comes after the agreements are re-read,
                                    // mirroring the first catch block.
                                    if (isDocumentTypeChangeSaved)
                                    {
                                        isDocumentTypeChangeSaved = false;
                                        ClientObjectsDocumentTypeChangeManager.ReReadClientAgreements();
                                    }

                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Rollback();
                                    }

                                    IsLongAction = false;
                                }
                            }
                        }
                        catch (Exception exceptionNEW)
                        {
                            if (provider.IsTransactionActive)
                            {
                                provider.Rollback();
                            }

                            ShowErrors(exceptionNEW);

                            IsLongAction = false;
                        }
                    }
                    else
                    {
                        // The user did not continue after the errors, so only the indicator is
                        // cleared. The transaction was already rolled back above.
                        IsLongAction = false;
                    }
                }
            }
        }

        /// <summary>
        /// Обработка удаления 340 ФЗ документа
        /// </summary>
        private void Delete340_FZOnNewClient()
        {
            // This removes the FATCA document created by Show340_FZ for a client that was never
            // saved. Any failure is swallowed after a rollback, so closing the window is never
            // blocked.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            lock (provider)
            {
                try
                {
                    provider.BeginTransaction(ScriptState);

                    RClient.DeleteFatcaDocument(Client, provider);

                    provider.Commit();
                }
                catch (Exception)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// Обработка закрытия окна
        /// </summary>
        protected override void OnClose()
        {
            // The flag is set only when Show340_FZ reserved an ID for a new client. It is cleared
            // after a successful commit.
            if(m_Show340_FZOnNewClient)
            {
               Delete340_FZOnNewClient();
            }

            base.OnClose();

            // The handlers are detached after base.OnClose, so the client object does not keep
            // this view model alive.
            Client.PropertyChanged -= Client_PropertyChanged;
            Client.IdentDocs.CollectionChanged -= IdentDocs_CollectionChanged;
        }

        /// <summary>
        /// Обработка команды закрытия окна
        /// </summary>
        protected override void OnCloseCommand()
        {
            // The previous errors are replaced by USER_CANCEL, so the caller sees the close as a
            // cancellation and not as a validation failure.
            ScriptState.ErrorCollection.Clear();
            ScriptState.ErrorCollection.Add(RError.USER_CANCEL);

            base.OnCloseCommand();
        }

        /// <summary>
        /// Команда ухода фокуса события LostFocusNameCommand
        /// </summary>
        public ICommand LostFocusNameCommand
        {
            get
            {
                if (m_LostFocusNameCommand == null)
                {                    
                    m_LostFocusNameCommand = new RDelegateCommand(
                        (param) =>
                        {
                            LostFocusNameCommandExecute(param);
                        },
                        (param) =>
                        {
                            return LostFocusNameCommandCanExecute(param);
                        });
                }

                return m_LostFocusNameCommand;
            }            
        }

        /// <summary>
        /// Команда ухода фокуса события LostFocusNameCommand
        /// </summary>
        /// <param name="param">Параметр команды</param>
        private void LostFocusNameCommandExecute(Object param)
        {
            // The command parameter names the field that lost focus. Names that are not listed
            // here are ignored.
            String value = param.ToString();

            if (value == "NAMF")
            {
                Client.NAMF = ConvertFamil(Client.NAMF);
            }
            else if (value == "NAMI")
            {
                Client.NAMI = ConvertFamil(Client.NAMI);
            }
            else if (value == "NAMO")
            {
                Client.NAMO = ConvertFamil(Client.NAMO);
                // The sex is inferred from the last letter of the patronymic: "Ч" sets male and
                // "А" sets female. An empty patronymic or any other final letter leaves the sex
                // unchanged.
                string tSex = Client.NAMO.Length == 0 ? "" : Client.NAMO.Substring(Client.NAMO.Length - 1, 1).ToUpper();
                if (tSex == "Ч")
                {
                    IsMan = true;
                }

                if (tSex == "А")
                {
                    IsMan = false;
                }
            }
            else if (value == "NMLF")
            {
                Client.NMLF = ConvertFamil(Client.NMLF);
            }
            else if (value == "NMLI")
            {
                Client.NMLI = ConvertFamil(Client.NMLI);
            }
            else if (value == "NMLO")
            {
                Client.NMLO = ConvertFamil(Client.NMLO);
            }
        }

        /// <summary>
        /// Возможность выполнения команды LostFocusNameCommand
        /// </summary>
        /// <param name="param">Параметр команды</param>
        /// <returns>Возможность выполнения команды LostFocusNameCommand</returns>
        private Boolean LostFocusNameCommandCanExecute(Object param)
        {
            // Name normalisation on focus loss applies only to clients that are not yet saved.
            return Client.New;
        }

        /// <summary>
        /// Преобразование параметра в строку с общим регистром в полном или общепринятом написании, в зависимости от класса конвертации 
        /// из настроек ВВР - параметр ClientNameConvertRule
        /// </summary>
        /// <param name="inputString">Параметр - строка для преобразования</param>
        /// <returns>Результат преоразования</returns>
        private String ConvertFamil(String inputString)
        {
            String sReturn = inputString;
            if(RBaseClient.ClientNameConvertRule == ClientNameConvertRule.UpperCaseClientNameConvertRule)
            {
                sReturn = inputString.ToUpper();
            }
            else if(RBaseClient.ClientNameConvertRule == ClientNameConvertRule.TitleCaseClientNameConvertRule)
            {
                // The text is lowercased first because ToTitleCase leaves all-capital words
                // unchanged. For example, "ИВАНОВ" becomes "Иванов". Other rule values return the
                // input as it is.
                sReturn = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(inputString.ToLower());
            }

            return sReturn;
        }

        /// <summary>
        /// Обработка валидации для режима работы с клиентом "Сохранение"
        /// </summary>
        protected override void OnValidate()
        {
            OnValidate(ClientSaveMode.Save);
        }

        /// <summary>
        /// Обработка валидации
        /// </summary>
        /// <param name="param">Параметр события</param>
        protected override void OnValidate(Object param)
        {
            ClientSaveMode mode = (ClientSaveMode)param;

            // Plain Choose does no validation at all. ChooseWithValidate validates inside
            // OnOkCommand with a provider.
            if (mode != ClientSaveMode.Choose)
            {
                IErrorCollection errorCollection = Validate(mode, null);
                ScriptState.ErrorCollection.AddRange(errorCollection);
            }

            base.OnValidate(param);
        }

        /// <summary>
        /// Проверка клиента
        /// </summary>
        /// <param name="mode">Режим сохранения</param>
        /// <param name="provider">Провайдер сохранения</param>
        /// <returns>Коллекция сообщений об ошибках и предупреждениях</returns>
        protected IErrorCollection Validate(ClientSaveMode mode, IRSaveProvider provider)
        {
            IErrorCollection errorCollection = null;

            // A full validation needs a provider, so it runs only for ChooseWithValidate with a
            // provider supplied. Otherwise the basic validation is used.
            if (mode == ClientSaveMode.ChooseWithValidate && provider != null)
            {
                errorCollection = Client.FullValidate(provider);
            }
            else
            {
                errorCollection = Client.Validate();
            }

            if (mode == ClientSaveMode.Save || mode == ClientSaveMode.ChooseWithValidate)
            {
                Boolean duplicateDoc = false;

                // The duplicate check is triggered only by new documents. Two documents of the
                // same type that were both already stored do not raise it.
                foreach (var newDoc in Client.ActiveIdentDocs.Where(doc => doc.New))
                {
					if (Client.ActiveIdentDocs.Where(doc => doc.Type == newDoc.Type).Count() > 1)
					{
						duplicateDoc = true;
					}
                }

                // Only one error is added, however many duplicates there are.
                if (duplicateDoc)
                {
                    RError error = new RError("У клиента не может быть несколько документов одинакового типа");
                    errorCollection.Add(error);
                }

                ForeignOrInvalidDocumentChecker checker = new ForeignOrInvalidDocumentChecker();
                checker.Client = Client;

                foreach (var doc in Client.ActiveIdentDocs)
                {
                    checker.Document = doc;
                    checker.Execute();

                    if (checker.Result == ForeignOrInvalidDocumentCheckResult.NotPassed)
                    {
                        RFunctionalityErrorLevel level = RFunctionalityErrorLevelCollectionPull.Get(
                            RFunctionalityTypes.Client,
                            "CLIENT_DOC_ERROR");

                        // If no error level is configured for CLIENT_DOC_ERROR, a failed document
                        // check adds nothing.
                        if (level != null)
                        {
                            // A document type that allows non-unique values turns the error into a
                            // warning even when the configured level is Error.
                            if (level.ErrorLevel == RFunctionalityErrorLevels.Error && !doc.Type.AllowNonUnique)
                            {
                                errorCollection.Add(new RError(
                                    "TEXT",
                                    level.GetErrorMessage(String.Format("{0}^{1}^{2}", doc.Series, doc.Number, doc.Type.ID))));
                            }
                            else
                                if (level.ErrorLevel == RFunctionalityErrorLevels.Warning || doc.Type.AllowNonUnique)
                                {
                                    errorCollection.Add(new RWarning(
                                        "TEXT",
                                        level.GetErrorMessage(String.Format("{0}^{1}^{2}", doc.Series, doc.Number, doc.Type.ID))));
                                }
                        }
                    }
                }
            }
            else
                if (mode == ClientSaveMode.Delete)
                {
                    // For deletion only the delete validation runs. The document checks above are
                    // skipped.
                    ClientDeleteValidationService deleteValidationService = new ClientDeleteValidationService(Client);
                    deleteValidationService.Execute();

                    errorCollection.AddRange(deleteValidationService.ValidationErrors);
                }

            return errorCollection;
        }

        /// <summary>
        /// Сохранить соответствие типа активного документа и заменить тип активного документа на картах клиента
        /// </summary>
        /// <param name="provider"></param>
        private void SaveDocumentTypeChangesForClientObjects(IRSaveProvider provider)
        {
            // Сначала сохранить параметры выполнения и только потом изменять тип документа на картах, иначе сохраненное на предыдущем
            // шаге значение типа документа для замены будет некорректно
            ClientObjectsDocumentTypeChangeManager.SaveAgreeChanges(provider);

            IBankOperation bankOperation = ScriptState.BankOperation;

            // In the External strategy no card is changed here. An operation document is saved for
            // each card instead, tied to the card's creating department.
            if (CardChangeDocumentStrategy == CardChangeDocumentStrategy.External)
            {
                foreach (ICard card in ClientObjectsDocumentTypeChangeManager.InvalidClientCards)
                {
                    new ROperationDocument(bankOperation)
                    {
                        New = true,
                        PrimaryObjectBaseTypeID = card.TypeID,
                        PrimaryObjectID = card.ID,
                        PrimaryObjectDivisionID = card.Agree.CreateDepartment.ID
                    }.Save(provider);
                }
            }
            else
            {
                foreach (ICard card in ClientObjectsDocumentTypeChangeManager.InvalidClientCards)
                {
                    // In the other strategy each card's document type is changed directly to the
                    // chosen type.
                    card.ChangeCardDocumentType(bankOperation, ClientObjectsDocumentTypeChangeManager.NewDocumentTypeForObjects);
                }
            }
        }

        /// <summary>
        /// Заполнить выходные параметры, предназначенные для клиентов типа "Физическое лицо"
        /// </summary>
        private void setOutParameters()
        {
            PhaseActivity.PhysicalPersonId = Client.ID;
            PhaseActivity.PhysicalPersonTypeId = Client.TypeID;
        }

        /// <summary>
        /// Заполнить выходные параметры
        /// </summary>
        /// <param name="provider">Провайдер сохранения</param>
        private void setOutParameters(IRSaveProvider provider)
        {
            setOutParameters();
            // The client ID is also written as the CLID_FOR_OPID script parameter in the same
            // transaction.
            ScriptState.SetN14(provider, "CLID_FOR_OPID", Client.ID.ToString(), TypeOfParameter.Number);
        }

        /// <summary>
        /// Сохранить клиента
        /// </summary>
        /// <param name="provider">Провайдер сохранения</param>
        /// <param name="mode">Режим сохранения</param>
        private void SaveClient(IRSaveProvider provider, ClientSaveMode mode)
        {
            // Every mode other than Save is treated here as deletion.
            if (mode == ClientSaveMode.Save)
            {
                if (IsNewObject)
                {
                    // The creation date is set only for a new object, and to today's date without
                    // a time part.
                    Client.CreateDate = DateTime.Today;
                }

                Client.Save(provider);
            }
            else
            {
                // The dependent objects are removed before the client itself.
                ClientObjectsDeleteService deleteService = new ClientObjectsDeleteService(Client, provider.ScriptState);
                deleteService.Execute(provider);
                Client.Delete(provider);
            }
        }

        /// <summary>
		/// Обработка закрытия дочернего модального окна 
		/// </summary>
		/// <param name="activity">Законченная активность</param>
		protected override void OnChildModalActivityTerminate(IActivity activity)
		{
			if (activity is IClientStoplistChangesActivity)
			{
				// The stop-list window decides whether saving goes on. If it does, saving resumes
				// at step 2, skipping the step 1 checks that have already run.
				if (ClientStoplistChangesActivity.IsContinueSave)
				{
					m_bNeedToSaveClientStoplistInfo = true;
					OnOkStep2(ClientSaveMode.Save);
				}
				else
				{
					m_bNeedToSaveClientStoplistInfo = false;
					IsLongAction = false;
				}

				// The activity is dropped, so the next access resolves a fresh instance.
				ClientStoplistChangesActivity = null;
			}
            else if (activity is ClientObjectsDocumentTypeChangeActivity)
            {
                IActivityResult activityResult = (activity as ClientObjectsDocumentTypeChangeActivity).Result;

                if (activityResult.Status == ActivityResultStatus.OK)
                {
                    m_bNeedToSaveActiveDocumentChange = true;
                    // The chosen type is kept on the manager. Step 2 applies it to the cards and
                    // reports its ID.
                    ClientObjectsDocumentTypeChangeManager.NewDocumentTypeForObjects = activityResult.ResultObject as INaturalIdentDocType;

                    // Saving resumes at step 1 so that the stop-list check still runs after the
                    // document type change.
                    OnOkStep1(ClientSaveMode.Save);
                }
                else
                {
                    // If the user cancels, no document type change is saved. The long-action
                    // indicator is cleared on this path.
                    m_bNeedToSaveActiveDocumentChange = false;
                    IsLongAction = false;
                }

                ClientObjectsDocumentTypeChangeActivity = null;
            }

			base.OnChildModalActivityTerminate(activity);
		}

        /// <summary>
        /// Получить новый экземпляр клиента
        /// </summary>
        /// <returns>Клиент</returns>
        protected RClient GetNewClient()
        {
            // PhysicalPersonTypeId must have a value. Nullable.Value throws
            // InvalidOperationException when it is null.
            RClient client = RBusinessObjectFactory.Current.CreateObject((Int64)PhaseActivity.PhysicalPersonTypeId.Value) as RClient;
            client.New = true;
            // The citizenship is the resident country, or null if the country list has no matching
            // entry.
            client.Citizenship = RCountryCollection.CountryCollection.Where(country => country.Equals(RCountry.ResidentCountry)).FirstOrDefault();
            client.CreatorDepartment = REnvironment.Current.Department;
            client.Creator = REnvironment.Current.User;
            return client;
        }
        #endregion

        #region Связывание свойств

        /// <summary>
        /// Название типа клиента
        /// </summary>
        public String ClientTypeName
        {
            get
            {
                return Client.MetadataObject.Name;
            }
        }


        /// <summary>
        /// Список стран
        /// </summary>
        public ObservableCollectionWithViewFactory<ICountry> CountryList
        {
            get
            {
                if (m_CountryList == null)
                {
                    m_CountryList = new ObservableCollectionWithViewFactory<ICountry>(RCountryCollection.CountryCollection);
                }

                return m_CountryList;
            }
        }
        /// <summary>
        /// Маска поля ИНН
        /// </summary>
        public String ClientINNMask
        {
            get
            {
                return RBaseClient.MaskForEnterINN;
            }
        }

        /// <summary>
        /// Получить / Задать значение "пол мужской"
        /// </summary>
        public Boolean IsMan
        {
            get
            {
                return this.Client.isMan;
            }
            set
            {
                // The sex is stored as 1 for male and 0 otherwise. Both IsMan and IsWoman are
                // raised because they read the same field.
                this.Client.TSEX = (Int16)(value ? 1 : 0);
                RaisePropertyChanged(() => IsMan);
                RaisePropertyChanged(() => IsWoman);
            }
        }

        /// <summary>
        /// Получить / Задать значение "пол женский"
        /// </summary>
        public Boolean IsWoman
        {
            get
            {
                return this.Client.isWoman;
            }
        }

        /// <summary>
        /// Признак того, что клиент является акционером
        /// </summary>
        public Boolean IsShareholder
        {
            get
            {
                return Client.Shareholder;
            }
            set
            {
                Client.Shareholder = value;
                RaisePropertyChanged(() => IsShareholder);
            }
        }

        /// <summary>
        /// Признак того, что клиент является инсайдером
        /// </summary>
        public Boolean IsInsider
        {
            get
            {
                return Client.Insider;
            }
            set
            {
                Client.Insider = value;
                RaisePropertyChanged(() => IsInsider);
            }
        }

        private Boolean? m_IsInsiderVisible = null;
        /// <summary>
        /// Получить признак того, что чекбокс признака "инсайдер" видим на форме
        /// </summary>
        public Boolean IsInsiderVisible
        {
            get
            {
                if (m_IsInsiderVisible == null)
                {                  
                    IAttribute attr = Client.MetadataObject.Attributes.FindByPropertyName("Insider");
                    // The result is cached for the life of the view model. A missing attribute
                    // means the checkbox is visible.
                    m_IsInsiderVisible = attr == null ? true : attr.IsHasRightOnAccessTag;                    
                }

                return m_IsInsiderVisible.Value;
            }
        }

        private Boolean? m_IsInsiderReadOnly = null;
        /// <summary>
        /// Получить признак того, что чекбокс признака "инсайдер" неактивен на форме
        /// </summary>
        public Boolean IsInsiderReadOnly
        {
            get
            {
                if (m_IsInsiderReadOnly == null)
                {
                    IAttribute attr = Client.MetadataObject.Attributes.FindByPropertyName("Insider");
                    // A missing attribute means the checkbox is editable. Otherwise it is editable
                    // only if the user has the edit right.
                    m_IsInsiderReadOnly = attr == null ? false : !attr.IsHasRightOnEditTag;
                }

                return m_IsInsiderReadOnly.Value;
            }
        }

        /// <summary>
        /// Признак того, что клиент является резидентом
        /// </summary>
        public Boolean IsResident
        {
            get
            {
                return Client.Resident == 1;
            }
            set
            {
                Client.Resident = value ? 1 : 0;
                RaisePropertyChanged(() => IsResident);
                RaisePropertyChanged(() => IsOwnerNonResidentForAddress);

                // Becoming a resident sets the resident country as citizenship. Becoming a
                // non-resident clears it to RCountry.Empty, so the user must choose a country
                // again.
                if (value)
                {
                    Client.Citizenship = RCountry.ResidentCountry;
                }
                else
                {
                    Client.Citizenship = RCountry.Empty;
                }
            }
        }

        /// <summary>
        /// Владелец - нерезидент для закадрового адреса
        /// </summary>
        public Boolean? IsOwnerNonResidentForAddress
        {
            get
            {
                return !IsResident;
            }
        }

        /// <summary>
        /// Признак того, что клиент является сотрудником
        /// </summary>
        public Boolean IsEmployee
        {
            get
            {
                return Client.Employee;
            }
            set
            {
                Client.Employee = value;
                RaisePropertyChanged(() => IsEmployee);
            }
        }

        /// <summary>
        /// Признак того, что клиент является аффилированным
        /// </summary>
        public Boolean IsAffiliated
        {
            get
            {
                return Client.Affiliated;
            }
            set
            {
                Client.Affiliated = value;
                RaisePropertyChanged(() => IsAffiliated);
            }
        }

        private Boolean? m_IsAffiliatedVisible = null;
        /// <summary>
        /// Признак того, что чекбокс признака "аффилированность" видим на форме
        /// </summary>
        public Boolean IsAffiliatedVisible
        {
            get
            {
                if (m_IsAffiliatedVisible == null)
                {
                    IAttribute attr = Client.MetadataObject.Attributes.FindByPropertyName("Affiliated");
                    m_IsAffiliatedVisible = attr == null ? true : attr.IsHasRightOnAccessTag;
                }

                return m_IsAffiliatedVisible.Value;
            }
        }

        private Boolean? m_IsAffiliatedReadOnly = null;
        /// <summary>
        /// Признак того, что чекбокс признака "аффилированность" неактивен на форме
        /// </summary>
        public Boolean IsAffiliatedReadOnly
        {
            get
            {
                if (m_IsAffiliatedReadOnly == null)
                {
                    IAttribute attr = Client.MetadataObject.Attributes.FindByPropertyName("Affiliated");
                    m_IsAffiliatedReadOnly = attr == null ? false : !attr.IsHasRightOnEditTag;
                }

                return m_IsAffiliatedReadOnly.Value;
            }
        }

        /// <summary>
        /// Признак того, что клиент является налоговым нерезидентом
        /// </summary>
        public Boolean IsTaxNonResident
        {
            get
            {
                return Client.TaxNonResident;
            }
            set
            {
                Client.TaxNonResident = value;
                RaisePropertyChanged(() => IsTaxNonResident);
            }
        }

        /// <summary>
        /// Список кодов доступа
        /// </summary>
        public IStandardCollection AccessTagList
        {
            get
            {
                if (m_AccessTagList == null)
                {
                    m_AccessTagList = RUserCollectionPull.GetAccessTagCollection(RAccessTagType.NATURAL_CLIENT, true);
                }

                return m_AccessTagList;
            }
        }

        /// <summary>
        /// Дата регистрации клиента
        /// </summary>
        public DateTime? ClientRegistrationDate { get { return Client.CreateDate; } }

		/// <summary>
		/// Сотрудник, создавший запись
		/// </summary>
		public String ClientCreator { get { return Client.Creator.Name; } }

		/// <summary>
		/// Когда последний раз редактировался клиент
		/// </summary>
		public DateTime? ClientModificationDateTime { get { return Client.ModifyDate; } }

		/// <summary>
		/// Департамент регистрации клиента
		/// </summary>
		public String RegistrationDepartment { get { return Client.CreatorDepartment.Name; } }

		private ICommand m_TransliterateCommand;
        /// <summary>
        /// Команда проведения транслитерации
        /// </summary>
        public ICommand TransliterateCommand
        {
            get
            {
                if (m_TransliterateCommand == null)
                {
                    m_TransliterateCommand = new RDelegateCommand(
                        () =>
                        {
                            TransliterateCommandExecute();
                        },
                        () =>
                        {
                            return TransliterateCommandCanExecute();
                        });

                }

                return m_TransliterateCommand;
            }
        }

        private void TransliterateCommandExecute()
        {
            Client.NMLF = Client.NAMF.Transliterate();
            Client.NMLI = Client.NAMI.Transliterate();
            Client.NMLO = Client.NAMO.Transliterate();
        }

        private Boolean TransliterateCommandCanExecute()
        {

            // At least one part of the name must be filled in, and the name must be editable.
            return ( 
                   !String.IsNullOrWhiteSpace(Client.NAMF)
                || !String.IsNullOrWhiteSpace(Client.NAMI)
                || !String.IsNullOrWhiteSpace(Client.NAMO)
                )
                && IsFioReadOnly == false;
        }

        /// <summary>
        /// Признак доступности закладки адресов (недоступна для клиентов типа 676)
        /// </summary>
        public Boolean IsAddressesTabEnabled
        {
            get
            {
                return Client.TypeID != 676;
            }
        }

        /// <summary>
        /// Адрес, выделенный мышкой
        /// </summary>
        public RAddress SelectedAddress
        {
            get
            {
                return
                    m_SelectedAddress;
            }
            set
            {
                m_SelectedAddress = value;
                RaisePropertyChanged(() => SelectedAddress);
            }
        }

        /// <summary>
        /// Документ, выделенный мышкой
        /// </summary>
        public RClientIdentDoc SelectedIdentDoc
        {
            get
            {
                return
                    m_SelectedIdentDoc;
            }
            set
            {
                m_SelectedIdentDoc = value;
                RaisePropertyChanged(() => SelectedIdentDoc);
            }
        }

        /// <summary>
        /// Адрес
        /// </summary>
        private RAddress m_SelectedAddress;
        /// <summary>
        /// Идентификационный документ
        /// </summary>
        private RClientIdentDoc m_SelectedIdentDoc;

        /// <summary>
        /// Типовая операция выбора соответствия участника иностранной структуры физическому лицу
        /// (<see cref="ITypicalOperation"/>: m_ChooseStoplistEntryOperation
        /// </summary>
        private ITypicalOperation m_ChooseStoplistEntryOperation;

        /// <summary>
        /// Получить идентификатор системы дляТиповой операции выбора соответствия участника иностранной структуры физическому лицу
        /// </summary>
        private ITypicalOperation ChooseStoplistEntryOperation
        {
            get
            {
                if (m_ChooseStoplistEntryOperation == null)
                {
                    m_ChooseStoplistEntryOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SearchAssupersonsCards);
                }

                return m_ChooseStoplistEntryOperation;
            }
        }

        /// <summary>
        /// Получить/задать параметры Добавления свойство в перечень СС и СД
        /// </summary>
        public RNamedNullableValueListBase ChooseStoplistEntryOperationParameterList
        {
            get
            {
                // The same list instance is cleared and refilled on every read, so earlier holders
                // of the list see the new contents.
                m_ClientStoplistEntriesDetailsOperationParameterList.Clear();

                RNamedNullableValue MBID = new RNamedNullableValue(
                    "N_MBID",
                    new NumberWrapper(Client.ID));
                RNamedNullableValue FISJUR = new RNamedNullableValue(
                    "N_FISJUR",
                    new NumberWrapper(1));
                RNamedNullableValue NAMF = new RNamedNullableValue(
                    "findterrorist",
                    new StringWrapper(Client.NAMF));

                m_ClientStoplistEntriesDetailsOperationParameterList.Add(MBID);
                m_ClientStoplistEntriesDetailsOperationParameterList.Add(FISJUR);
                m_ClientStoplistEntriesDetailsOperationParameterList.Add(NAMF);

                return m_ClientStoplistEntriesDetailsOperationParameterList;
            }
        }

        /// <summary>
        /// Типовая операция для переченя позиций на стоп-листах для клиента
        /// (<see cref="ITypicalOperation"/>: m_ClientStoplistEntriesDetailsOperation
        /// </summary>
        private ITypicalOperation m_ClientStoplistEntriesDetailsOperation;

        /// <summary>
        /// Получить Типовая операция для переченя позиций на стоп-листах для клиента
        /// </summary>
        private ITypicalOperation ClientStoplistEntriesDetailsOperation
        {
            get
            {
                if (m_ClientStoplistEntriesDetailsOperation == null)
                {
                    // The editable or view-only entries operation is chosen once, on first access.
                    // Later changes to IsCanEditObject do not affect the choice.
                    if (IsCanEditObject)
                    {
                        m_ClientStoplistEntriesDetailsOperation =
                            RTypicalOperation.GetOperation(TypicalOperationSystemName.EnsembleListEntries);
                    }
                    else
                    {
                        m_ClientStoplistEntriesDetailsOperation =
                            RTypicalOperation.GetOperation(TypicalOperationSystemName.EnsembleListEntriesView);
                    }
                }

                return m_ClientStoplistEntriesDetailsOperation;
            }
        }

        /// <summary>
        /// Получить/задать параметры вызова Детализированного вида по свойству
        /// </summary>
        public RNamedNullableValueListBase ClientStoplistEntriesDetailsOperationParameterList
        {
            get
            {
                m_ClientStoplistEntriesDetailsOperationParameterList.Clear();

                RNamedNullableValue MBID = new RNamedNullableValue(
                    "N_MBID",
                    new NumberWrapper(Client.ID));

                m_ClientStoplistEntriesDetailsOperationParameterList.Add(MBID);

                return m_ClientStoplistEntriesDetailsOperationParameterList;
            }
        }

        /// <summary>
        /// Получить / задать параметры вызова типовой операции
        /// </summary>
        private RNamedNullableValueListBase m_ChooseStoplistEntryOperationParameterList = new RNamedNullableValueList();

        /// <summary>
        /// Получить / задать параметры вызова типовой операции
        /// </summary>
        private RNamedNullableValueListBase m_ClientStoplistEntriesDetailsOperationParameterList = new RNamedNullableValueList();

        /// <summary>
        /// Получить / задать перечень позиций на стоп-листах для клиента
        /// </summary>
        private ObservableCollection<StoplistSimpleViewModel> m_ClientStoplists = new ObservableCollection<StoplistSimpleViewModel>();

        /// <summary>
        /// Признак первого обращения к отображаемому перечню позиций на стоп-листах для клиента
        /// </summary>
        private Boolean m_bFirstClientStoplistsLoad = true;

        /// <summary>
        /// Список найденных позиций
        /// </summary>
        public ObservableCollection<StoplistSimpleViewModel> ClientStoplists
        {
            get
            {
                // The list is built once. It is rebuilt only after
                // OperationEngineActivity_Terminated sets the flag again.
                if (m_bFirstClientStoplistsLoad)
                {
                    m_ClientStoplists = new ObservableCollection<StoplistSimpleViewModel>(
                        Client.Stoplists.Select(stoplist => new StoplistSimpleViewModel(stoplist.ID, stoplist.Name)));

                    // Если клиент ни в одном перечне не значится, то появляется соответствующая запись
                    if (m_ClientStoplists.Count == 0)
                    {
                        // The placeholder row with ID -1 only feeds the display.
                        // IsClientInAnyStoplist reads Client.Stoplists directly, so the
                        // placeholder does not count.
                        m_ClientStoplists.Add(new StoplistSimpleViewModel(-1, "В списках не значится"));
                    }

                    m_bFirstClientStoplistsLoad = false;
                }

                return m_ClientStoplists;
            }
        }

        /// <summary>
        /// Признак того, что клиент входит в некоторый перечень
        /// </summary>
        public Boolean IsClientInAnyStoplist
        {
            get
            {
                return Client.Stoplists.Count > 0;
            }
        }

        /// <summary>
        /// Признак того, что сообщения типа 550П наличествуют
        /// </summary>
        public Boolean Is550PMessagesForClientExists
        {
            get
            {
                return Client.Stoplists.FirstOrDefault(cur => ((cur as RStoplist).StoplistType == "CANCEL_EM_OP_AND_CLIENTS")) != null;
            }
        }

        /// <summary>
        /// Признак того, что сообщения типа МВК наличествуют
        /// </summary>
        public Boolean IsMVKMessagesForClientExists
        {
            get
            {
                return Client.Stoplists.FirstOrDefault(cur => ((cur as RStoplist).StoplistType == "MVK_FINMON")) != null;
            }
        }

        /// <summary>
        /// Команда Добавить клиента в стоп-лист
        /// </summary>
        private ICommand m_AddClientToStoplistCommand;

        /// <summary>
        /// Получить Команду Добавить клиента в стоп-лист
        /// </summary>
        public ICommand AddClientToStoplistCommand
        {
            get
            {
                if (m_AddClientToStoplistCommand == null)
                    m_AddClientToStoplistCommand = new RDelegateCommand(
                        () =>
                        {
                            AddClientToStoplistCommandExecute();
                        });

                return m_AddClientToStoplistCommand;
            }
        }

        /// <summary>
        /// Выполнение команды Добавить клиента в стоп-лист
        /// </summary>
        private void AddClientToStoplistCommandExecute()
        {
            RunOperation(ChooseStoplistEntryOperation, ChooseStoplistEntryOperationParameterList);
        }

        /// <summary>
        /// Команда Показать детализированный вид стоп-листов
        /// </summary>
        private ICommand m_ShowDetailedStoplistViewCommand;

        /// <summary>
        /// Получить Команду Показать детализированный вид стоп-листов
        /// </summary>
        public ICommand ShowDetailedStoplistViewCommand
        {
            get
            {
                if (m_ShowDetailedStoplistViewCommand == null)
                    m_ShowDetailedStoplistViewCommand = new RDelegateCommand(
                        () =>
                        {
                            ShowDetailedStoplistViewCommandExecute();
                        },
                        () =>
                        {
                            return ShowDetailedStoplistViewCommandCanExecute();
                        });

                return m_ShowDetailedStoplistViewCommand;
            }
        }

        /// <summary>
        /// Выполнение команды Показать детализированный вид стоп-листов
        /// </summary>
        private void ShowDetailedStoplistViewCommandExecute()
        {
            RunOperation(ClientStoplistEntriesDetailsOperation, ClientStoplistEntriesDetailsOperationParameterList);
        }

        /// <summary>
        /// возможность выполнения команды Показать детализированный вид стоп-листов
        /// </summary>
        /// <returns>возможность выполнения команды Показать детализированный вид стоп-листов</returns>
        private Boolean ShowDetailedStoplistViewCommandCanExecute()
        {
            // Stop-list details are available only for a saved client that is on at least one
            // list.
            return !IsNewObject && IsClientInAnyStoplist;
        }

        /// <summary>
        /// Просмотр 550П или МВК
        /// </summary>
        private void ShowStoplist()
        {
            ICollection<IDraftOperationDocument> documents = new List<IDraftOperationDocument>();
            IDraftOperationDocument doc = ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
            doc.PrimaryObjectID = Client.ID;
            doc.PrimaryObjectBaseTypeID = 8;
            documents.Add(doc);

            RNamedNullableValueListBase parameters = new RNamedNullableValueList();
            parameters.Add(new RNamedNullableValue(
                            "N_MBID",
                            new NumberWrapper(Client.ID)));
            
            // 550P and MVK both open the same view-only entries operation for this client.
            StartChildOperation(TypicalOperationSystemName.EnsembleListEntriesView, null, parameters, documents);
        }

        /// <summary>
        /// Команда Показать преречень сообщений типа 550П по данному клиенту
        /// </summary>
        private ICommand m_ShowStoplist550PCommand;
        /// <summary>
        /// Получить Команду Показать преречень сообщений типа 550П по данному клиенту
        /// </summary>
        public ICommand ShowStoplist550PCommand
        {
            get
            {
                if (m_ShowStoplist550PCommand == null)
                    m_ShowStoplist550PCommand = new RDelegateCommand(
                        () =>
                        {
                            ShowStoplist550P();
                        });

                return m_ShowStoplist550PCommand;
            }
        }

        /// <summary>
        /// Выполнение команды Показать преречень сообщений типа 550П по данному клиенту
        /// </summary>
        private void ShowStoplist550P()
        {
            ShowStoplist();
        }

        /// <summary>
        /// Команда Показать преречень сообщений типа МВК по данному клиенту
        /// </summary>
        private ICommand m_ShowStoplistMVKCommand;
        /// <summary>
        /// Получить Команду Показать преречень сообщений типа МВК по данному клиенту
        /// </summary>
        public ICommand ShowStoplistMVKCommand
        {
            get
            {
                if (m_ShowStoplistMVKCommand == null)
                    m_ShowStoplistMVKCommand = new RDelegateCommand(
                        () =>
                        {
                            ShowStoplistMVK();
                        });

                return m_ShowStoplistMVKCommand;
            }
        }
        private void ShowStoplistMVK()
        {
            ShowStoplist();
        }

        // <summary>
        // Обработка нажатия по кнопке '340' ФЗ
        // </summary>
        private void Show340_FZ()
        {
            // A new client gets an ID reserved in advance, so the FATCA operation can attach its
            // document. If the form closes without saving, OnClose deletes that document.
            if (Client.New && Client.ID == 0)
            {
                Client.ID = RClient.GetNextID();
                m_Show340_FZOnNewClient = true; // Удалить документ, если форма закроется без сохранения
            }

            RNamedNullableValueListBase parameters = new RNamedNullableValueList();
            parameters.Add(new RNamedNullableValue("CLIENTID", new NumberWrapper(Client.ID)));
            parameters.Add(new RNamedNullableValue("CLIENTTYPE", new NumberWrapper(Client.TypeID)));

            StartChildOperation(TypicalOperationSystemName.FATCA_WORK, null, parameters);
        }

        private Boolean m_Show340_FZOnNewClient = false;
        /// <summary>
        /// Команда при нажатии на '340' ФЗ
        /// </summary>
        private ICommand m_Show340_FZCommand;
        /// <summary>
        /// Получить команду при нажатии на '340' ФЗ
        /// </summary>
        public ICommand Show340_FZCommand
        {
            get
            {
                if (m_Show340_FZCommand == null)
                    m_Show340_FZCommand = new RDelegateCommand(
                        () =>
                        {
                            Show340_FZ();
                        });

                return m_Show340_FZCommand;
            }
        }
        
        /// <summary>
        /// Свойство отображения кнопки '340' ФЗ (расчет прав доступа)
        /// </summary>
        private Boolean? m_IsShow340_FZExists = null;
        public Boolean IsShow340_FZExists
        {
            get
            {
                if (m_IsShow340_FZExists == null)
                {
                    ITypicalOperation operation = RTypicalOperation.GetOperation(TypicalOperationSystemName.FATCA_WORK);
                    // The result is computed once. The button is shown only when the operation
                    // exists and the user has the right to it.
                    m_IsShow340_FZExists = operation != null && operation.HasRight;
                }

                return m_IsShow340_FZExists.Value;
            }
        }


        /// <summary>
        /// Выполнение команды: Запуск типовой операции со списком
        /// </summary>
        /// <param name="typicalOperation">Типовая операция</param>
        /// <param name="typicalOperationparameters">Параметры вызова типовой операции</param>
        private void RunOperation(ITypicalOperation typicalOperation, RNamedNullableValueListBase typicalOperationparameters)
        {
            // A null operation does nothing, and the main form stays enabled.
            if (typicalOperation != null)
            {
                RNamedNullableValueListBase parameters;

                if (typicalOperationparameters != null)
                {
                    parameters = typicalOperationparameters;
                }
                else
                {
                    parameters = new RNamedNullableValueList();
                }

                // The main form stays disabled until the operation ends.
                IsMainFormEnabled = false;

                // The handler is attached to the current activity instance. After it ends the
                // instance is discarded, so a handler never fires twice.
                OperationEngineActivity.Terminated += OperationEngineActivity_Terminated;
                OperationEngineActivity.Start(typicalOperation, parameters);
            }
        }

        private void OperationEngineActivity_Terminated(IActivity sender)
        {
            IsMainFormEnabled = true;

            // After any stop-list operation, the client's stop-lists are reloaded and the
            // displayed list is rebuilt on its next read.
            Client.RefreshStoplists();
            m_bFirstClientStoplistsLoad = true;
            // Setting the activity to null makes the next run resolve a new one.
            OperationEngineActivity = null;
            RaisePropertyChanged(() => ClientStoplists);
        }

        #endregion Связывание свойств
    }
}
