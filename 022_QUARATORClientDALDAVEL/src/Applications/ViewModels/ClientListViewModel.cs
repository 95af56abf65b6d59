/*
 * Drives the context menu and commands of a data grid that lists clients. A working mode passed to
 * the constructor decides which menu entries appear and which typical operation the agreement list
 * uses. A SelectedRowsHelper wraps the grid selection and feeds a BankOperationParametersHelper,
 * which builds operation parameter lists from column values of the selected rows. Each command is
 * created on first use as an RDelegateCommand. Its execute step pairs a cached typical operation
 * with a freshly built parameter list and hands both to OperationEngineHelper, or reports an error
 * when the list is null. The menu merges fixed items, transitions and operation menus read from
 * STATE_MACHINE table functions, and report transitions from the base class.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System;
using System.Data;

using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

using QUARATOR.Collection;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Client.DALDAVEL.Applications.Activities;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Grid view model for clients. ISelectedItems is implemented explicitly, so the selection is
    /// reachable only through the interface and comes straight from the base grid's SelectedItems.
    /// </summary>
    public class ClientListViewModel : DataGridViewModel, ISelectedItems
    {
        /// <summary>
        /// Operation menu loaded from the database and cached. It stays null when the query returns
        /// no items, so an empty result is queried again each time the create-mode menu is built.
        /// </summary>
        private ObservableCollection<IViewModelMenuItem> m_ClientMenuItems;
        /// <summary>
        /// Backing field for the MessageBox property. It is filled on first access through the
        /// service locator, so read it only through that property.
        /// </summary>
        private IMessageBoxService m_MessageBox;

        /// <summary>
        /// Backing fields for the commands. Each is created on the first read of its property and
        /// reused afterwards, so bindings and menu items share one command instance and its
        /// CanExecute logic.
        /// </summary>
        private ICommand m_CreateCommand;
        private ICommand m_ShowCommand;
        private ICommand m_EditCommand;
        private ICommand m_DeleteCommand;
        private ICommand m_AgreementListCommand;
        private ICommand m_AccountListCommand;
        private ICommand m_DocumentsIssuedByCommand;
        private ICommand m_DocumentsIssuedToCommand;
        private ICommand m_ErrandsCommand;
        private ICommand m_CreditRequestsCommand;
        private ICommand m_DuplicatesVerificationCommand;
        private ICommand m_StartOperationCommand;

        /// <summary>
        /// Typical operations looked up on first read and cached for the life of the view model.
        /// The agreement operation is chosen by WorkingMode at that first read and is not chosen
        /// again.
        /// </summary>
        private ITypicalOperation m_CreateClientOperation;
        private ITypicalOperation m_AgreementListOperation;
        private ITypicalOperation m_AccountListOperation;
        private ITypicalOperation m_DocumentsListOperation;
        private ITypicalOperation m_ErrandListOperation;
        private ITypicalOperation m_CreditRequestListOperation;
        private ITypicalOperation m_DuplicatesVerificationOperation;

        #region ClientListViewModel

        /// <summary>
        /// SelectedRowsHelper is built before BankOperationParametersHelper because the latter
        /// takes it as input. The first helper receives this instance itself, not a copy of the
        /// selection. The base constructor gets the activity, SQL collection and report.
        /// </summary>
        public ClientListViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report, ClientListWorkingMode workingMode)
            : base(activity, sqlCollection, report)
        {
            WorkingMode = workingMode;
            SelectedRowsHelper = new SelectedRowsHelper(this);
            BankOperationParametersHelper = new BankOperationParametersHelper(SelectedRowsHelper);
        }

        #endregion

        #region  Свойства

        /// <summary>
        /// Set only in the constructor. It decides whether Add, Edit and Delete are offered, which
        /// operation block and create-mode menu are shown, and which agreement operation is looked
        /// up.
        /// </summary>
        private ClientListWorkingMode WorkingMode { get; set; }
        private SelectedRowsHelper SelectedRowsHelper { get; set; }
        private BankOperationParametersHelper BankOperationParametersHelper { get; set; }

        #endregion

        #region IMessageBoxService

        /// <summary>
        /// Resolves the message box service on first access and keeps it. Resolution happens again
        /// only if the previous resolve returned null.
        /// </summary>
        protected IMessageBoxService MessageBox
        {
            get
            {
                if (m_MessageBox == null)
                {
                    m_MessageBox = Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                return m_MessageBox;
            }
        }

        #endregion

        #region Команды

        #region Основные команды

        /// <summary>
        /// Команда добавить
        /// </summary>
        public ICommand CreateCommand
        {
            // CanExecute is delegated to CreateCommandCanExecute, which enables the command
            // regardless of selection.
            get { return m_CreateCommand ?? (m_CreateCommand = new RDelegateCommand(() => CreateCommandExecute(), () => CreateCommandCanExecute())); }
        }

        /// <summary>
        /// Starts the client-creation operation with the list from CreateClientOperationParameters.
        /// That getter returns a new empty list on each read, so the operation starts with no
        /// preset values.
        /// </summary>
        private void CreateCommandExecute()
        {
            if (CreateClientOperationParameters != null)
            {
                this.OperationEngineHelper.StartBankOperation(CreateClientOperation, CreateClientOperationParameters);
            }
            else
            {
                ShowOperationParametersError();
            }
        }

        /// <summary>
        /// Returns true with or without selected rows, so Add stays enabled on an empty grid.
        /// </summary>
        private bool CreateCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Команда Просмотреть
        /// </summary>
        public ICommand ShowCommand
        {
            // Enabled only when rows are selected and the operation engine allows the View
            // transition for the context objects.
            get { return m_ShowCommand ?? (m_ShowCommand = new RDelegateCommand(() => ShowCommandExecute(), () => ShowCommandCanExecute())); }
        }

        /// <summary>
        /// Passes every object from the context menu list in one call, so a multi-row selection
        /// goes to the engine as a single View transition.
        /// </summary>
        private void ShowCommandExecute()
        {
            this.OperationEngineHelper.ExecuteTransitionBySystemName(TransitionSystemName.View, GetContextMenuObjectList());
        }

        /// <summary>
        /// Both conditions must hold. Because &amp;&amp; short-circuits, the engine's permission
        /// check is skipped when nothing is selected.
        /// </summary>
        private bool ShowCommandCanExecute()
        {
            return SelectedRowsHelper.SelectedRowsExist && this.OperationEngineHelper.CanExecuteTransitionBySystemName(GetContextMenuObjectList(), TransitionSystemName.View);
        }

        /// <summary>
        /// Команда Редактировать
        /// </summary>
        public ICommand EditCommand
        {
            get { return m_EditCommand ?? (m_EditCommand = new RDelegateCommand(() => EditCommandExecute(), () => EditCommandCanExecute())); }
        }

        /// <summary>
        /// Two paths. When SelectedRowWrapper is set, one Edit transition runs for all context
        /// objects, with GL_N01CLID taken from that row's CLID column. Otherwise, if
        /// SelectedRowsWrappers exists, one Edit transition runs per context object with that
        /// object's own ID. Example: objects with IDs 5, 7 and 9 give three calls carrying
        /// GL_N01CLID 5, 7 and 9 in turn. With neither set, nothing runs.
        /// </summary>
        private void EditCommandExecute()
        {
            INamedNullableValueList listParameter = new RNamedNullableValueList();
            if (SelectedRowsHelper.SelectedRowWrapper != null)
            {
                // Convert.ToDecimal turns the row's CLID value into the decimal the parameter
                // carries.
                listParameter.Add("GL_N01CLID", Convert.ToDecimal(SelectedRowsHelper.SelectedRowWrapper["CLID"]));
                this.OperationEngineHelper.ExecuteTransitionBySystemName(TransitionSystemName.Edit, GetContextMenuObjectList(), listParameter);
            }
            else
            {
                if (SelectedRowsHelper.SelectedRowsWrappers != null)
                {
                    foreach (IBDObjectReference clientObject in GetContextMenuObjectList())
                    {
                        // The same list is reused on each pass. Clearing it first leaves only the
                        // current object's ID in it.
                        listParameter.Clear();
                        listParameter.Add("GL_N01CLID", clientObject.ID);
                        // A one-element reference list limits this Edit transition to the current
                        // object alone.
                        List<IBDObjectReference> objectReferences = new List<IBDObjectReference>();
                        objectReferences.Add(clientObject);
                        this.OperationEngineHelper.ExecuteTransitionBySystemName(TransitionSystemName.Edit, objectReferences, listParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as Show, checked against the Edit transition.
        /// </summary>
        private bool EditCommandCanExecute()
        {
            return SelectedRowsHelper.SelectedRowsExist && this.OperationEngineHelper.CanExecuteTransitionBySystemName(GetContextMenuObjectList(), TransitionSystemName.Edit);
        }

        /// <summary>
        /// Команда Удалить
        /// </summary>
        public ICommand DeleteCommand
        {
            // Enabled only when rows are selected and the engine allows the Delete transition for
            // them.
            get { return m_DeleteCommand ?? (m_DeleteCommand = new RDelegateCommand(() => DeleteCommandExecute(), () => DeleteCommandCanExecute())); }
        }

        private void DeleteCommandExecute()
        {
            // Sends all context objects to the engine in one Delete transition, which handles any
            // confirmation or refusal.
            this.OperationEngineHelper.ExecuteTransitionBySystemName(TransitionSystemName.Delete, GetContextMenuObjectList());
        }

        private bool DeleteCommandCanExecute()
        {
            // Same rule as Show, checked against the Delete transition.
            return SelectedRowsHelper.SelectedRowsExist && this.OperationEngineHelper.CanExecuteTransitionBySystemName(GetContextMenuObjectList(), TransitionSystemName.Delete);
        }

        #endregion

        #region Проводимые операции

        /// <summary>
        /// Договоры
        /// </summary>
        public ICommand AgreementListCommand
        {
            // Opens the agreement list, built by AgreementListOperation and
            // AgreementListOperationParameters, for the selected clients.
            get { return m_AgreementListCommand ?? (m_AgreementListCommand = new RDelegateCommand(() => AgreementListCommandExecute(), () => AgreementListCommandCanExecute())); }
        }

        /// <summary>
        /// Parameters are rebuilt from the current selection on each run. A null list makes
        /// ShowOperationParametersError report an empty list instead of starting the operation.
        /// </summary>
        private void AgreementListCommandExecute()
        {
            if (AgreementListOperationParameters != null)
            {
                this.OperationEngineHelper.StartBankOperation(AgreementListOperation, AgreementListOperationParameters);
            }
            else
            {
                ShowOperationParametersError();
            }
        }

        /// <summary>
        /// Uses the shared rule in CanExecuteCommand: a selection exists and the parameters helper
        /// reports only registered clients.
        /// </summary>
        private bool AgreementListCommandCanExecute()
        {
            return CanExecuteCommand();
        }

        /// <summary>
        /// Счета клиентов
        /// </summary>
        public ICommand AccountListCommand
        {
            get { return m_AccountListCommand ?? (m_AccountListCommand = new RDelegateCommand(() => AccountListCommandExecute(), () => AccountListCommandCanExecute())); }
        }

        /// <summary>
        /// Starts the account list operation. If the helper cannot fill the parameters, the getter
        /// returns null and the error is shown.
        /// </summary>
        private void AccountListCommandExecute()
        {
            if (AccountListOperationParameters != null)
            {
                this.OperationEngineHelper.StartBankOperation(AccountListOperation, AccountListOperationParameters);
            }
            else
            {
                ShowOperationParametersError();
            }
        }

        private bool AccountListCommandCanExecute()
        {
            return CanExecuteCommand();
        }

        /// <summary>
        /// Документы представителя клиента, выданные клиентом
        /// </summary>
        public ICommand DocumentsIssuedByCommand
        {
            // Opens the document list filtered on the field set in
            // DocumentsIssuedByOperationParameters.
            get { return m_DocumentsIssuedByCommand ?? (m_DocumentsIssuedByCommand = new RDelegateCommand(() => DocumentsIssuedByCommandExecute(), () => DocumentsIssuedByCommandCanExecute())); }
        }

        /// <summary>
        /// Uses the same DocumentListOperation as the "issued to" command. Only the filter
        /// parameters differ.
        /// </summary>
        private void DocumentsIssuedByCommandExecute()
        {
            if (DocumentsIssuedByOperationParameters != null)
            {
                this.OperationEngineHelper.StartBankOperation(DocumentListOperation, DocumentsIssuedByOperationParameters);
            }
            else
            {
                ShowOperationParametersError();
            }
        }

        private bool DocumentsIssuedByCommandCanExecute()
        {
            return CanExecuteCommand();
        }

        /// <summary>
        /// Документы представителя клиента, выданные клиенту
        /// </summary>
        public ICommand DocumentsIssuedToCommand
        {
            get { return m_DocumentsIssuedToCommand ?? (m_DocumentsIssuedToCommand = new RDelegateCommand(() => DocumentsIssuedToCommandExecute(), () => DocumentsIssuedToCommandCanExecute())); }
        }

        /// <summary>
        /// Same as DocumentsIssuedByCommandExecute, but with the filter from
        /// DocumentsIssuedToOperationParameters.
        /// </summary>
        private void DocumentsIssuedToCommandExecute()
        {
            if (DocumentsIssuedToOperationParameters != null)
            {
                this.OperationEngineHelper.StartBankOperation(DocumentListOperation, DocumentsIssuedToOperationParameters);
            }
            else
            {
                ShowOperationParametersError();
            }
        }

        private bool DocumentsIssuedToCommandCanExecute()
        {
            return CanExecuteCommand();
        }

        /// <summary>
        /// Страница со списком всех распоряжений клиента
        /// </summary>
        public ICommand ErrandsCommand
        {
            get { return m_ErrandsCommand ?? (m_ErrandsCommand = new RDelegateCommand(() => ErrandsCommandExecute(), () => ErrandsCommandCanExecute())); }
        }

        /// <summary>
        /// Starts the errand list operation. Its parameters use the clidlist mapping.
        /// </summary>
        private void ErrandsCommandExecute()
        {
            if (ErrandListOperationParameters != null)
            {
                this.OperationEngineHelper.StartBankOperation(ErrandListOperation, ErrandListOperationParameters);
            }
            else
            {
                ShowOperationParametersError();
            }
        }

        private bool ErrandsCommandCanExecute()
        {
            return CanExecuteCommand();
        }

        /// <summary>
        /// Заявки на получение кредита для клиента
        /// </summary>
        public ICommand CreditRequestsCommand
        {
            get { return m_CreditRequestsCommand ?? (m_CreditRequestsCommand = new RDelegateCommand(() => CreditRequestsCommandExecute(), () => CreditRequestsCommandCanExecute())); }
        }

        /// <summary>
        /// Starts the credit request list operation. A null parameter list leads to the shared
        /// error message.
        /// </summary>
        private void CreditRequestsCommandExecute()
        {
            if (CreditRequestListOperationParameters != null)
            {
                this.OperationEngineHelper.StartBankOperation(CreditRequestListOperation, CreditRequestListOperationParameters);
            }
            else
            {
                ShowOperationParametersError();
            }
        }

        private bool CreditRequestsCommandCanExecute()
        {
            return CanExecuteCommand();
        }

        /// <summary>
        /// Верификация задублированных клиентов
        /// </summary>
        public ICommand DuplicatesVerificationCommand
        {
            get { return m_DuplicatesVerificationCommand ?? (m_DuplicatesVerificationCommand = new RDelegateCommand(() => DuplicatesVerificationCommandExecute(), () => DuplicatesVerificationCommandCanExecute())); }
        }

        /// <summary>
        /// Starts duplicate verification with the selected rows mapped through RepitedClidList.
        /// </summary>
        private void DuplicatesVerificationCommandExecute()
        {
            if (DuplicatesVerificationOperationParameters != null)
            {
                this.OperationEngineHelper.StartBankOperation(DuplicatesVerificationOperation, DuplicatesVerificationOperationParameters);
            }
            else
            {
                ShowOperationParametersError();
            }
        }

        /// <summary>
        /// Needs at least two selected rows; a single selected row keeps the command disabled.
        /// Unlike the other operation commands, it does not check for registered clients.
        /// </summary>
        private bool DuplicatesVerificationCommandCanExecute()
        {
            return SelectedRowsHelper.SelectedRowsExist && SelectedRowsHelper.SelectedRowsWrappers.Count > 1;
        }

        /// <summary>
        /// Универсальная команда для запуска на проведение операций из динамических меню
        /// </summary>
        public ICommand StartOperationCommand
        {
            get
            {
                // Parameterised command used by the database-driven menu from getClientMenuItems.
                // The parameter arrives as an object and is parsed as a typical operation ID.
                return m_StartOperationCommand ?? (m_StartOperationCommand = new RDelegateCommand((param) => StartOperationExecuteCommand(param), (param) => StartOperationCanExecuteCommand(param)));
            }
        }

        /// <summary>
        /// Parses the parameter's text as a long. Non-numeric text, or an ID for which
        /// RTypicalOperation finds no operation, ends the method with no message. The permission
        /// check and the name use SelectedRowWrapper's CLID, TPID, SURNAME, NAME and MIDDLENAME
        /// columns. This relies on the single-row selection that StartOperationCanExecuteCommand
        /// requires.
        /// </summary>
        private void StartOperationExecuteCommand(object param)
        {
            long typicalOperationId;
            if (long.TryParse(param.ToString(), out typicalOperationId))
            {
                ITypicalOperation operation = RTypicalOperation.GetOperation(typicalOperationId);
                if (operation != null)
                {
                    bool clientPermission = operation.HasPermissionForObject(Convert.ToDecimal(SelectedRowsHelper.SelectedRowWrapper["CLID"]),
                                                                             Convert.ToInt64(SelectedRowsHelper.SelectedRowWrapper["TPID"]));
                    INamedNullableValueList operationParameters = new RNamedNullableValueList();
                    // Puts the three name columns in double quotes, separated by single spaces.
                    // Example: values A, B and C give "A B C" including the quotes.
                    string fullClientName = string.Format("\"{0} {1} {2}\"", SelectedRowsHelper.SelectedRowWrapper["SURNAME"],
                                                                                      SelectedRowsHelper.SelectedRowWrapper["NAME"],
                                                                                      SelectedRowsHelper.SelectedRowWrapper["MIDDLENAME"]);
                    // With permission, the user confirms in a Yes/No box. Without it, an error box
                    // explains the refusal and nothing starts.
                    if (clientPermission)
                    {
                        // Builds a prompt whose parts are separated by blank lines: the quoted
                        // operation name, a fixed caption line, the client's quoted name, then the
                        // question.
                        string message = String.Format("Будет запущена операция:{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}", Environment.NewLine, Environment.NewLine, String.Format("\"{0}\"", operation.Name), Environment.NewLine, Environment.NewLine, "по физическому лицу:", Environment.NewLine, Environment.NewLine, fullClientName, Environment.NewLine, Environment.NewLine, "Выполнить?");
                        MessageBoxServiceResult result = MessageBox.Show(message, "Запуск операции", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                        // Only Yes adds the client ID parameters and starts the operation. Any
                        // other result leaves everything unchanged.
                        if (result == MessageBoxServiceResult.Yes)
                        {
                            // Adds GL_N01CLID and GL_CLID only where the current script's bank
                            // operation does not already declare them; see Set_GL_XXCLID.
                            Set_GL_XXCLID(operationParameters, Convert.ToDecimal(SelectedRowsHelper.SelectedRowWrapper["CLID"]));
                            this.OperationEngineHelper.StartBankOperation(operation, operationParameters);
                        }
                    }
                    else
                    {
                        // Places the operation name between blank lines and the client's quoted
                        // name after two more line breaks. That makes eight arguments for the
                        // eight placeholders.
                        string message = String.Format("Операция {0}{1}{2}{3}{4} запрещена для клиента {5}{6}{7}", Environment.NewLine, Environment.NewLine, operation.Name, Environment.NewLine, Environment.NewLine, Environment.NewLine, Environment.NewLine, fullClientName);
                        MessageBox.Show(message, "Запуск операции", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Exactly one selected row is required, because the execute step reads columns of the
        /// single focused row.
        /// </summary>
        private bool StartOperationCanExecuteCommand(object param)
        {
            return SelectedRowsHelper.SelectedRowsExist && SelectedRowsHelper.SelectedRowsWrappers.Count == 1;
        }

        #endregion

        #endregion

        #region Операции

        #region Создать клиента

        /// <summary>
        /// Looks up the client-creation operation by its system name on first read and caches it.
        /// </summary>
        public ITypicalOperation CreateClientOperation
        {
            get
            {
                if (m_CreateClientOperation == null)
                {
                    m_CreateClientOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreateClient_INNPaymentCard);
                }
                return m_CreateClientOperation;
            }
        }

        /// <summary>
        /// A new empty list on each read, so values added by one caller do not reach later reads.
        /// </summary>
        public RNamedNullableValueListBase CreateClientOperationParameters
        {
            get
            {
                return new RNamedNullableValueList();
            }
        }

        #endregion

        #region Договоры

        /// <summary>
        /// Reference mode looks up the company agreements operation; every other mode uses the
        /// general agreement list. Because of the cache, the mode matters only at the first read.
        /// </summary>
        public ITypicalOperation AgreementListOperation
        {
            get
            {
                if (m_AgreementListOperation == null)
                {
                    if (WorkingMode == ClientListWorkingMode.References)
                    {
                        m_AgreementListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CompanyAgreements);
                    }
                    else
                    {
                        m_AgreementListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.AGREE_LIST);
                    }
                }
                return m_AgreementListOperation;
            }
        }

        /// <summary>
        /// Fills the parameters through the helper with the "clientlist=CLID;" mapping. The out
        /// argument replaces the list created on the line above. When exactly one row is selected,
        /// GL_CLID is also added with that row's CLID converted to decimal.
        /// </summary>
        public RNamedNullableValueListBase AgreementListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase operationParameters = new RNamedNullableValueList();
                BankOperationParametersHelper.pr_tryFillParametersForOperationEx("clientlist=CLID;", AgreementListOperation, out operationParameters);
                if (SelectedRowsHelper.SelectedRowsExist && SelectedRowsHelper.SelectedRowsWrappers.Count == 1)
                {
                    operationParameters.Add("GL_CLID", Convert.ToDecimal(SelectedRowsHelper.SelectedRowWrapper["CLID"]));
                }
                return operationParameters;
            }
        }

        #endregion

        #region Счета клиентов

        public ITypicalOperation AccountListOperation
        {
            get
            {
                if (m_AccountListOperation == null)
                {
                    m_AccountListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.AccountList);
                }
                return m_AccountListOperation;
            }
        }

        /// <summary>
        /// Returns the helper's list only when the fill reports success, otherwise null.
        /// AccountListCommandExecute turns null into the empty-parameter error.
        /// </summary>
        public RNamedNullableValueListBase AccountListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase operationParameters;
                if (BankOperationParametersHelper.pr_tryFillParametersForOperationEx("clientlist=CLID;", AccountListOperation, out operationParameters))
                {
                    return operationParameters;
                }
                return null;
            }
        }

        #endregion

        #region Документы

        /// <summary>
        /// One document list operation, cached on first read, serves both document commands.
        /// </summary>
        public ITypicalOperation DocumentListOperation
        {
            get
            {
                if (m_DocumentsListOperation == null)
                {
                    m_DocumentsListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.Documents);
                }
                return m_DocumentsListOperation;
            }
        }

        /// <summary>
        /// Reads CLID from the selected row as a decimal. On success it builds a read-only filter
        /// string from a field name and that ID. Example: client 42 gives the field name followed
        /// by "^ReadOnly=42". A second value wraps zero in a NumberWrapper. If CLID cannot be read,
        /// it returns null.
        /// </summary>
        public RNamedNullableValueListBase DocumentsIssuedToOperationParameters
        {
            get
            {
                decimal clientId;
                if (BankOperationParametersHelper.pr_getselectedRowColumnValue<decimal>("CLID", out clientId))
                {
                    RNamedNullableValueListBase operationParameters = new RNamedNullableValueList{
                        new RNamedNullableValue("ПараметрыФильтра", string.Format("ИДДовЛица^ReadOnly={0}", clientId)),
                        new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0m))
                    };
                    return operationParameters;
                }
                return null;
            }
        }

        /// <summary>
        /// Same shape as DocumentsIssuedToOperationParameters, but the filter names a different
        /// field. For client 42 the text again ends in "^ReadOnly=42".
        /// </summary>
        public RNamedNullableValueListBase DocumentsIssuedByOperationParameters
        {
            get
            {
                decimal clientId;
                if (BankOperationParametersHelper.pr_getselectedRowColumnValue<decimal>("CLID", out clientId))
                {
                    RNamedNullableValueListBase operationParameters = new RNamedNullableValueList{
                        new RNamedNullableValue("ПараметрыФильтра", string.Format("ИДДоверителя^ReadOnly={0}", clientId)),
                        new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0m))
                    };
                    return operationParameters;
                }
                return null;
            }
        }

        #endregion

        #region Распоряжения

        public ITypicalOperation ErrandListOperation
        {
            get
            {
                if (m_ErrandListOperation == null)
                {
                    m_ErrandListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.ErrandList);
                }
                return m_ErrandListOperation;
            }
        }

        /// <summary>
        /// Uses the clidlist mapping rather than the clientlist used by the agreement and account
        /// getters. Returns null when the helper reports failure.
        /// </summary>
        public RNamedNullableValueListBase ErrandListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase operationParameters;
                if (BankOperationParametersHelper.pr_tryFillParametersForOperationEx("clidlist=CLID;", ErrandListOperation, out operationParameters))
                {
                    return operationParameters;
                }
                return null;
            }
        }

        #endregion

        #region Заявки на получение кредита

        public ITypicalOperation CreditRequestListOperation
        {
            get
            {
                if (m_CreditRequestListOperation == null)
                {
                    m_CreditRequestListOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.CreditApplicationsList);
                }
                return m_CreditRequestListOperation;
            }
        }

        /// <summary>
        /// Same pattern as the errand getter, with the same clidlist mapping over the CLID column.
        /// </summary>
        public RNamedNullableValueListBase CreditRequestListOperationParameters
        {
            get
            {
                RNamedNullableValueListBase operationParameters;
                if (BankOperationParametersHelper.pr_tryFillParametersForOperationEx("clidlist=CLID;", CreditRequestListOperation, out operationParameters))
                {
                    return operationParameters;
                }
                return null;
            }
        }

        #endregion

        #region Верификация задублированных клиентов

        public ITypicalOperation DuplicatesVerificationOperation
        {
            get
            {
                if (m_DuplicatesVerificationOperation == null)
                {
                    m_DuplicatesVerificationOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.VERIFY_REPITED_CLIENT);
                }
                return m_DuplicatesVerificationOperation;
            }
        }

        /// <summary>
        /// Maps the selected CLID values under RepitedClidList. Returns null if the helper cannot
        /// fill them.
        /// </summary>
        public RNamedNullableValueListBase DuplicatesVerificationOperationParameters
        {
            get
            {
                RNamedNullableValueListBase operationParameters;
                if (BankOperationParametersHelper.pr_tryFillParametersForOperationEx("RepitedClidList=CLID;", DuplicatesVerificationOperation, out operationParameters))
                {
                    return operationParameters;
                }
                return null;
            }
        }

        #endregion

        #region Общиее свойства и методы для операции

        /// <summary>
        /// Shared enabling rule for the agreement, account, document, errand and credit request
        /// commands. It requires a selection, and the helper must report that only registered
        /// clients are selected.
        /// </summary>
        private bool CanExecuteCommand()
        {
            return SelectedRowsHelper.SelectedRowsExist && BankOperationParametersHelper.IsOnlyRegisteredClients;
        }

        /// <summary>
        /// Passes an exception through the base ShowErrors whose text says the parameter list is
        /// empty. Every null-parameter branch in this class uses it.
        /// </summary>
        private void ShowOperationParametersError()
        {
            base.ShowErrors(new Exception("Список параметров пуст"));
        }

        #endregion

        #endregion

        #region ReSetContextMenu

        /// <summary>
        /// Runs the base reset first, then clears the operation engine's cache.
        /// </summary>
        public override void ReSetContextMenu()
        {
            base.ReSetContextMenu();
            //при каждом обновлении контекстного меню очищаем кэш
            this.OperationEngineHelper.ResetCache();
        }

        #endregion

        #region Подготовка пунктов для контектного меню

        /// <summary>
        /// Menu order: a separator, then Add in create and select modes, Show in every mode, and
        /// Edit and Delete outside reference mode. Next comes the mode's operation block, then the
        /// selected-object transitions submenu, the base report transitions and, in create mode,
        /// the database-driven operation menu. Each of the last three groups is added, with a
        /// leading separator, only when it has content.
        /// </summary>
        protected override ObservableCollection<object> VirtGetContextMenuItems()
        {
            ObservableCollection<object>  menu = new ObservableCollection<object>();

            menu.Add(RViewModelSeparator.Empty);

            IViewModelMenuItem businessObjectChildrenMenuItems = null;

            List<IViewModelMenuItem> viewModelMenuItems = new List<IViewModelMenuItem>();
            if (WorkingMode == ClientListWorkingMode.CreateElements || WorkingMode == ClientListWorkingMode.SelectClient)
            {
                viewModelMenuItems.Add(new RViewModelMenuItem { Header = "Добавить", ItemCommand = CreateCommand, Icon = Images.Create16X16BitmapImage });
            }
            viewModelMenuItems.Add(new RViewModelMenuItem { Header = "Показать", ItemCommand = ShowCommand });
            if (WorkingMode != ClientListWorkingMode.References)
            {
                viewModelMenuItems.Add(new RViewModelMenuItem { Header = "Изменить", ItemCommand = EditCommand, Icon = Images.Edit16X16BitmapImage });
                viewModelMenuItems.Add(new RViewModelMenuItem { Header = "Удалить", ItemCommand = DeleteCommand, Icon = Images.Delete16X16BitmapImage });
            }

            menu.AddRange(viewModelMenuItems);

            // The transitions query runs only when rows are selected; otherwise no submenu is
            // added.
            if (SelectedRowsHelper.SelectedRowsExist)
            {
                businessObjectChildrenMenuItems = getBusinessObjectTransitionsMenuItems();
            }

            ObservableCollection<IViewModelMenuItem> modeItems = new ObservableCollection<IViewModelMenuItem>();
            // Reference mode gets a block without duplicate verification; every other mode gets
            // the full block.
            if (WorkingMode == ClientListWorkingMode.References)
            {
                modeItems = getReferenceModeItems();
            }
            else
            {
                modeItems = getOtherModesItems();
            }

            menu.AddRange(modeItems);

            if (businessObjectChildrenMenuItems != null)
            {
                menu.Add(RViewModelSeparator.Empty);
                menu.Add(businessObjectChildrenMenuItems);
            }

            ObservableCollection<IViewModelMenuItem> reportTransitionMenuItems = base.GetReportTransitionsContextMenuItems();
            if (reportTransitionMenuItems != null && reportTransitionMenuItems.Count > 0)
            {
                menu.Add(RViewModelSeparator.Empty);
                menu.AddRange(reportTransitionMenuItems);
            }

            if (WorkingMode == ClientListWorkingMode.CreateElements)
            {
                ObservableCollection<IViewModelMenuItem> clientMenuItems = getClientMenuItems();
                if(clientMenuItems != null && clientMenuItems.Count > 0)
                {
                    menu.Add(RViewModelSeparator.Empty);
                    menu.AddRange( clientMenuItems);
                }
            }

            return menu;
        }

        /// <summary>
        /// The same entries as getReferenceModeItems in the same order, plus duplicate verification
        /// at the end behind its own separator.
        /// </summary>
        private ObservableCollection<IViewModelMenuItem> getOtherModesItems()
        {
            ObservableCollection<IViewModelMenuItem> otherModesItems = new ObservableCollection<IViewModelMenuItem>()
            {
                RViewModelSeparator.Empty,

                new RViewModelMenuItem { Header = "Договоры", ItemCommand = AgreementListCommand },
                new RViewModelMenuItem { Header = "Счета клиентов", ItemCommand = AccountListCommand },

                RViewModelSeparator.Empty,

                new RViewModelMenuItem { Header = "Документы представителя клиента, выданные клиентом", ItemCommand = DocumentsIssuedByCommand },
                new RViewModelMenuItem { Header = "Документы представителя клиента, выданные клиенту", ItemCommand = DocumentsIssuedToCommand },

                RViewModelSeparator.Empty,

                new RViewModelMenuItem { Header = "Длительные поручения", ItemCommand = ErrandsCommand },

                RViewModelSeparator.Empty,

                new RViewModelMenuItem{ Header = "Заявки на получение кредита", ItemCommand = CreditRequestsCommand},

                RViewModelSeparator.Empty,

                new RViewModelMenuItem{ Header = "Верификация задублированных клиентов", ItemCommand = DuplicatesVerificationCommand }
            };
            return otherModesItems;
        }

        /// <summary>
        /// Agreements, accounts, both document lists, errands and credit requests, grouped by
        /// separators. Duplicate verification is absent.
        /// </summary>
        private ObservableCollection<IViewModelMenuItem> getReferenceModeItems()
        {
            ObservableCollection<IViewModelMenuItem> otherModesItems = new ObservableCollection<IViewModelMenuItem>()
            {
                RViewModelSeparator.Empty,

                new RViewModelMenuItem { Header = "Договоры", ItemCommand = AgreementListCommand },
                new RViewModelMenuItem { Header = "Счета клиентов", ItemCommand = AccountListCommand },

                RViewModelSeparator.Empty,

                new RViewModelMenuItem { Header = "Документы представителя клиента, выданные клиентом", ItemCommand = DocumentsIssuedByCommand },
                new RViewModelMenuItem { Header = "Документы представителя клиента, выданные клиенту", ItemCommand = DocumentsIssuedToCommand },

                RViewModelSeparator.Empty,

                new RViewModelMenuItem { Header = "Длительные поручения", ItemCommand = ErrandsCommand },

                RViewModelSeparator.Empty,

                new RViewModelMenuItem{ Header = "Заявки на получение кредита", ItemCommand = CreditRequestsCommand}
            };
            return otherModesItems;
        }

        /// <summary>
        /// Runs only while the cache is empty. It reads rows from the STATE_MACHINE.GetClientMenu
        /// table function into RMenuItems, and the using blocks release the reader and provider
        /// before filtering. The kept items are converted to view model items bound to
        /// StartOperationCommand.
        /// </summary>
        private ObservableCollection<IViewModelMenuItem> getClientMenuItems()
        {
            if (m_ClientMenuItems == null)
            {
                RMenuItems menuItems = new RMenuItems();

                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    string sql = "select * from table (STATE_MACHINE.GetClientMenu)";
                    RBaseCommand cmd = new RBaseCommand(sql);

                    using (IDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
                    {
                        menuItems = RMenuItems.Load(reader);
                    }
                }

                if (menuItems.Count > 0)
                {
                    RMenuItems newMenuItems = new RMenuItems();
                    // Keeps only items that have children, so a group with nothing beneath it is
                    // dropped. When every item is dropped, the cache holds an empty collection and
                    // the database is not queried again.
                    newMenuItems.AddRange(menuItems.Where(i => i.ChildrenItems.Count > 0));
                    m_ClientMenuItems = newMenuItems.GetViewModelCollection(StartOperationCommand);
                }
            }

            return m_ClientMenuItems;
        }

        /// <summary>
        /// Reads enabled transitions from STATE_MACHINE.GetTransitionList and turns each into an
        /// item that runs ExecuteTransitionCommand by transition name without start confirmation.
        /// Rows whose SYSNAMEID maps to View, Edit or Delete are left out, since the fixed Show,
        /// Edit and Delete items cover those. It returns null when no item remains, otherwise a
        /// single parent item holding them all.
        /// </summary>
        private IViewModelMenuItem getBusinessObjectTransitionsMenuItems()
        {
            IViewModelMenuItem result = null;
            IList<IViewModelMenuItem> businessObjectTransitionsMenuItems = new List<IViewModelMenuItem>();

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                IList<IBDObjectReference> BDObjectReferences = GetContextMenuObjectList();
                // The selected objects are passed to FillSelectedObjects on the same provider that
                // then runs the transitions query.
                FillSelectedObjects(BDObjectReferences, provider);

                // Marks the current row as excluded. The else branch resets it so the next row
                // starts cleared. Example: a row whose SYSNAMEID is "0", or text that is not an
                // enum value, keeps it false and the row is added.
                bool isChange = false;

                string cmd = "select * from table (STATE_MACHINE.GetTransitionList) where ENABLED = 1";

                RBaseCommand bcmd = new RBaseCommand(cmd);
                using (IDataReader reader = provider.ExecuteReader(bcmd.SQL, bcmd.Parameters))
                {
                    while (reader.Read())
                    {
                        TransitionSystemName transitionSystemName;

                        //BUG 14011 Это сделано, чтобы база состояний не перекрывала функциональность клиентов
                        if (Convert.ToString(reader["SYSNAMEID"]) != "0" && Enum.TryParse(Convert.ToString(reader["SYSNAMEID"]), out transitionSystemName))
                        {
                            if (transitionSystemName == TransitionSystemName.View || transitionSystemName == TransitionSystemName.Edit || transitionSystemName == TransitionSystemName.Delete)
                            {
                                isChange = true;
                            }
                        }
                        if (!isChange)
                        {
                            businessObjectTransitionsMenuItems.Add(new RViewModelMenuItem
                            {
                                Header = Convert.ToString(reader["NAME"]),
                                ItemCommand = ExecuteTransitionCommand,
                                ItemCommandParameter = new QUARATOR.Core.OperationEngine.RExecuteTransitionParameter()
                                {
                                    TransitionName = Convert.ToString(reader["NAME"]),
                                    IsConfirmStart = false
                                }
                            });
                        }
                        else
                        {
                            isChange = false;
                        }
                    }
                }
            }

            // Rows are wrapped in one parent item only when at least one survived, so an empty
            // submenu never appears.
            if (businessObjectTransitionsMenuItems.Count > 0)
            {
                result = new RViewModelMenuItem { Header = "Операции с выбранными объектами" };
                result.ChildrenItems.AddRange(businessObjectTransitionsMenuItems);
            }

            return result;
        }

        #endregion

        #region Установка обязательных параметров

        /// <summary>
        /// For each of GL_N01CLID and GL_CLID, the client ID is added only when the current
        /// script's bank operation does not already declare a parameter of that name. Example: if
        /// the operation declares GL_CLID but not GL_N01CLID, only GL_N01CLID is added.
        /// </summary>
        public void Set_GL_XXCLID(INamedNullableValueList parameters, decimal clientID)
        {
            IBankOperationParameter parameter = ScriptState.BankOperation.Parameters.Find("GL_N01CLID");
            if (parameter == null)
            {
                if (parameters == null)
                {
                    parameters = new RNamedNullableValueList();
                }
                parameters.Add("GL_N01CLID", clientID);
            }

            parameter = ScriptState.BankOperation.Parameters.Find("GL_CLID");
            if (parameter == null)
            {
                if (parameters == null)
                {
                    parameters = new RNamedNullableValueList();
                }
                parameters.Add("GL_CLID", clientID);
            }
        }
        #endregion

        #region Реализация интерфейса ISelectedItems

        /// <summary>
        /// Explicit implementation that exposes the base grid's selected items unchanged.
        /// </summary>
        System.Collections.IList ISelectedItems.SelectedItems
        {
            get { return base.SelectedItems; }
        }
        #endregion
    }
}
