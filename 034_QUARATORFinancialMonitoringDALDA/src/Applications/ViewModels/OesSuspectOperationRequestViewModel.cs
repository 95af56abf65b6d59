/*
 * Lets a user enter an operation document ID, then find or create the suspect-operation message
 * record for it, mark it as mandatory-control or unusual, add a description, and save it. The
 * constructor builds a new record in Oes and validates OperationID at once. FillParametersCommand
 * then either takes over an existing message for that ID, unlocking the previous record and
 * locking the new one, or creates a message in its own transaction and loads it. OK saves the
 * record and unlocks it in one transaction. Close unlocks a loaded record and records a user
 * cancel. m_Oes and _oesAdditionalInformation are shared by these paths, and each swap of m_Oes is
 * followed by a refresh of all bindings.
 */
using System;
using System.Linq;
using QUARATOR.ViewModel.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.Unity.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.Services;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.FinancialMonitoring.Oes.Services;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using System.Windows.Input;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Вьюмодель для окна запроса ОЭС по подозрительным операциям банка и введения запроса ОД по ним
    /// </summary>
    public class OesSuspectOperationRequestViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// информация о операции из добавочной информации по суспектам устанавливаемая через наш интерфейс
        /// </summary>
        private string _oesAdditionalInformation;

        /// <summary>
        /// Cache for the SuspectOperationController property, filled from the service locator on
        /// first read.
        /// </summary>
        ISuspectOperationController m_SuspectOperationController; 
        /// <summary>
        /// Cache for the MessageBox property; resolved once, then reused for every dialog in this
        /// view model.
        /// </summary>
        IMessageBoxService m_MessageBox;
        /// <summary>
        /// Backing store for Oes. The constructor sets it, and if that fails it stays null until
        /// the Oes getter builds a record.
        /// </summary>
        QUARATOR.FinancialMonitoring.Oes.ROesSuspectOperation m_Oes;
        public string m_sOperationID;
        /// <summary>
        /// Holds only the text the user typed. It is kept apart from the record because
        /// AdditionalInformation stores this text combined with the record's earlier text.
        /// </summary>
        string m_sDescription;
        /// <summary>
        /// Cache for FillParametersCommand, so bindings always get the same command instance.
        /// </summary>
        ICommand m_FillParametersCommand;
        /// <summary>
        /// Основной конструктор
        /// </summary>
        public OesSuspectOperationRequestViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            // If building the new record throws, ScriptState's errors are replaced by this
            // exception and the activity is terminated, but the constructor still runs
            // CheckProperty below.
            try {
                Oes = new QUARATOR.FinancialMonitoring.Oes.ROesSuspectOperation(true);
            }
            catch(Exception ex){
                ScriptState.ErrorCollection.Clear();
                ScriptState.ErrorCollection.Add(ex);
                Activity.Terminate();
            }
            // Runs the required-ID check straight away, so the OperationID field shows its error
            // before the user types anything. When m_Oes is null, this read goes through the lazy
            // Oes getter.
            CheckProperty();
        }
        #region Properties
        /// <summary>
        /// Resolved from ServiceLocator on first access and cached in m_SuspectOperationController.
        /// </summary>
        ISuspectOperationController SuspectOperationController
        {
            get
            {
                if (m_SuspectOperationController == null)
                {
                    m_SuspectOperationController = ServiceLocator.Instance.Resolve<ISuspectOperationController>();
                }
                return m_SuspectOperationController;
            }
        }

        /// <summary>
        /// Возвращает IMessageBoxService для работы с сообщениями
        /// </summary>
        protected IMessageBoxService MessageBox
        {
            // Same lazy pattern: the dialog service is resolved on first use and then reused.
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
        /// Возможность редактирования элементов окна
        /// </summary>
        public bool IsEnabled
        {
            // Follows the base class's IsCanEditObject, so editing is allowed whenever the base
            // allows the object to be edited.
            get { return IsCanEditObject;}
        }

        /// <summary>
        /// Только для чтения
        /// </summary>
        public bool IsReadOnly
        {
            // Always the inverse of IsEnabled, for controls that bind to a read-only flag instead.
            get { return !IsCanEditObject;}
        }

        /// <summary>
        /// Видимость кнопки удаления
        /// </summary>
        public bool IsDeleteButtonVisible
        {
            // Delete is shown only in View mode and OK in every other mode, so exactly one of the
            // two buttons is visible.
            get { return EditMode == ViewModelEditMode.View; }
        }
        /// <summary>
        /// Видимость кнопки ОК
        /// </summary>
        public bool IsOkButtonVisible
        {
            get { return !(EditMode == ViewModelEditMode.View); }
        }
        /// <summary>
        /// Uses an as cast, so it returns null when the activity is of another type.
        /// </summary>
        protected OesSuspectOperationRequestActivity PhaseActivity
        {
            get { return this.Activity as OesSuspectOperationRequestActivity; }
        }
        /// <summary>
        /// Запись журнала сообщений ОЭС
        /// </summary>
        public ROesSuspectOperation Oes
        {
            // Lazily builds the record when m_Oes is null. With exactly one operation document,
            // that document's ID is used and its type must be 902. Otherwise the ID comes from the
            // activity's OesId. In any mode not handled below, m_Oes stays null and null is
            // returned.
            get
            {
                if (m_Oes == null)
                {
                    // Exactly one document selects this branch. Zero documents or several fall
                    // through to the activity-based branches.
                    if (ScriptState.OperationDocuments.Count == 1)
                    {
                        decimal iOperationDocumentId = ScriptState.OperationDocuments[0].PrimaryObjectID;
                        long iOperationDocumentPrimaryObjectType = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                        // Any other object type raises RGeneralException, with the offending type
                        // number in the message.
                        if(iOperationDocumentPrimaryObjectType != 902)
                        {
                            throw new QUARATOR.Common.RGeneralException("Неверный тип объекта в основном элементе (" + iOperationDocumentPrimaryObjectType + ")");
                        }

                        // Edit and View create an empty object and load it by ID, so the data is
                        // read fresh from the database.
                        if (EditMode == ViewModelEditMode.Edit || EditMode == ViewModelEditMode.View)
                        {
                            m_Oes = RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.OesSuspectOperation) as ROesSuspectOperation;
                            m_Oes.ID = iOperationDocumentId;
                            m_Oes.Load();
                        }
                        else if (EditMode == ViewModelEditMode.New)
                        {
                            // New mode asks the factory for the object by ID and type instead of
                            // creating and loading one. After either branch, the ID is written
                            // back to the activity's OesId.
                            m_Oes = RBusinessObjectFactory.Current.GetObject(iOperationDocumentId, iOperationDocumentPrimaryObjectType) as ROesSuspectOperation;
                        }

                        (Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OesSuspectOperationEditActivity).OesId = iOperationDocumentId;
                    }
                    else if(EditMode == ViewModelEditMode.Edit)
                    {
                        // Edit mode without a single document depends on OesId being set on an
                        // OesSuspectOperationEditActivity; .Value throws if it is null.
                        m_Oes = RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.OesSuspectOperation) as ROesSuspectOperation;
                        m_Oes.ID = (Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OesSuspectOperationEditActivity).OesId.Value;
                        m_Oes.Load();
                    }
                    else if (EditMode == ViewModelEditMode.New)
                    {
                        // New mode here reads OesId through a cast to OesRejectEventEditActivity,
                        // so the activity must be of that type and have OesId set.
                        m_Oes = RBusinessObjectFactory.Current.GetObject((Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OesRejectEventEditActivity).OesId.Value, RObjectStandardTypes.OesSuspectOperation) as ROesSuspectOperation;
                    }
                }
                // Returns the cached record, or null if no branch above matched.
                return m_Oes;
            }
            // Setting the record raises no notification, so callers that swap records call
            // RaisePropertyChanged(null) afterwards.
            protected set
            {
                m_Oes = value;
            }
        }

        /// <summary>
        /// ИД операции
        /// </summary>
        public string OperationID
        {
            set
            {
                // Writes straight into the record. It then re-runs CheckProperty so the
                // required-ID error follows the new value, and notifies bindings, which also
                // re-queries the command's CanExecute.
                Oes.SuspectOperationInfo.OperationID = value;
                CheckProperty();
                RaisePropertyChanged<string>(() => OperationID);
            }
            get
            {
                // Reads from the current record, so after a record swap this shows the swapped
                // record's ID.
                return Oes.SuspectOperationInfo.OperationID;
            }
        }
        /// <summary>
        /// Плательщик
        /// </summary>
        ROesMemberBase Payer
        {
            get
            {
                // Picks the first member whose side is Payer. If there is none, or it is not an
                // ROesMemberBase, the result is null and the payer fields show empty text.
                return Oes.Members.Where(member => member.OperationSide == OesOperationMemberSide.Payer).FirstOrDefault() as ROesMemberBase;
            }
        }
        /// <summary>
        /// Получатель
        /// </summary>
        ROesMemberBase Receiver
        {
            get
            {
                // Same lookup for the Receiver side. The query is re-run on every read.
                return Oes.Members.Where(member => member.OperationSide == OesOperationMemberSide.Receiver).FirstOrDefault() as ROesMemberBase;
            }
        }
        /// <summary>
        /// Плательщик: ФИО
        /// </summary>
        public string PayerName
        {
            get
            {
                // пока  плательщика нет, выводим в пустую строку
                string sResult = string.Empty;
                // Each reference to Payer re-runs the member query, so this getter may scan
                // Members up to three times.
                if (Payer != null)
                {
                    if (Payer.Client != null)
                    {
                        // Stays empty when a payer exists but has no Client.
                        sResult = Payer.Client.FullName;
                    }
                }
                return sResult;
            }
        }
        /// <summary>
        /// Плательщик: номер счета
        /// </summary>
        public string PayerAccountNumber
        {
            get
            {
                // пока  плательщика нет, выводим в пустую строку
                string sResult = string.Empty;
                if (Payer != null)
                {
                    // AccountNumber is returned as is, so it may be null even though the default
                    // is an empty string.
                    sResult = Payer.AccountNumber;
                }
                return sResult;
            }
        }
        /// <summary>
        /// Получатель: ФИО
        /// </summary>
        public string ReceiverName
        {
            get
            {
                // пока  получателя нет, выводим в пустую строку
                string sResult = string.Empty;
                // Mirrors PayerName for the receiver side, with the same empty-string default.
                if (Receiver != null)
                {
                    if (Receiver.Client != null)
                    {
                        sResult = Receiver.Client.FullName;
                    }
                }
                return sResult;
            }
        }
        /// <summary>
        /// Получатель: номер счета
        /// </summary>
        public string ReceiverAccountNumber
        {
            get
            {
                // пока  получателя нет, выводим в пустую строку
                string sResult = string.Empty;
                if (Receiver != null)
                {
                    // Like PayerAccountNumber, a null AccountNumber is passed through unchanged.
                    sResult = Receiver.AccountNumber;
                }
                return sResult;
            }
        }

        /// <summary>
        /// Дата проведения операции
        /// </summary>
        public DateTime? OperationDate
        {
            get
            {
                // Read-only pass-through; it refreshes only when RaisePropertyChanged(null) is
                // raised after the record changes.
                return Oes.SuspectOperationInfo.OperationDate;
            }
        }
        /// <summary>
        /// Назначение
        /// </summary>
        public string Assignment
        {
            get {
                // Read-only value taken from the record's operation info.
                return Oes.SuspectOperationInfo.Assignment;
            }
        }

        /// <summary>
        /// Описание операции
        /// </summary>
        public string Description
        {
            get
            {
                // Returns only the user's own text, not the combined AdditionalInformation.
                return m_sDescription;
            }
            set
            {
                m_sDescription = value;
                // Each set rebuilds the value from the saved original, so repeated edits do not
                // keep appending. Example: original "A" and typed "B" give "A;B", then typing "C"
                // gives "A;C". A blank original gives just "C".
                if (string.IsNullOrWhiteSpace(_oesAdditionalInformation))
                {
                    Oes.SuspectOperationInfo.AdditionalInformation = m_sDescription;
                }
                else
                {
                    Oes.SuspectOperationInfo.AdditionalInformation = _oesAdditionalInformation + ";" + m_sDescription;
                }
            }
        }


        /// <summary>
        /// Обязательный контроль
        /// </summary>
        public bool IsMandatoryControl
        {
            get
            {
                // Direct pass-through to the record, with no notification or validation.
                return Oes.SuspectOperationInfo.IsMandatoryControl;
            }
            set
            {
                Oes.SuspectOperationInfo.IsMandatoryControl = value;
            }
        }
        /// <summary>
        /// Необычная операция
        /// </summary>
        public bool IsUnusualOperation
        {
            get
            {
                // Direct pass-through like IsMandatoryControl; the value is saved with the record
                // on OK.
                return Oes.SuspectOperationInfo.IsUnusualOperation;
            }
            set
            {
                Oes.SuspectOperationInfo.IsUnusualOperation = value;
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Creates a new message for the current OperationID through the controller, inside a
        /// transaction on a pooled save provider, and returns the new ID. Errors the controller
        /// returns in its collection do not stop it: they are shown after the commit and the ID is
        /// still returned.
        /// </summary>
        private decimal CreateOES()
        { 
            
            // создание сообщения
            decimal iOesId;
            // The provider is taken from the pool for this call only and released when the using
            // block ends.
            using (var oSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Locks on the provider object, so other threads in this process that use the same
                // provider instance wait until this transaction ends.
                lock (oSaveProvider)
                {
                    try
                    {
                        oSaveProvider.BeginTransaction(ScriptState);
                        // создаем запрос ОЭС
                        var sController = ServiceLocator.Instance.Resolve<ISuspectOperationController>();
                        IErrorCollection errors = sController.CreateOES(ScriptState, OperationID, false, out iOesId, oSaveProvider);
                        oSaveProvider.Commit();
                        // The commit has already happened at this point, so errors reported here
                        // are shown, but the creation is not undone.
                        if (errors.Count > 0)
                        {
                            ShowErrors(errors);
                        }
                        return iOesId;
                    }
                    catch (QUARATOR.Common.RGeneralException ex)
                    {
                        // Rolls back only if the transaction is still open, because a failure may
                        // come after Commit has ended it. The error collection is kept in the
                        // rethrown exception.
                        if (oSaveProvider.IsTransactionActive) oSaveProvider.Rollback();
                        throw new QUARATOR.Common.RGeneralException(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (oSaveProvider.IsTransactionActive) oSaveProvider.Rollback();
                        // Exceptions of any other type are wrapped in RGeneralException using
                        // their full ToString text.
                        throw new QUARATOR.Common.RGeneralException(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Сохранение запроса
        /// </summary>
        private void SaveRequest(IRSaveProvider provider)
        {
            
            // Saves within the caller's transaction. The caller is responsible for commit or
            // rollback.
            Oes.Save(provider);
        }

        /// <summary>
        /// метод проверяющий свойства по мере их изменения и выставляющий для них признаки ошибки
        /// </summary>
        private void CheckProperty()
        {
            // A null, empty or whitespace ID adds an error under the key "OperationID", and any
            // other value clears it. Because the key is the property name, the error appears on
            // that field.
            if (string.IsNullOrWhiteSpace(OperationID))
            {
                this.AddError("OperationID", new RError("TEXT", "Необходимо задать ИД операционного документа"));
            }
            else
            {
                this.RemoveError("OperationID");
            }
        }

        /// <summary>
        /// Locks the current record in its own transaction. Failures are shown, not rethrown, so
        /// the caller carries on even if the lock was not taken.
        /// </summary>
        private void BlockOes()
        {
            using (var provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);
                        ScriptState.BlockObject(Oes, provider);
                        provider.Commit();
                    }
                    catch (QUARATOR.Common.RGeneralException ex)
                    {
                        if (provider.IsTransactionActive) provider.Rollback();
                        // RGeneralException only has its errors shown, while any other exception
                        // is also added to ScriptState's error collection.
                        this.ShowErrors(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (provider.IsTransactionActive) provider.Rollback();
                        this.ScriptState.ErrorCollection.Add(ex);
                        this.ShowErrors(ex);
                    }
                }
            }
        }


        /// <summary>
        /// Mirror of BlockOes that releases the record's lock, with the same transaction and error
        /// handling.
        /// </summary>
        private void UnBlockOes()
        {
            using (var provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);
                        ScriptState.UnblockObject(Oes, provider);
                        provider.Commit();
                    }
                    catch (QUARATOR.Common.RGeneralException ex)
                    {
                        if (provider.IsTransactionActive) provider.Rollback();
                        this.ShowErrors(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (provider.IsTransactionActive) provider.Rollback();
                        this.ScriptState.ErrorCollection.Add(ex);
                        this.ShowErrors(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Комманда поиска операции по идентификатору
        /// </summary>
        private void FillParametersCommandExecute()
        {
            // These three flags record how the lookup ended. They are checked in order: other
            // error first, then several matches, then found or not found.
            bool bSuccessfulLoad = false;
            bool bTooManyRows = false;
            bool bOtherError = false;
            // сначала ищем ОЭС
            var helper = new OesIDGetter(Oes.SuspectOperationInfo.OperationID, RObjectStandardTypes.OesSuspectOperation);
            try
            {
                helper.Execute();
                // Set only when Execute returns normally, in which case helper.Result holds the
                // found message ID.
                bSuccessfulLoad = true;
            }
            catch (RDBNotFoundException)
            {
                // не нашли этот элемент в базе, это нормально, нам это даже надо
                bSuccessfulLoad = false;
            }
            catch (RDBTooManyRowsException)
            {
                // Найдено несколько загружаемых элементов
                bTooManyRows = true;
            }
            catch(Exception)
            {
                bOtherError = true;
            }
            // Any unexpected lookup failure stops the command with an error dialog, and the
            // current record is left unchanged.
            if(bOtherError)
            { 
                MessageBox.Show("Ошибка загрузки информации по операционному документу", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                return;
            }
            if(bTooManyRows)
            { 
                // When several messages match, none is chosen, so the current record stays as it
                // is.
                MessageBox.Show("Обнаружено несколько сообщений по указанному операционному документу. Загрузка не произведена", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                return;
            }
            // Загрузка успешно завершилась 
            if(bSuccessfulLoad)
            {
                // работаем с существующим
                ROesSuspectOperation oes = new ROesSuspectOperation();
                // The found message is loaded into a separate object, so the current record stays
                // untouched until the user agrees.
                oes.ID = helper.Result;
                oes.Load();
                // Only a message in the OnCheck state may be taken over. Any other state ends the
                // command with a notice.
                if(oes.ApplicationState!=OesState.OnCheck)
                {
                    MessageBox.Show("Сообщение по указанному операционному документу создано и редактированию не подлежит", "Предупреждение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
                    return;
                }
                // A message locked by another operation is never taken over.
                if(oes.GetBlockingOperation()!=null)
                {
                    MessageBox.Show("В базе уже находится сообщение по указанному операционному документу и оно заблокировано другим операционистом", "Предупреждение", MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
                    return;
                }
                  
                    // Answering No leaves the if without changes, and the method ends with the
                    // current record kept.
                    MessageBoxServiceResult res = MessageBox.Show("В базе уже находится сообщение по указанному операционному документу, отредактировать его?","Предупреждение", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Information); 
                    // Да, редактируем, подставляем
                    if (res == MessageBoxServiceResult.Yes)
                    {
                        // The found record replaces the current one, whose lock is released, and
                        // is locked. Its stored additional information is kept so that
                        // Description appends to it.
                        if (Oes.IsLoaded)
                        {
                            // Only a loaded record holds a lock worth releasing before it is
                            // replaced.
                            UnBlockOes();
                        }
                        Oes = oes;
                        // блокируем элемент
                        BlockOes();
                        _oesAdditionalInformation = Oes.SuspectOperationInfo.AdditionalInformation;
                        // A null property name tells the bindings that every property changed, so
                        // all fields re-read the new record.
                        RaisePropertyChanged((string)null);
                        return;
                    }
                
            }
            else
                {
                     // ЭС не нашли, выполняем стандартную процедуру проверки на наличие ОД в базе
                     OperationalDocumentExistenceChecker checker = new OperationalDocumentExistenceChecker();
                     // Text that is not a number is treated as a document that does not exist.
                     decimal dOperationId;
                     var bRes = decimal.TryParse(Oes.SuspectOperationInfo.OperationID, out dOperationId) && checker.CheckExistence(dOperationId);
                     // нашли, при нажатии на кнопку "Заполнить параметры" заполняем,
                     // в противном случае ничего не происходит
                     if (bRes)
                     {
                         // создаем новое сообщение
                         var iOesId = CreateOES();
                         // The record the controller created is loaded by its returned ID into a
                         // fresh object, which replaces the current one.
                         Oes = new ROesSuspectOperation();
                         Oes.ID = iOesId;
                         Oes.Load();
                         // Refreshes every binding so the payer, receiver, date and assignment
                         // fields show the newly created message.
                         RaisePropertyChanged((string)null);
                         return;
                     }
                     else
                     {
                         // Shown both for an ID that is not a number and for a numeric ID with no
                         // matching document.
                         MessageBox.Show("Указанный операционный документ отсутствует в БД, проверьте правильность ввода", "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Warning);
                     }
                }
            
           
        }
        private bool FillParametersCommandCanExecute()
        {
            // The search is allowed only while editing is permitted and the ID is not blank.
            // Example: an ID of "  " disables it.
            return (IsEnabled && !string.IsNullOrWhiteSpace(OperationID));
        }

        /// <summary>
        ///  Команда поиска операции по идентификатору
        /// </summary>
        public ICommand FillParametersCommand
        {
            get
            {
                if (m_FillParametersCommand == null)
                {
                    // Built once with lambdas, so the execute and can-execute delegates always act
                    // on this instance's current state.
                    m_FillParametersCommand = new RDelegateCommand(() => FillParametersCommandExecute(), () => FillParametersCommandCanExecute());
                }
                return m_FillParametersCommand;
            }
        }
        #endregion
        #region Virtuals

        /// <summary>
        /// Виртуал закрытия окна
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Releases the lock on close only if the record was loaded, since a record that was
            // never loaded holds no lock.
            if (Oes.IsLoaded)
            {
                UnBlockOes();
            }
            ScriptState.ErrorCollection.Clear(); // чистим - потому что если есть ошибки, мы не даем закрыть сообщение, а нам не надо
            // After the clear, ScriptState ends up holding USER_CANCEL alone, which marks the
            // outcome as a user cancel.
            ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }

        /// <summary>
        /// Виртуал ОК
        /// </summary>
        protected override void OnOkCommand()
        {
            // 1. Запрашиваем подтверждение
            string sQuestionString = "Сохранить?";

            // Asks for confirmation. Cancel does nothing and leaves the window open.
            MessageBoxServiceResult res = MessageBox.Show(
                sQuestionString,
                "Подтверждение операции",
                MessageBoxServiceButton.OKCancel,
                MessageBoxServiceImage.Question);
            // Only OK continues to the transactional save below.
            if (res == MessageBoxServiceResult.OK)
            {
                // начинаем сохранять
                // провайдер сохранения для транзакционности
                using (var provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        try
                        {
                            // Save and unlock share one transaction, so the lock is released only
                            // if the save is committed. The base OK runs only after the commit.
                            provider.BeginTransaction(ScriptState);
                            SaveRequest(provider);
                            ScriptState.UnblockObject(Oes, provider);
                            provider.Commit();
                            base.OnOkCommand();
                        }
                        catch (QUARATOR.Common.RGeneralException ex)
                        {
                            if (provider.IsTransactionActive) provider.Rollback();
                            // If ShowErrors returns true, the whole save is repeated once in a new
                            // transaction on the same provider.
                            bool bIsOK = this.ShowErrors(ex.ErrorCollection);
                            if (bIsOK)
                            {
                                try
                                {
                                    provider.BeginTransaction(ScriptState);

                                    SaveRequest(provider);
                                    ScriptState.UnblockObject(Oes, provider);
                                    provider.Commit();
                                    base.OnOkCommand();
                                }
                                catch (QUARATOR.Common.RGeneralException retryException)
                                {
                                    // On retry, only real errors from GetOnlyErrorsCollection
                                    // cause a rollback. If the exception carries none, the
                                    // still-open transaction is unlocked, committed and completed
                                    // anyway.
                                    if (retryException.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                    {
                                        if (provider.IsTransactionActive) provider.Rollback();
                                        this.ScriptState.ErrorCollection.Add(retryException);
                                        this.ShowErrors(retryException.ErrorCollection);
                                    }
                                    else
                                    {
                                        if (provider.IsTransactionActive)
                                        {
                                            ScriptState.UnblockObject(Oes, provider);
                                            provider.Commit();
                                            base.OnOkCommand();
                                        }
                                    }
                                }
                                catch (Exception retryException)
                                {
                                    // Any other exception on retry is rolled back, recorded in
                                    // ScriptState and shown, and the window stays open.
                                    if (provider.IsTransactionActive) provider.Rollback();
                                    this.ScriptState.ErrorCollection.Add(retryException);
                                    this.ShowErrors(retryException);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // The unlock call is issued inside the transaction that is then rolled
                            // back. The exception is recorded and shown, and the window stays
                            // open.
                            if (provider.IsTransactionActive)
                            {
                                ScriptState.UnblockObject(Oes, provider);
                                provider.Rollback();
                            }

                            this.ScriptState.ErrorCollection.Add(ex);
                            this.ShowErrors(ex);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Виртуал разблокирования кнопки ОК
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // OK is enabled only when the base allows it, no temporary errors remain, and the
            // record reports IsLoaded, as it does after a Load.
            bool m_IsCanComplete = base.OnCanOkCommand() && GetTemporaryErrors.Count() == 0;
            return m_IsCanComplete && Oes.IsLoaded;
        }

        #endregion
    }
}
