/*
 * Drives the edit form for a reject OES. It obtains the edited ROesRejectBase object, mirrors its
 * participant (a natural, legal or unknown-type client) in form fields, and writes that
 * participant back before saving inside a transaction. The constructor reads the working mode
 * first. In New mode it lets a subclass create the object through CreateNewOes and prefills the
 * client from the activity's client or agreement owner; in other modes it reads the client from
 * the stored object. SelectedOesClientType decides which client view is visible, which typical
 * operation the select-client command launches and with which parameters. The chosen client
 * returns through the operation's termination handler as SelectedObjectID and is then loaded from
 * the business object factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Базовый класс для формы ОЭС отказа
    /// </summary>
    public abstract class OesRejectEventEditViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Хранит ссылку на менеджер валют.
        /// </summary>
        private  QUARATOR.Business.Money.ICurrencyManager m_CurrencyManager;

        /// <summary>
        /// Filled on first read of MessageBox from the service locator.
        /// </summary>
        private QUARATOR.View.Core.IMessageBoxService m_MessageBox;

        /// <summary>
        /// Cache behind OesRejectBase; it stays null until the getter loads it or CreateNewOes
        /// assigns it through the setter.
        /// </summary>
        private QUARATOR.FinancialMonitoring.Oes.ROesRejectBase m_OesRejectBase;

        /// <summary>
        /// Backing field for IsInnerClient: true when the participant was taken from an existing
        /// client object, false when it is entered manually or is of unknown type.
        /// </summary>
        bool m_IsInnerClient;

        // Переменная, содержащая клиента-физ. лицо
        public QUARATOR.Business.Client.INatural m_NaturalClient;
        
        // Переменная, содержащая клиента-юр.лицо
        public QUARATOR.Business.Legal.ILegal m_LegalClient;

        // Переменная, содержащая клиента-неизвестного типа
        public QUARATOR.FinancialMonitoring.Oes.ROesUnknownTypeMember m_UnknownTypeClient;

        // Тип клиента
        private QUARATOR.FinancialMonitoring.Oes.OesMemberType m_OesClientType;

        /// <summary>
        /// Выбор, загрузка клиента - типовая операция
        /// </summary>
        private QUARATOR.Business.TypeManager.ITypicalOperation m_SetNaturalClientTypicalOperation = QUARATOR.Common.REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.TO_GET_WITH_GRID_CLIENT_NATURAL_MULTI_CITIZENSHIP_IDENTITY_INFO_REGISTRATION);
        /// <summary>
        /// Both typical operations are looked up once per instance by system name;
        /// SetClientTypicalOperation chooses between them by the selected client type.
        /// </summary>
        private QUARATOR.Business.TypeManager.ITypicalOperation m_SetLegalClientTypicalOperation = QUARATOR.Common.REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.TO_SELECT_CLIENT_LEGAL_INFO);

        // Список параметров для загрузки клиента
        private QUARATOR.Core.RNamedNullableValueListBase objSetClientTypicalOperationParameterList = new QUARATOR.Core.RNamedNullableValueList();

        public OesRejectEventEditViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {    
            // EditMode must be set first because the OesRejectBase getter branches on it when
            // InitExistingClient triggers the load; the cast throws InvalidCastException if the
            // activity is not an OesRejectEventEditActivity.
            this.EditMode = ((QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OesRejectEventEditActivity)activity).WorkingMode;   
         
            if(this.PhaseActivity.WorkingMode == QUARATOR.ViewModel.Core.ViewModelEditMode.New)
            {
                // Runs before any client property is set so the subclass has its new object in
                // place; the base version does nothing.
                CreateNewOes();
                
                if (PhaseActivity.Client != null || PhaseActivity.Agree != null)
                {
                    // An explicit client on the activity takes priority; otherwise the owner of
                    // the agreement is used.
                    QUARATOR.Business.Client.IClient sampleClient = PhaseActivity.Client ?? PhaseActivity.Agree.Owner;

                    // Every type other than NaturalClient goes to the legal branch, where the
                    // as-cast yields null for a client that does not implement ILegal.
                    if (sampleClient.TypeID == (long)QUARATOR.Core.RObjectStandardTypes.NaturalClient)
                    {  
                        this.NaturalClient = HistoricalHelper.GetLastHistoricalClientState(sampleClient as QUARATOR.Business.Client.INatural);       
                        this.SelectedOesClientType = QUARATOR.FinancialMonitoring.Oes.OesMemberType.Natural;
                        this.IsInnerClient = true;
                    }
                    else
                    {
                        this.LegalClient = HistoricalHelper.GetLastHistoricalClientState(sampleClient as QUARATOR.Business.Legal.ILegal); 
                        this.SelectedOesClientType = QUARATOR.FinancialMonitoring.Oes.OesMemberType.Legal;
                        this.IsInnerClient = true;
                    }
                }

                // The subclass hook for loading parameters runs only in New mode and only when the
                // activity carries an operational document id.
                if (PhaseActivity.OperationalDocumentId.HasValue)
                {
                    OnConstructorLoadParamsByOperationalDocumentID();
                }
            }
            else
            {     
                // Every mode other than New reads the participant back from the stored object,
                // which loads it through the OesRejectBase getter.
                InitExistingClient();    
            }

            // Sets or clears the temporary error on the client type, so OnCanOkCommand reflects
            // the initial state of the form.
            CheckProperty();
        }

        /// <summary>
        /// Установить признак чужого клиента
        /// </summary>
        protected void InitExistingClient()
        {
            // The three checks are separate ifs rather than else-ifs, so a member matching more
            // than one of them ends with the last match. The client type is copied from the stored
            // member so that the visible view matches it.
            if (OesRejectBase.ClientInfo.IsNaturalMember)
            {
                NaturalClient = OesRejectBase.ClientInfo.Client as QUARATOR.Business.Client.INatural;
                SelectedOesClientType = OesRejectBase.ClientInfo.OesType;
                IsInnerClient = true;
            }

            if (OesRejectBase.ClientInfo.IsLegalMember)
            {
                LegalClient = OesRejectBase.ClientInfo.Client as QUARATOR.Business.Legal.ILegal;
                SelectedOesClientType = OesRejectBase.ClientInfo.OesType;
                IsInnerClient = true;
            }

            // An unknown-type participant is kept as the member object itself and clears
            // IsInnerClient, which makes IsClientReadOnly false.
            if (OesRejectBase.ClientInfo is QUARATOR.FinancialMonitoring.Oes.ROesUnknownTypeMember)
            {
                UnknownTypeClient = OesRejectBase.ClientInfo as QUARATOR.FinancialMonitoring.Oes.ROesUnknownTypeMember;
                SelectedOesClientType = (OesRejectBase.ClientInfo as QUARATOR.FinancialMonitoring.Oes.ROesUnknownTypeMember).OesType;
                IsInnerClient = false;
            }
        }

        /// <summary>
        /// Hook for subclasses to assign a fresh object through the OesRejectBase setter in New
        /// mode; the base version is empty.
        /// </summary>
        protected virtual void CreateNewOes()
        {
            
        }

        /// <summary>
        /// Возвращает ссылку на менеджер валют.
        /// </summary>
        protected QUARATOR.Business.Money.ICurrencyManager CurrencyManager
        {
            get
            {
                // Resolved on first use and reused afterwards.
                if (m_CurrencyManager == null)
                {
                    m_CurrencyManager = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.Business.Money.ICurrencyManager>();
                }
                return m_CurrencyManager;
            }
        }

        protected QUARATOR.View.Core.IMessageBoxService MessageBox
        {
            get
            {
                if (m_MessageBox == null)
                {
                    m_MessageBox = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<View.Core.IMessageBoxService>();
                }
                return m_MessageBox;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Both IsEnabled and IsReadOnly are derived from IsCanEditObject, so bindings can
                // use whichever polarity they need.
                return this.IsCanEditObject;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return !this.IsCanEditObject;
            }
        }  

        protected QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OesRejectEventEditActivity PhaseActivity
        {
            get
            {
                // The as-cast returns null for an activity of another type, whereas the cast in
                // the constructor would throw.
                return this.Activity as QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OesRejectEventEditActivity;
            }
        }

        /// <summary>
        /// Возвращает тип ОЭС по сообщению об операции
        /// </summary>
        protected QUARATOR.Core.RObjectStandardTypes OesType
        {
            get
            {
                // Delegates to OnGetOesType, which throws in this base class, so reading OesType
                // requires a subclass override.
                return OnGetOesType();
            }
        }

        /// <summary>
        /// Возвращает или задает ссылку на ОЭС сообщения об операции, из которого редактируются данные о клиенте 
        /// не переопределяется
        /// </summary>
        protected QUARATOR.FinancialMonitoring.Oes.ROesRejectBase OesRejectBase
        {
            get
            {
                // Loaded lazily once; later reads return the cached object until the setter
                // replaces it.
                if (m_OesRejectBase == null)
                {
                    // With exactly one operation document in the script state, the id and type
                    // come from its primary object. With none or several, the id comes from the
                    // activity's OesId and the type from OesType.
                    if (this.ScriptState.OperationDocuments.Count == 1)
                    {
                        
                        Decimal oesID = ((QUARATOR.Business.BankOperation.IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        Int64 oesType = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                        // The document's type must inherit from the declaration with this fixed
                        // id; otherwise an RGeneralException naming the type is thrown.
                        QUARATOR.Business.TypeManager.IType rejectType = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(903);
                        QUARATOR.Business.TypeManager.IType docType = QUARATOR.TypeManager.RTypePull.GetTypeDeclaration(oesType);

                        if (!docType.IsInheritsFrom(rejectType))
                        {
                            throw new QUARATOR.Common.RGeneralException("Неверный тип объекта в основном элементе (" + oesType + ")");
                        }

                        // Edit and WorkFlow create an empty object of the document type and load
                        // it by id; Copy fetches it through GetObject. In any other mode the field
                        // stays null, and the id is still written back to the activity.
                        if (EditMode == ViewModel.Core.ViewModelEditMode.Edit || EditMode == ViewModel.Core.ViewModelEditMode.WorkFlow)
                        {
                            m_OesRejectBase = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(oesType) as QUARATOR.FinancialMonitoring.Oes.ROesRejectBase; 
                            m_OesRejectBase.ID = oesID;
                            m_OesRejectBase.Load();
                        }
                        else if (EditMode == ViewModel.Core.ViewModelEditMode.Copy)
                        {
                            m_OesRejectBase = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(oesID, oesType) as QUARATOR.FinancialMonitoring.Oes.ROesRejectBase;
                        }

                        ((QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OesRejectEventEditActivity)Activity).OesId = oesID;
                    }
                    else if (EditMode == ViewModel.Core.ViewModelEditMode.Edit)
                    {
                        // Without a single document only Edit and Copy are handled here.
                        // OesId.Value throws InvalidOperationException when the activity has no
                        // id.
                        m_OesRejectBase = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(OesType) as QUARATOR.FinancialMonitoring.Oes.ROesRejectBase; 
                        m_OesRejectBase.ID = ((QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OesRejectEventEditActivity)Activity).OesId.Value;
                        m_OesRejectBase.Load();
                    }
                    else if (EditMode == ViewModel.Core.ViewModelEditMode.Copy)
                    {
                        m_OesRejectBase = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(((QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities.OesRejectEventEditActivity)Activity).OesId.Value, OesType) as QUARATOR.FinancialMonitoring.Oes.ROesRejectBase;
                    }
                }

                return m_OesRejectBase;
            }
            set
            {
                // Replaces the cache, so later reads return this object instead of loading one.
                m_OesRejectBase = value;
            }
        }

        protected virtual void OnConstructorLoadParamsByOperationalDocumentID()
        {
            
        }

        protected virtual QUARATOR.Core.RObjectStandardTypes OnGetOesType()
        {
            // Thrown whenever OesType is read on a class that does not override this method.
            throw new QUARATOR.Common.RGeneralException("Базовый тип ОЭС по случаю отказа должен быть переопределен в дочернем классе");
        }

        protected virtual void CheckProperty()
        {
            // AddError keys the temporary error by property name, so RemoveError clears the same
            // entry; OnCanOkCommand keeps OK disabled while any such error exists.
            if(SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NotSet)
            {
                AddError("SelectedOesClientType", new QUARATOR.Common.RError("TEXT", "Тип клиента должен быть задан"));
            }
            else
            {
                RemoveError("SelectedOesClientType");
            }
        }

        /// <summary>
        /// Обновляет все свойства класса в полях ввода
        /// </summary>
        protected void RefreshAllProperties()
        {
            // Under the INotifyPropertyChanged convention, a null property name tells bindings
            // that every property has changed.
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// Проверка изменения типа клиента
        /// </summary>
        /// <returns>true, если тип изменен</returns>
        private bool IsOesMemberTypeChanged()
        {
            // Compares the stored member's kind with the form selection. A natural member matches
            // Natural or NaturalEntrepreneur, a legal member matches Legal, an unknown-type member
            // matches UnknownTypeMember, and anything else matches NotSet. For example, a stored
            // natural member with Legal selected gives isSame false, so the method returns true.
            // It reads the field directly, so OesRejectBase must already be loaded.
            Boolean isSame = false;

            if (m_OesRejectBase.ClientInfo.IsNaturalMember)
            {
                isSame = ((SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Natural) || (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NaturalEntrepreneur));
            }
            else if (m_OesRejectBase.ClientInfo.IsLegalMember)
            {
                isSame = (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Legal);
            }
            else if (m_OesRejectBase.ClientInfo is QUARATOR.FinancialMonitoring.Oes.ROesUnknownTypeMember)
            {
                isSame = (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.UnknownTypeMember); 
            }
            else
            {
                isSame = (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NotSet);
            }

            return !isSame;
        }

        /// <summary>
        /// Синхронизировать ссылку на клиента в полях формы с привязанной БК
        /// </summary>
        protected void SyncClientInfo()
        {
            // A new member object is built when there is none or when its kind differs from the
            // selection; otherwise only the client reference of the existing member is updated.
            if (OesRejectBase.ClientInfo == null || (this.IsOesMemberTypeChanged()))
            {
                if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Natural 
                    || SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NaturalEntrepreneur)
                {
                    // NaturalEntrepreneur shares the natural branch, and OesType keeps the exact
                    // value that was selected.
                    var natural = new QUARATOR.FinancialMonitoring.Oes.ROesMemberBase(true);
                    natural.OesType = SelectedOesClientType;
                    natural.Client = NaturalClient;  
                    natural.IsInnerClient = IsInnerClient;

                    this.OesRejectBase.ClientInfo = natural;               
                }
                else if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Legal)
                {
                    var legal = new QUARATOR.FinancialMonitoring.Oes.ROesMemberBase(true);
                    legal.OesType = SelectedOesClientType;
                    legal.Client = LegalClient;
                    legal.IsInnerClient = IsInnerClient;
                    this.OesRejectBase.ClientInfo = legal;
                }
                else
                {
                    // Every other selection, NotSet included, produces an unknown-type member that
                    // carries no client reference.
                    var unkno = new QUARATOR.FinancialMonitoring.Oes.ROesUnknownTypeMember(true);
                    unkno.OesType = SelectedOesClientType;
                    this.OesRejectBase.ClientInfo = unkno;               
                }
            }
            else
            {        
                // On the keep path an unknown-type member is left untouched, while a natural or
                // legal member receives the current form client.
                if (m_OesRejectBase.ClientInfo is QUARATOR.FinancialMonitoring.Oes.IOesNaturalMember)
                {
                    (m_OesRejectBase.ClientInfo as QUARATOR.FinancialMonitoring.Oes.ROesMemberBase).Client = NaturalClient;
                }
                else if (m_OesRejectBase.ClientInfo is QUARATOR.FinancialMonitoring.Oes.IOesLegalMember)
                {
                    (m_OesRejectBase.ClientInfo as QUARATOR.FinancialMonitoring.Oes.ROesMemberBase).Client = LegalClient;
                }
            }                 
        }
        
        protected override void OnValidate()
        {
            // This method's errors are collected separately and appended after the base validation
            // has run.
            base.OnValidate();

            QUARATOR.Core.IErrorCollection errorCollection = new QUARATOR.Common.RErrorCollection();

            if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NotSet)
            {
                errorCollection.Add(new QUARATOR.Common.RError("TEXT", "Тип участника должен быть задан"));
            }
            // Natural and NaturalEntrepreneur check the natural client; every other selection
            // checks the legal client.
            if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Natural 
                || SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NaturalEntrepreneur)
            {
                if (NaturalClient == null)
                {
                    errorCollection.Add(new QUARATOR.Common.RError("TEXT", "Клиент должен быть задан"));
                }               
            }
            else if (LegalClient == null)
            {
                errorCollection.Add(new QUARATOR.Common.RError("TEXT", "Клиент должен быть задан"));
            }

            this.ErrorCollection.AddRange(errorCollection);
        }

        /// <summary>
        /// Сохранение сообщения об операции  
        /// </summary>
        protected virtual void SaveOES(QUARATOR.Common.IRSaveProvider provider)
        {
            // Sync must come first so the saved object carries the participant currently chosen in
            // the form.
            this.SyncClientInfo();

            this.OesRejectBase.Save(provider);
        }

        #region Команды ViewModel

        /// <summary>
        /// Команда для применения изменений - Сохранить ОЭС
        /// </summary>
        protected override void OnOkCommand()
        {
            String question = "Сохранить?";
            // Nothing is saved unless the user confirms with OK.
            QUARATOR.View.Core.MessageBoxServiceResult result = this.MessageBox.Show(question, "Подтверждение операции", QUARATOR.View.Core.MessageBoxServiceButton.OKCancel, QUARATOR.View.Core.MessageBoxServiceImage.Question);

            if (result == QUARATOR.View.Core.MessageBoxServiceResult.OK)
            {
                bool msgResult;
                // The provider is disposed when the using block ends, whether the save succeeds or
                // fails.
                using (QUARATOR.Common.IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        lock (provider)
                        {
                            // The transaction is bound to the script state, and base.OnOkCommand
                            // runs only after the commit succeeds.
                            provider.BeginTransaction(this.ScriptState);

                            this.SaveOES(provider);

                            provider.Commit();

                            base.OnOkCommand();
                        }
                    }
                    catch (QUARATOR.Common.RGeneralException ex)
                    {
                        // The transaction is rolled back before the errors are shown, so a retry
                        // starts a new transaction.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }

                        // ShowErrors returns whether the user chose to continue; if so, the whole
                        // save is repeated in a new transaction.
                        msgResult = this.ShowErrors(ex.ErrorCollection);

                        if (msgResult)
                        {
                            try
                            {
                                lock (provider)
                                {
                                    provider.BeginTransaction(this.ScriptState);

                                    this.SaveOES(provider);

                                    provider.Commit();
                                    base.OnOkCommand();
                                }
                            }
                            catch (QUARATOR.Common.RGeneralException e)
                            {
                                // On the retry, an exception whose collection holds no actual
                                // errors does not abort: any open transaction is committed and the
                                // form completes.
                                if (e.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                {
                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Rollback();
                                    }
                                    this.ScriptState.ErrorCollection.Add(e);
                                    this.ShowErrors(e.ErrorCollection);
                                }
                                else
                                {
                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Commit();
                                        base.OnOkCommand();
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Any other failure during the retry is rolled back, recorded in
                                // the script state and shown.
                                if (provider.IsTransactionActive)
                                {
                                    provider.Rollback();
                                }
                                this.ScriptState.ErrorCollection.Add(e);
                                this.ShowErrors(e);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A non-RGeneralException from the first attempt is rolled back, recorded
                        // and shown without a retry.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        this.ScriptState.ErrorCollection.Add(ex);
                        this.ShowErrors(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Активность кнопки применения изменений - Сохранить ОЭС
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns>Активность кнопки</returns>
        protected override bool OnCanOkCommand(object param)
        {
            // OK stays disabled while any temporary error is registered, such as an unset client
            // type or, in a subclass, an unset reject reason.
            bool result =
                base.OnCanOkCommand(param)
                && this.GetTemporaryErrors.Count() == 0;
            return result;
        }

        /// <summary>
        /// Команда для отмены изменений
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Clearing first leaves USER_CANCEL as the only entry the caller finds in the script
            // state.
            this.ScriptState.ErrorCollection.Clear();
            this.ScriptState.ErrorCollection.Add(QUARATOR.Common.RError.USER_CANCEL);
            base.OnCloseCommand();
        }

        /// <summary>
        /// Возвращает описание типа отказа
        /// </summary>
        public String RejectTypeDescription
        {
            get
            {
                // Reading this loads OesRejectBase if it is not yet cached.
                return this.OesRejectBase.MetadataObject.Name;
            }

        }

        /// <summary>
        /// Показывает необходимость отображать расчетно-кассовый центр (доп. параметры операции)
        /// </summary>
        public Boolean IsOperationParametersVisible
        {
            get
            {
                // Reads OesType, so it depends on the subclass override of OnGetOesType.
                return this.OesType == QUARATOR.Core.RObjectStandardTypes.OesRejectMakeAgreement;
            }
        }

        #endregion

        #region Участник операции

        private bool IsInnerClient
        {
            get
            {
                return m_IsInnerClient;
            }
            set
            {
                m_IsInnerClient = value;
                // IsClientReadOnly returns this flag, so its binding is refreshed on every change.
                RaisePropertyChanged(() => this.IsClientReadOnly);
            }
        }
       
        // Свойство возвращает/устанавливает клиента-физ. лица
        public QUARATOR.Business.Client.INatural NaturalClient
        {
            get
            {
                // Never returns null: an empty historical client is created on the first read, and
                // again after the field has been set to null.
                if (m_NaturalClient == null)
                {
                    m_NaturalClient = new QUARATOR.Business.Client.RHistoricalClient(true);                                
                }
                return m_NaturalClient;
            }
            set
            {
                m_NaturalClient = value;
                RaisePropertyChanged(() => this.NaturalClient);
            }
        }
        
        // Свойство возвращает/устанавливает клиента-юр. лица
        public QUARATOR.Business.Legal.ILegal LegalClient
        {
            get
            {
                if (m_LegalClient == null)
                {
                    // Same lazy creation as NaturalClient, so the legal getter never returns null
                    // either.
                    m_LegalClient = new QUARATOR.Business.Legal.RHistoricalLegal(true);
                }
                return m_LegalClient;
            }
            set
            {
                m_LegalClient = value;
                RaisePropertyChanged(() => this.LegalClient);
            }
        }

        // Свойство возвращает/устанавливает клиента неизвестного типа
        public QUARATOR.FinancialMonitoring.Oes.ROesUnknownTypeMember UnknownTypeClient
        {
            get
            {
                return m_UnknownTypeClient;
            }
            set
            {
                m_UnknownTypeClient = value;
                RaisePropertyChanged(() => this.UnknownTypeClient);
            }
        }

        // Тип клиента
        public IDictionary<QUARATOR.FinancialMonitoring.Oes.OesMemberType, String> OesClientTypeList
        {
            get
            {
                // Built anew by EnumUtility from the OesMemberType enum on every read.
                return QUARATOR.Core.EnumUtility.GetDictionary<QUARATOR.FinancialMonitoring.Oes.OesMemberType>();
            }
        }

        // Тип клиента
        public QUARATOR.FinancialMonitoring.Oes.OesMemberType SelectedOesClientType
        {
            get
            {
                return m_OesClientType;
            }
            set
            {
                m_OesClientType = value;
                // CheckProperty runs before the notifications, so the temporary error is already
                // current when bindings and the OK command re-query.
                CheckProperty();
                RaisePropertyChanged(() => SelectedOesClientType);
                RaisePropertyChanged(() => IsNaturalClientViewVisible);
                RaisePropertyChanged(() => IsLegalClientViewVisible);           
            }
        }

        public bool IsNaturalClientViewVisible
        {
            get
            {
                // NaturalEntrepreneur shares the natural client view.
                return (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Natural || SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NaturalEntrepreneur);
            }
        }

        public bool IsLegalClientViewVisible
        {
            get
            {
                return (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Legal);
            }
        }

        public bool IsUnknownTypeClientViewVisible
        {
            get
            {
                return (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.UnknownTypeMember);
            }
        }

        /// <summary>
        /// Возвращает типовую операцию выбора , создания или загрузки клиента.
        /// </summary>
        public QUARATOR.Business.TypeManager.ITypicalOperation SetClientTypicalOperation
        {
            get
            {
                // Returns null for NotSet, UnknownTypeMember and any other type, and RunOperation
                // then does nothing.
                if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Legal)
                    return m_SetLegalClientTypicalOperation;
                else if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Natural || SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NaturalEntrepreneur)
                {
                    return m_SetNaturalClientTypicalOperation;
                }
                return null;
            }
        }

        /// <summary>
        /// Параметры типовой операции для выбора клиента
        /// </summary>
        public QUARATOR.Core.RNamedNullableValueListBase SetClientTypicalOperationParameterList
        {
            get
            {
                // The same list instance is cleared and refilled on every read, so a reference
                // returned earlier changes as well; RunOperation then appends SelectObject to this
                // same instance.
                objSetClientTypicalOperationParameterList.Clear();
                if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Legal)
                {
                    // Legal gets one parameter and the natural types get two; any other type gets
                    // an empty list.
                    objSetClientTypicalOperationParameterList.Add(new QUARATOR.Core.RNamedNullableValue("ВыбиратьОбъект", new QUARATOR.Core.NumberWrapper("1")));
                }
                else if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Natural || SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NaturalEntrepreneur)
                {
                    objSetClientTypicalOperationParameterList.Add(new QUARATOR.Core.RNamedNullableValue("ТипКлиента", new QUARATOR.Core.StringWrapper("8")));
                    objSetClientTypicalOperationParameterList.Add(new QUARATOR.Core.RNamedNullableValue("autosearch", new QUARATOR.Core.StringWrapper("N")));
                }
                return objSetClientTypicalOperationParameterList;
            }
        }

        /// <summary>
        /// Свойство определяет можно ли редактировать клиента (включен чекбокс или нет)
        /// </summary>
        public Boolean IsClientReadOnly
        {
            get
            {
                // The client is read-only exactly when it was taken from an existing client
                // object.
                return this.IsInnerClient;
            }
        }

        /// <summary>
        /// Свойство определяет доступно ли поле выбора типа клиента 
        /// </summary>
        public Boolean IsClientTypeListEnabled
        {
            get
            {
                return this.IsEnabled;
            }
        }

        #region Команды

        /// <summary>
        /// Идентификатор объекта, выбранного в результате установки чужого клиента
        /// </summary>
        protected Decimal SelectedObjectID { get; set; }
        

        /// <summary>
        /// Команда выбора клиента из списка действующих
        /// </summary>
        private System.Windows.Input.ICommand m_SetClientCommand;
        public System.Windows.Input.ICommand SetClientCommand
        {
            get
            {
                if (m_SetClientCommand == null)
                {
                    // Created on first read; the lambdas re-evaluate the execute and can-execute
                    // methods on each call.
                    m_SetClientCommand = new QUARATOR.Core.RDelegateCommand(() => { this.SetClientCommandExecute(); }, () => { return this.SetClientCommandCanExecute(); });
                }
                return m_SetClientCommand;
            }
        }

        private void SetClientCommandExecute()
        {
            // The typical operation and its parameters are chosen by the current client type at
            // the moment of execution.
            RunOperation(SetClientTypicalOperation, SetClientTypicalOperationParameterList, SetClientHandler);
        }

        protected virtual Boolean SetClientCommandCanExecute()
        {
            // Requires an edit or new object and excludes NotSet and UnknownTypeMember.
            return ((this.IsEditObject || this.IsNewObject) && (this.SelectedOesClientType != QUARATOR.FinancialMonitoring.Oes.OesMemberType.NotSet) && (this.SelectedOesClientType != QUARATOR.FinancialMonitoring.Oes.OesMemberType.UnknownTypeMember));
        }


        /// <summary>
        /// Обработчик события получения клиента из типовой операции выбора
        /// </summary>
        /// <param name="sender"></param>
        private void SetClientHandler(QUARATOR.Activity.Core.IActivity sender)
        {
            // Reads the chosen id first; an id of 0 means nothing was selected and leaves the form
            // unchanged.
            OperationFinishedHandler(sender);
            if (SelectedObjectID != 0)
            {
                this.IsInnerClient = true;
                if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Natural || SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.NaturalEntrepreneur)
                {
                    // Забираем клиента из а БД
                    QUARATOR.Business.Client.INatural objSelectedClient = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(SelectedObjectID, QUARATOR.Core.RObjectStandardTypes.NaturalClient) as QUARATOR.Business.Client.INatural;
                    // The client is fetched by the selected id and replaced with its last
                    // historical state before it is shown.
                    this.NaturalClient = HistoricalHelper.GetLastHistoricalClientState(objSelectedClient);
                }
                else if (SelectedOesClientType == QUARATOR.FinancialMonitoring.Oes.OesMemberType.Legal)
                {
                    // Забираем клиента из а БД
                    QUARATOR.Business.Legal.ILegal objSelectedClient = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(SelectedObjectID, QUARATOR.Core.RObjectStandardTypes.LegalClient) as QUARATOR.Business.Legal.ILegal;
                    // Legal clients follow the same path: fetched by id, then reduced to their
                    // last historical state.
                    this.LegalClient = HistoricalHelper.GetLastHistoricalClientState(objSelectedClient);
                }
            }
        }

        private System.Windows.Input.ICommand m_FillClientManuallyCommand;
        public System.Windows.Input.ICommand FillClientManuallyCommand
        {
            get
            {
                if (m_FillClientManuallyCommand == null)
                {
                    m_FillClientManuallyCommand = new QUARATOR.Core.RDelegateCommand(() => { this.FillClientManuallyCommandExecute(); }, () => { return this.FillClientManuallyCommandCanExecute(); });
                }
                return m_FillClientManuallyCommand;
            }
        }

        private void FillClientManuallyCommandExecute()
        {
            // Both client references are cleared, so the getters hand out fresh empty historical
            // objects, and clearing IsInnerClient makes the client editable.
            this.NaturalClient = null;
            this.LegalClient = null;
            this.IsInnerClient = false;
        }

        protected virtual Boolean FillClientManuallyCommandCanExecute()
        {
            // Only available once a client has been taken from an existing object, which keeps
            // manual entry from being reset repeatedly.
            return ((this.IsEditObject || this.IsNewObject) && (this.SelectedOesClientType != QUARATOR.FinancialMonitoring.Oes.OesMemberType.NotSet)) && IsInnerClient;
        }

        /// <summary>
        /// Запускает типовую операцию
        /// </summary>
        /// <param name="typicalOperation">Типовая операция</param>
        /// <param name="handler">Обработчик завершения типовой операции</param>
        protected void RunOperation(QUARATOR.Business.TypeManager.ITypicalOperation typicalOperation, QUARATOR.Core.RNamedNullableValueListBase operationParameters,  System.Action<QUARATOR.Activity.Core.IActivity> handler)
        {
            // A null operation is ignored without any message.
            if (typicalOperation != null)
            {
                // SelectObject=true is appended to the caller's list, or to a new list when none
                // is given.
                QUARATOR.Core.RNamedNullableValueListBase prms = operationParameters ?? new QUARATOR.Core.RNamedNullableValueList();
                QUARATOR.Core.RNamedNullableValue resultOnly = new QUARATOR.Core.RNamedNullableValue("SelectObject", new QUARATOR.Core.BoolWrapper(true));
                prms.Add(resultOnly);

                QUARATOR.Activity.OperationEngine.IOperationEngineActivity operationEngineActivity = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.Activity.OperationEngine.IOperationEngineActivity>();
                // The handler runs when the operation engine activity terminates and receives that
                // activity as sender.
                operationEngineActivity.Terminated += handler.Invoke;
                operationEngineActivity.Start(typicalOperation, prms);
            }
        }

        /// <summary>
        /// Обработчик завершения типовой операции
        /// </summary>
        /// <param name="sender">Ссылка на текущую активность</param>
        protected void OperationFinishedHandler(QUARATOR.Activity.Core.IActivity sender)
        {
            sender.Terminated -= this.OperationFinishedHandler;
            // The cast assumes the terminated activity's result object is an IBankOperationResult.
            // A null value maps to id 0; any other value is converted with Convert.ToDecimal.
            QUARATOR.Business.BankOperation.IBankOperationResult result = (QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject;
            if (result.Value == null)
            {
                this.SelectedObjectID = 0;
            }
            else
            {
                this.SelectedObjectID = Convert.ToDecimal(result.Value);
            }
        }
       
        #endregion

        #endregion

        # region Поля не для отказов по сделке

        public string ResponsibleEmployeePhone
        {
            get
            {
                // Reads and writes go straight to the object, which is loaded first through
                // OesRejectBase if needed.
                return this.OesRejectBase.ResponsibleEmployeePhone;
            }
            set
            {
                this.OesRejectBase.ResponsibleEmployeePhone = value;
                this.RaisePropertyChanged(() => this.ResponsibleEmployeePhone);
            }
        }

        #endregion

    }
}
