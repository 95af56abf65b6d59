/*
 * Backs an editor for a collection document: it loads or creates an RCollectDocument, exposes its
 * fields, lookup lists and natural/legal visibility switches to the view, and saves or deletes it
 * through the base editable view model. The debtor, bailiff, applicant, payment template and OSP
 * department are not edited in place. Each one is obtained by launching a service bank operation
 * that opens a child activity. Each command records what it started in m_LastServiceStarted and
 * keeps the running operation in m_LastBankOperation. When the child closes,
 * OnChildModalActivityTerminate reads both and writes the returned ID into the document. The
 * constructor prepares the document, and OnInitialize must then run to resolve client types and
 * cache operation rights, which every CanExecute method reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Documents;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Document;
using QUARATOR.Business.Document.Internal.Service;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Common.Collection;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Unity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ViewModel.Documents
{
/// <summary>
/// Представляет модель представления инкассового поручения
/// </summary>
  public class CollectEditorViewModel : RBaseEditablePhaseViewModel
  {

    #region ServiceOperationStarted

    /// <summary>
    /// Records which kind of service operation was launched last, so that
    /// OnChildModalActivityTerminate knows how to interpret the value returned by the closed child
    /// activity.
    /// </summary>
    private enum ServiceOperationStarted
    {
      /// <summary>
      /// No operation is pending. The close handler sets this again after it has handled a result.
      /// </summary>
      None,
      /// <summary>
      /// Выбирается клиент
      /// </summary>
      SelectDebtor,
      /// <summary>
      /// Выбирается судебный пристав
      /// </summary>
      SelectBailiff,
      /// <summary>
      /// Создается судебный пристав
      /// </summary>
      CreateBailiff,
      /// <summary>
      /// Выбирается клиент(Взыскатель)
      /// </summary>
      SelectApplicant,
      /// <summary>
      /// Создается клиент (Взыскатель)
      /// </summary>
      CreateApplicant,
      /// <summary>
      /// Создается шаблон операции
      /// </summary>
      CreateTemplate,
      /// <summary>
      /// Редактируется шаблон операции
      /// </summary>
      EditTemplate,
      /// <summary>
      /// Просматривается шаблон операции
      /// </summary>
      ViewTemplate,
      /// <summary>
      /// Выбирается шаблон операции
      /// </summary>
      SelectTemplate,
      /// <summary>
      /// Выбирается подразделение ФССП
      /// </summary>
      SelectOSP
    } 

    #endregion

    /// <summary>
    /// The document being edited. It is assigned only through the private Collect setter, and every
    /// bound property reads or writes the document through Collect.
    /// </summary>
    private RCollectDocument m_Arrest;
    private RDelegateCommand m_AddAccountCommand;
    private RDelegateCommand m_DeleteAccountCommand;
    /// <summary>
    /// The account row selected in the accounts list. It is typed as object because it comes from
    /// the view. It is set to the new row after an add and cleared after a delete.
    /// </summary>
    private object m_SelectedAccount;
    private RDelegateCommand m_SelectOSPCommand;
    private IType m_DebtorType;
    /// <summary>
    /// The preset debtor type. It comes from the caller, and OnInitialize may overwrite it from the
    /// owner of the preset account before choosing DebtorType.
    /// </summary>
    private decimal? m_PresetDebtorTypeID;
    private IAccount m_PresetDebtorAccount;
    /// <summary>
    /// Set only when the constructor managed to load the debtor passed by ID. While it has a value,
    /// CanExecuteSelectDebtorCommand returns false, so that debtor cannot be replaced.
    /// </summary>
    private long? m_PresetDebtorID;
    private IType m_ApplicantType;
    /// <summary>
    /// Together with m_LegalClientType and m_NaturalClientType, this holds one of the two cached
    /// metadata types. IsApplicantNatural compares it to m_LegalClientType by reference, so any
    /// other value, including null, counts as natural.
    /// </summary>
    private IType m_LegalClientType;
    private IType m_NaturalClientType;
    private RDelegateCommand m_SearchApplicantBankByBIKCommand;
    private RDelegateCommand m_SelectDebtorCommand;
    private RDelegateCommand m_SelectBailiffCommand;
    private RDelegateCommand m_CreateBailiffCommand;
    private RDelegateCommand m_ClearApplicantCommand;
    private RDelegateCommand m_SelectApplicantCommand;
    private RDelegateCommand m_CreateApplicantCommand;
    private RDelegateCommand m_CreateTemplateCommand;
    private RDelegateCommand m_EditTemplateCommand;
    private RDelegateCommand m_ViewTemplateCommand;
    private RDelegateCommand m_SelectTemplateCommand;
    private bool m_IsAccountTabVisible;
    /// <summary>
    /// Each typical operation is paired with a right flag. All of them are read once in
    /// OnInitialize; later changes to rights are not seen by the CanExecute methods that use these
    /// flags.
    /// </summary>
    private ITypicalOperation m_SelectNaturalOperation;
    private bool m_bSelectNaturalOperationHasRight;
    private ITypicalOperation m_CreateNaturalOperation;
    private bool m_bCreateNaturalOperationHasRight;
    private ITypicalOperation m_SelectLegalOperation;
    private bool m_bSelectLegalOperationHasRight;
    private ITypicalOperation m_CreateLegalOperation;
    private bool m_bCreateLegalOperationHasRight;
    /// <summary>
    /// The OSP operation has no cached right flag. CanExecuteSelectOSPCommand reads its HasRight on
    /// every check.
    /// </summary>
    private ITypicalOperation m_SelectOSPOperation;
    /// <summary>
    /// The operation most recently started by one of the commands. The close handler swaps it to
    /// null atomically, so each started operation's result is processed at most once.
    /// </summary>
    private IBankOperation m_LastBankOperation;
    /// <summary>
    /// Set just before each service operation is started. The close handler switches on it, then
    /// resets it to None after a handled result.
    /// </summary>
    private ServiceOperationStarted m_LastServiceStarted;
    private ITypicalOperation m_CreateTemplateOperation;
    private bool m_bCreateTemplateOperationHasRight;
    private ITypicalOperation m_EditTemplateOperation;
    private bool m_bEditTemplateOperationHasRight;
    private ITypicalOperation m_ViewTemplateOperation;
    private bool m_bViewTemplateOperationHasRight;
    private ITypicalOperation m_SelectTemplateOperation;
    private bool m_bSelectTemplateOperationHasRight;
    /// <summary>
    /// The exchange rate group passed to the constructor, which also uses it to build the document.
    /// </summary>
    private long m_ExchangeRateGroupID;

    /// <summary>
    /// Инициализирует экземпляр класса
    /// </summary>
    /// <param name="activity"></param>
    /// <param name="collectID"></param>
    /// <param name="editMode"></param>
    /// <param name="presetDebtorTypeID"></param>
    /// <param name="presetDebtorAccount"></param>
    /// <param name="debtorID"></param>
    /// <param name="exchangeRateGroupID"></param>
    public CollectEditorViewModel(IActivity activity, decimal collectID, ViewModelEditMode editMode, decimal? presetDebtorTypeID, IAccount presetDebtorAccount, decimal? debtorID, long exchangeRateGroupID)
      : base(activity)
    {
      // Turns on the base class's standard user-confirmation handling but suppresses the
      // confirmation question when OK is pressed.
      this.UseStandardUserConfirmFramework = true;
      this.ConfirmQuestionOnOk = false;
      m_ExchangeRateGroupID = exchangeRateGroupID;
      // The document is always constructed in View using mode, with ScriptState.ODDT as its date.
      // Whether it is edited, created or deleted is tracked separately in EditMode.
      Collect = new RCollectDocument(collectID, ObjectUsingMode.View, exchangeRateGroupID, ScriptState.ODDT);
      EditMode = editMode;
      PresetDebtorTypeID = presetDebtorTypeID;
      PresetDebtorAccount = presetDebtorAccount;
      // A positive ID in Copy mode is turned into Edit, so an existing document is edited in
      // place. For example, collectID 15 with Copy becomes Edit, while collectID 0 keeps Copy.
      if (collectID > 0 && editMode == ViewModelEditMode.Copy)
        EditMode = ViewModelEditMode.Edit;
      // For a new document, it is marked New, given a fresh ID from GetNextDocumentID, dated with
      // ScriptState.ODDT, and given priority 4, which is the last entry offered by Priorities.
      if (EditMode == ViewModelEditMode.New)
      {
        Collect.New = true;
        Collect.ID = 0;
        //Генерируются идентификаторы объектов
        Collect.ID = (decimal)RCollectDocument.GetNextDocumentID();
        Collect.StartDate = ScriptState.ODDT;
        Collect.PriorityOrder = 4;//4 - порядок очередности установленный по умолчанию
        // A caller-supplied debtor ID is always loaded as a natural client. If it is not found in
        // the database, error R0118 is recorded with the ID and the activity is terminated instead
        // of opening the editor.
        if (debtorID != null)
        {
          INatural debtor = RBusinessObjectFactory.Current.GetObject<INatural>(debtorID.Value);
          try
          {
            debtor.Load();
            Collect.Debtor = debtor;
            // Recorded only after a successful Load, so a failed lookup does not lock the debtor
            // selection.
            m_PresetDebtorID = (long)debtorID.Value;
          }
          catch (RDBNotFoundException)
          {
            // The ID is cast to long before formatting, so a decimal such as 1234m is reported as
            // "1234".
            ErrorCollection.Add(new RError("R0118", ((long)debtorID.Value).ToString()));
            Activity.Terminate();
          }
        }
      }
    }

    /// <summary>
    /// Выполняет действия при инициализации ViewModel
    /// </summary>
    protected override void OnInitialize()
    {
      // Resolves both client metadata types once. ApplicantType and DebtorType are always set to
      // one of these two objects here, and the visibility properties compare against the legal one
      // by reference.
      m_LegalClientType = REnvironment.Current.SystemPreferences.MetadataManager.GetBusinessMetadataType(RObjectStandardTypes.LegalClient);
      m_NaturalClientType = REnvironment.Current.SystemPreferences.MetadataManager.GetBusinessMetadataType(RObjectStandardTypes.NaturalClient);
      // The applicant type defaults to natural and switches to legal only when an already-set
      // applicant has TypeID 99. A new document with no applicant stays natural.
      ApplicantType = m_NaturalClientType;
      IObject applicant = Collect.Applicant;
      if (applicant != null && applicant.TypeID == 99)
      {
        ApplicantType = m_LegalClientType;
      }
      // The same rule is applied to the debtor, using the debtor already on the document. That is,
      // for example, a debtor loaded in the constructor.
      DebtorType = m_NaturalClientType;
      IObject debtor = Collect.Debtor;
      if (debtor != null && debtor.TypeID == 99)
      {
        DebtorType = m_LegalClientType;
      }
      // Presets are applied only when a document is being created. Editing an existing document
      // keeps the types derived above.
      if (EditMode == ViewModelEditMode.New)
      {
        if (PresetDebtorAccount != null)
        {
          // The preset account's Name becomes the debtor account number. The account's owner is
          // then loaded as an agreement whose own Owner is the client.
          Collect.DebtorAccountNumber = PresetDebtorAccount.Name;
          //Определим владельца счета и заполним параметры для должника.
          RBaseAgree agree = RBusinessObjectFactory.Current.GetObject<RBaseAgree>(PresetDebtorAccount.Owner.ID);
          if (agree != null)
          {
            // An account owner with TypeID 101 yields a natural debtor and preset type 8. An owner
            // with TypeID 109 yields a legal debtor and preset type 99. Any other owner type
            // leaves the debtor unset.
            if (PresetDebtorAccount.Owner.TypeID == 101)
            {
              PresetDebtorTypeID = 8;
              Collect.Debtor = RBusinessObjectFactory.Current.GetObject<INatural>(agree.Owner.ID);
            }
            else if (PresetDebtorAccount.Owner.TypeID == 109)
            {
              PresetDebtorTypeID = 99;
              Collect.Debtor = RBusinessObjectFactory.Current.GetObject<ILegal>(agree.Owner.ID);
            }
          }
        }
        // Only preset types 99 and 612 change DebtorType, to legal and natural respectively. Any
        // other value, including 8 set above, keeps the type chosen at the start of this method,
        // which is natural unless the existing debtor had TypeID 99.
        if (PresetDebtorTypeID != null)
        {
          if (PresetDebtorTypeID == 99)
            DebtorType = m_LegalClientType;
          else if (PresetDebtorTypeID == 612)
            DebtorType = m_NaturalClientType;
        }
      }
      // Each operation is looked up by its system name. If an operation is not found, its right
      // flag is false, so every command depending on it stays disabled.
      m_SelectNaturalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.SelectNaturalClient);
      m_bSelectNaturalOperationHasRight = m_SelectNaturalOperation != null ? m_SelectNaturalOperation.HasRight : false;

      m_CreateNaturalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.NaturalClientCard);
      m_bCreateNaturalOperationHasRight = m_CreateNaturalOperation != null ? m_CreateNaturalOperation.HasRight : false;
      
      m_SelectLegalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.SelectLegalClient);
      m_bSelectLegalOperationHasRight = m_SelectLegalOperation != null ? m_SelectLegalOperation.HasRight : false;
      
      m_CreateLegalOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.LegalClientCard);
      m_bCreateLegalOperationHasRight = m_CreateLegalOperation != null ? m_CreateLegalOperation.HasRight : false;

      m_CreateTemplateOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EXECUTIVE_LIST_COOPERATION_CREATE_TEMPLATE);
      m_bCreateTemplateOperationHasRight = m_CreateTemplateOperation != null ? m_CreateTemplateOperation.HasRight : false;

      m_EditTemplateOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EXECUTIVE_LIST_COOPERATION_EDIT_TEMPLATE);
      m_bEditTemplateOperationHasRight = m_EditTemplateOperation != null ? m_EditTemplateOperation.HasRight : false;

      m_ViewTemplateOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EXECUTIVE_LIST_COOPERATION_VIEW_TEMPLATE);
      m_bViewTemplateOperationHasRight = m_ViewTemplateOperation != null ? m_ViewTemplateOperation.HasRight : false;

      m_SelectTemplateOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.EXECUTIVE_LIST_COOPERATION_SELECT_TEMPLATE);
      m_bSelectTemplateOperationHasRight = m_SelectTemplateOperation != null ? m_SelectTemplateOperation.HasRight : false;

      m_SelectOSPOperation = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.OSP_RECORD_LIST);

      // The base initialization runs last, after all types, presets and rights are in place.
      base.OnInitialize();
    }
    /// <summary>
    /// Возвращает или задает текущего инкассового поручения
    /// </summary>
    public RCollectDocument Collect
    {
      // Returns the document that every other property in this class reads and writes.
      get { return m_Arrest; }
      private set { SetCollect(value); }
    }

    /// <summary>
    /// Получает текущий шаблон операции
    /// </summary>
    public IRetailPaymentTemplate Template { get { return Collect.PaymentTemplate; } }

    /// <summary>
    /// Изменяет контекст данных модели представления.
    /// </summary>
    /// <param name="collect"></param>
    private void SetCollect(RCollectDocument collect)
    {
      // Only swaps the reference and raises no property change, so bindings do not refresh when
      // the document is replaced.
      m_Arrest = collect;
    }

    /// <summary>
    /// Получает типы приказов
    /// </summary>
    public IEnumerable<string> OrderTypes { get { return new List<string>{"Постановление СПИ о снятии ареста и обращении взыскания", "Постановление СПИ об обращении взыскания", "Исполнительный лист (взыскание)", "Решение ИФНС", "Судебный приказ"}; } }

    /// <summary>
    /// Получает или задает приоритет очередности приказа
    /// </summary>
    public object Priority
    {
      // Returns the document's PriorityOrder boxed as object, so it can be matched against the
      // values in Priorities.
      get { return Collect.PriorityOrder; }
      set 
      {
        // A null value is stored as 0, which matches none of the values 1 to 4 offered by
        // Priorities. Other values go through Convert.ToInt32, so a bound 3m or "3" both store 3.
        Collect.PriorityOrder = Convert.ToInt32(value ?? 0);
        RaisePropertyChanged(() => Priority);
      }
    }

    /// <summary>
    /// Получает приоритеты очередности взыскания
    /// </summary>
    public INamedValueCollection Priorities
    {
      get
      {
        // A new collection with the fixed values 1 to 4 is built on every read. The default of 4
        // set for new documents is its last entry.
        NamedValueCollection coll = new NamedValueCollection();
        coll.Add(new NamedValue(1, "1 - Возмещение вреда и алименты"));
        coll.Add(new NamedValue(2, "2 - Выходные пособия и оплата труда"));
        coll.Add(new NamedValue(3, "3 - Налоговые, бюджетные и др. подобные платежи"));
        coll.Add(new NamedValue(4, "4 - Другие денежные требования"));
        return coll;
      }
    }

    /// <summary>
    /// Добавляет новый счет для взыскания
    /// </summary>
    public ICommand AddAccountCommand
    {
      get
      {
        // The command is created lazily on first read, and the same instance is then returned
        // every time. All command properties below follow this pattern.
        if (m_AddAccountCommand == null)
        {
          m_AddAccountCommand = new RDelegateCommand(new Action(ExecuteAddAccountCommand),
                                            new Func<bool>(CanExecuteAddAccountCommand));
        }
        return m_AddAccountCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности добавления счета для взыскания
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteAddAccountCommand()
    {
      // Accounts can be added only while the document is being edited or created, and only when
      // its Source is User.
      return (IsEditObject || IsNewObject) && Collect.Source == ObjectSource.User;
    }

    /// <summary>
    /// Выполняет добавление нового счета для взыскания
    /// </summary>
    private void ExecuteAddAccountCommand()
    {
      if (CanExecuteAddAccountCommand())
      {
        // AddAccount returns the new row, which becomes the selection so the view can show it at
        // once.
        RArrestDocument.RArrestedAccount first = Collect.AddAccount();
        SelectedAccount = first;
      }
    }

    /// <summary>
    /// Удаляет выделенный счет списка на взыскания
    /// </summary>
    public ICommand DeleteAccountCommand
    {
      get
      {
        if (m_DeleteAccountCommand == null)
        {
          m_DeleteAccountCommand = new RDelegateCommand(new Action<object>(ExecuteDeleteAccountCommand),
                                            new Func<object, bool>(CanExecuteDeleteAccountCommand)); 
        }
        return m_DeleteAccountCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности удаления выделенного счета на взыскания
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    private bool CanExecuteDeleteAccountCommand(object param)
    {
      // Uses the same editability rule as adding, and additionally requires a non-null row passed
      // as the command parameter.
      if ((IsEditObject || IsNewObject) && Collect.Source == ObjectSource.User)
      {
        return param != null;
      }
      return false;
    }

    /// <summary>
    /// Выполняет удаление выделенного счета из списка на взыскания
    /// </summary>
    /// <param name="param"></param>
    private void ExecuteDeleteAccountCommand(object param)
    {
      if (CanExecuteDeleteAccountCommand(param))
      {
        // The row to remove comes from the command parameter, not from SelectedAccount. The
        // selection is cleared afterwards whichever row was removed.
        RArrestDocument.RArrestedAccount selectedAccount = (param as RArrestDocument.RArrestedAccount);
        Collect.RemoveAccount(selectedAccount);
        SelectedAccount = null;
      }
    }

    /// <summary>
    /// Представляет выбранный счет
    /// </summary>
    public object SelectedAccount
    {
      get { return m_SelectedAccount; }
      set
      {
        // Raises the change notification on every assignment, even when the value is unchanged.
        m_SelectedAccount = value;
        RaisePropertyChanged(() => SelectedAccount);
      }
    }

    /// <summary>
    /// Получает ограничения на операции по счетам
    /// </summary>
    public IEnumerable<ITypicalRestriction> Restrictions
    {
      get
      {
        //Доступные для выбора ограничения 
        return new HashSet<ITypicalRestriction>(REnvironment.Current.SystemPreferences.TypicalRestrictionCollection
          .Where(restriction => restriction.LimitCategory == TypicalRestricitonCategory.TypicalRestrictionForCollecting && restriction.State == TypicalRestrictionState.Active))
                                                   {
                        TypicalRestriction
                                                   };
      }
    }

    /// <summary>
    /// Возвращает или задает ограничение на операции по счетам
    /// </summary>
    public ITypicalRestriction TypicalRestriction
    {
      get { return Collect.TypicalRestriction; }
      set
      {
        // Writes straight through to the document and then notifies the view.
        Collect.TypicalRestriction = value;
        RaisePropertyChanged(() => TypicalRestriction);
      }
    }

    /// <summary>
    /// Список доступных валют для выбора
    /// </summary>
    public ICurrencyCollection Currencies { get { return REnvironment.Current.SystemPreferences.CurrencyServicingCollection; } }

    /// <summary>
    /// Получает возможность редактирования свойств инкассового поручения
    /// </summary>
    public bool CanEditCollectProperties
    {
      // True only when nothing has been collected yet and the document's Source is User.
      // CanEditMainProperties uses the same condition and also gates SelectDebtorCommand.
      get { return !Collect.IsAnySummaCollected && Collect.Source == ObjectSource.User; }
    }

    /// <summary>
    /// Получает возможность редактирования основных свойств инкассового поручения
    /// </summary>
    public bool CanEditMainProperties
    {
      get { return !Collect.IsAnySummaCollected && Collect.Source == ObjectSource.User; }
    }

    /// <summary>
    /// Выполняет действия команды Ок
    /// </summary>
    protected override void OnOkCommand()
    {
      // Runs the base OK handling first. For a new document it then hands the document ID to the
      // owning activity, but only when that activity is a CollectEditorActivity.
      base.OnOkCommand();
      if (IsNewObject)
      {
        CollectEditorActivity collectEditorActivity = this.Activity as CollectEditorActivity;
        if (collectEditorActivity != null)
        {
          collectEditorActivity.CollectID = new NumberWrapper(Collect.ID);
        }
      }
    }

    /// <summary>
    /// Обеспечивает сохранение или удаление модели и связанных с ней объектов
    /// </summary>
    /// <param name="provider"></param>
    /// <param name="okCommandParam"></param>
    protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
    {
      // Nothing is persisted at this level in view mode. In Delete mode the document is deleted,
      // and in every other mode it is saved with the given provider.
      if (EditMode != ViewModelEditMode.ViewObject)
      {
        if(EditMode == ViewModelEditMode.Delete)
        {
          Collect.Delete(provider);
        }
        else
        {
          Collect.Save(provider);
          // Checked after Save. For a new document, a draft operation document is resolved from
          // the service locator and bound to this document's ID and TypeID. It is then turned into
          // an operation document by ScriptState and saved through the same provider.
          if (Collect.New)
          {
            IDraftOperationDocument draftOperation = ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
            draftOperation.PrimaryObjectID = Collect.ID;
            draftOperation.PrimaryObjectBaseTypeID = Collect.TypeID;
            IOperationDocument operationDoc = ScriptState.CreateOperationDocument(draftOperation);
            ((operationDoc as IObject) as IBaseObject).Save(provider);
          }
        }
      }
      // The base save runs after the document's own save or delete, in all edit modes including
      // view.
      base.VirtOnSave(provider, okCommandParam);
    }

    /// <summary>
    /// Выполняет действия команды закрытия окна редактора инкассового поручения
    /// </summary>
    protected override void OnCloseCommand()
    {
      // A template attached to a new document is committed in its own transaction by
      // CreateTemplateBySelected before the document exists. Closing a still-new document
      // therefore deletes that template.
      if (Collect.New)
      {
        IRetailPaymentTemplate template = Collect.PaymentTemplate;
        if (template != null)
        {
          using(var provider = REnvironment.Current.SaveProviderPool.GetProvider())
          {
            lock (provider)
            {
              // The template is deleted in a separate transaction. A failure is rolled back and
              // logged but not rethrown, so the editor still closes.
              provider.BeginTransaction(ScriptState);
              try
              {
                template.Delete(provider);
                provider.Commit();
              }
              catch (Exception ex)
              {
                provider.Rollback();
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
              }
            }
          }
        }
      }
      // Remaining errors are cleared if they are only warnings. Otherwise they are replaced by the
      // single USER_CANCEL error, so the closed activity reports a cancel rather than the original
      // errors.
      if (ScriptState != null && ScriptState.ErrorCollection.Count > 0)
      {
        if (ScriptState.ErrorCollection.ContainsOnlyWarnings)
        {
          ScriptState.ErrorCollection.Clear();
        }
        else
        {
          ScriptState.ErrorCollection.Clear();
          ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
        }
      }
      base.OnCloseCommand();
    }

    /// <summary>
    /// Получает возможность выполнения команды Ок
    /// </summary>
    /// <returns></returns>
    protected override bool OnCanOkCommand()
    {
      // OK is enabled when the base allows it and either a delete is pending or the document
      // reports unsaved changes through NeedToSave.
      return base.OnCanOkCommand() && (EditMode == ViewModelEditMode.Delete || Collect.NeedToSave);
    }

    /// <summary>
    /// Получает должность Судебного пристава-исполнителя
    /// </summary>
    public string BailiffWorkPost
    {
      // Returns null unless the bailiff flag is set, a bailiff is assigned, and it has a non-null
      // WORK_POST attribute. The view is told to reread this after a bailiff is selected or
      // created.
      get
      {
        string strWP = null;
        if(Collect.IsBailiffPresent)
        {
          INatural bailiff = Collect.Bailiff;
          if (bailiff != null)
          {
            IAttributeValue wp = null;
            if (bailiff.TryGetValue(AttributeSystemName.WORK_POST, out wp) && wp.Value != null)
              strWP = Convert.ToString(wp.Value);
          }
        }
        return strWP;
      }
    }

    /// <summary>
    /// Получает отделение Судебного пристава-исполнителя
    /// </summary>
    public string BailiffDepartmentName
    {
      // Same rules as BailiffWorkPost, using the WORK_PLACE attribute.
      get
      {
        string strDepart = null;
        if (Collect.IsBailiffPresent)
        {
          INatural bailiff = Collect.Bailiff;
          if (bailiff != null)
          {
            IAttributeValue depart = null;
            if (bailiff.TryGetValue(AttributeSystemName.WORK_PLACE, out depart) && depart.Value != null)
              strDepart = Convert.ToString(depart.Value);
          }
        }
        return strDepart;
      }
    }

    /// <summary>
    /// Получает счета Клиента-Должника
    /// </summary>
    public ICollection<string> DebtorAccounts
    {
      // Runs a database query on every read. It returns null when the document has no debtor
      // (DebtorID 0), and an empty list when the debtor has no accounts. Each row's N67ACCN column
      // becomes one entry. The view is told to reread this after a debtor is selected.
      get
      {
        List<string> debitorAccounts = null;
        if (Collect.DebtorID != 0)
        {
          debitorAccounts = new List<string>();
          using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
          {
            RArrestDocumentLoadDebtorAccountsService loadService = new RArrestDocumentLoadDebtorAccountsService(Collect.DebtorID, Collect.DebtorTypeID);
            using (IRDataReader accountReader = loadService.GetDataReader(provider))
            {
              while (accountReader.Read())
              {
                string accountNumber = Convert.ToString(accountReader["N67ACCN"]);
                debitorAccounts.Add(accountNumber);
              }
            }
          }
        }
        return debitorAccounts;
      }
    }

    /// <summary>
    /// Возвращает или задает тип объекта Плательщик средсв
    /// </summary>
    public IType DebtorType
    {
      get
      {
        return m_DebtorType;
      }
      set
      {
        // Raises change notifications for the values derived from the type rather than for
        // DebtorType itself. IsDebtorNatural treats every type other than the cached legal type as
        // natural.
        m_DebtorType = value;
        RaisePropertyChanged(() => DebtorLegalVisibility);
        RaisePropertyChanged(() => DebtorNaturalVisibility);
        RaisePropertyChanged(() => IsDebtorNatural);
      }
    }

    /// <summary>
    /// Возвращает или задает тип Должника по умолчанию
    /// </summary>
    public decimal? PresetDebtorTypeID
    {
      get
      {
        return m_PresetDebtorTypeID; ;
      }
      set
      {
        m_PresetDebtorTypeID = value;
        RaisePropertyChanged(() => PresetDebtorTypeID);
      }
    }

    /// <summary>
    /// Возвращает или задает счет Должника по умолчанию
    /// </summary>
    public IAccount PresetDebtorAccount
    {
      get
      {
        return m_PresetDebtorAccount;
      }
      set
      {
        m_PresetDebtorAccount = value;
        RaisePropertyChanged(() => PresetDebtorAccount);
      }
    }

    /// <summary>
    /// Получает или задает признак, что Должник - физическое лицо
    /// </summary>
    public bool IsDebtorNatural { get { return DebtorType != m_LegalClientType; } }
    /// <summary>
    /// Получает видимость компонентов отображения и корректировки Должника -физического лица
    /// </summary>
    public Visibility DebtorNaturalVisibility { get { return IsDebtorNatural ? Visibility.Visible : Visibility.Collapsed; } }

    /// <summary>
    /// Получает видимость компонентов отображения и корректировки Должника -юридического лица
    /// </summary>
    public Visibility DebtorLegalVisibility { get { return IsDebtorNatural ? Visibility.Collapsed : Visibility.Visible; } }


    /// <summary>
    /// Получает типы Взыскателя
    /// </summary>
    public ICollection<IType> ApplicantTypes
    {
      get
      {
        // A new list is built on every read, with the natural type first and the legal type
        // second. The natural type is fetched from the metadata manager again, not taken from the
        // cached field.
        return new List<IType>
                      {
                        REnvironment.Current.SystemPreferences.MetadataManager.GetBusinessMetadataType(RObjectStandardTypes.NaturalClient),
                        m_LegalClientType
                      };
      }
    }

    /// <summary>
    /// Возвращает или задает текущий тип Взыскателя
    /// </summary>
    public IType ApplicantType
    {
      get
      {
        return m_ApplicantType;
      }
      set
      {
        // Like DebtorType, this notifies the view of the dependent visibility and natural-client
        // flag.
        m_ApplicantType = value;
        RaisePropertyChanged(() => ApplicantLegalVisibility);
        RaisePropertyChanged(() => ApplicantNaturalVisibility);
        RaisePropertyChanged(() => IsApplicantNatural);
      }
    }

    /// <summary>
    /// Получает список счетов на взыскание
    /// </summary>
    public IEnumerable AccountsInArrest { get { return Collect.AccountsInArrest; } }

    /// <summary>
    /// Задает признак видимости закладки со счетами на взыскание
    /// </summary>
    /// <value></value>
    public bool IsAccountTabVisible
    {
      get { return m_IsAccountTabVisible; }
      set 
      { 
        // The accounts list is refreshed only when the tab becomes visible. Hiding the tab raises
        // nothing.
        m_IsAccountTabVisible = value;
        if (value)
          RaisePropertyChanged(() => AccountsInArrest);
      }
    }

    /// <summary>
    /// Получает или задает признак, что Взыскатель является физическим лицом
    /// </summary>
    public bool IsApplicantNatural { get { return ApplicantType != m_LegalClientType; } }

    /// <summary>
    /// Получает видимость полей Взыскателя - физического лица
    /// </summary>
    public Visibility ApplicantNaturalVisibility { get { return IsApplicantNatural ? Visibility.Visible : Visibility.Collapsed; } }

    /// <summary>
    /// Получает видимость полей Взыскателя - юридического лица
    /// </summary>
    public Visibility ApplicantLegalVisibility { get { return IsApplicantNatural ? Visibility.Collapsed : Visibility.Visible; } }

    /// <summary>
    /// Поиск э\сч Банка взыскателя
    /// </summary>
    public ICommand SearchApplicantBankByBIKCommand
    {
      get
      {
        if (m_SearchApplicantBankByBIKCommand == null)
        {
          m_SearchApplicantBankByBIKCommand = new RDelegateCommand(ExecuteSearchApplicantBankByBIKCommand, CanExecuteSearchApplicantBankByBIKCommand);
        }
        return m_SearchApplicantBankByBIKCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности выполнения поиска э\сч Банка взыскателя по БИК в справочнике Банков
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    private bool CanExecuteSearchApplicantBankByBIKCommand(object param)
    {
      // Enabled only for a string parameter that is not blank. Any other parameter type disables
      // the command.
      return !string.IsNullOrWhiteSpace(param as string);
    }

    /// <summary>
    /// Выполняет поиск э\сч Банка взыскателя по БИК в справочнике Банков
    /// </summary>
    /// <param name="param"></param>
    private void ExecuteSearchApplicantBankByBIKCommand(object param)
    {
      if (CanExecuteSearchApplicantBankByBIKCommand(param))
      {
        string bik = (string) param;
        //Найдем банк-получатель по БИК
        IBank bank = REnvironment.Current.SystemPreferences.GetBankByBIK(bik);
        if (bank != null)
          Collect.ApplicantBank = bank;
      }
    }

    /// <summary>
    /// Позволяет подтверждение возможности выполнения команд
    /// </summary>
    protected override void ValidateCommands()
    {
      // Re-evaluates the CanExecute state of the commands created so far. Commands never read by
      // the view are still null and are skipped. This runs after every child activity closes.
      base.ValidateCommands();
      if (m_SearchApplicantBankByBIKCommand != null)
        m_SearchApplicantBankByBIKCommand.RaiseCanExecuteChanged();
      if (m_SelectDebtorCommand != null)
        m_SelectDebtorCommand.RaiseCanExecuteChanged();
      if (m_SelectBailiffCommand != null)
        m_SelectBailiffCommand.RaiseCanExecuteChanged();
      if (m_CreateBailiffCommand != null)
        m_CreateBailiffCommand.RaiseCanExecuteChanged();
      if (m_ClearApplicantCommand != null)
        m_ClearApplicantCommand.RaiseCanExecuteChanged();
      if (m_SelectApplicantCommand != null)
        m_SelectApplicantCommand.RaiseCanExecuteChanged();
      if (m_CreateApplicantCommand != null)
        m_CreateApplicantCommand.RaiseCanExecuteChanged();
      if (m_CreateTemplateCommand != null)
        m_CreateTemplateCommand.RaiseCanExecuteChanged();
      if (m_EditTemplateCommand != null)
        m_EditTemplateCommand.RaiseCanExecuteChanged();
      if (m_ViewTemplateCommand != null)
        m_ViewTemplateCommand.RaiseCanExecuteChanged();
      if (m_SelectTemplateCommand != null)
        m_SelectTemplateCommand.RaiseCanExecuteChanged();
      if (m_SelectOSPCommand != null)
        m_SelectOSPCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Получает команду выбора Должника
    /// </summary>
    public ICommand SelectDebtorCommand
    {
      get
      {
        if (m_SelectDebtorCommand == null)
        {
          m_SelectDebtorCommand = new RDelegateCommand(ExecuteSelectDebtorCommand, CanExecuteSelectDebtorCommand);
        }
        return m_SelectDebtorCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности выполнения выбора Должника
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteSelectDebtorCommand()
    {
      // The debtor's type selects which operation and right flag apply. The command also needs a
      // new document, no debtor preset by ID, and editable main properties. For example, an editor
      // opened with a debtorID always has this disabled.
      bool can = false;
      if (IsDebtorNatural)
        can = m_SelectNaturalOperation != null && m_bSelectNaturalOperationHasRight;
      else
        can = m_SelectLegalOperation != null && m_bSelectLegalOperationHasRight;
      if(can)
        can = IsNewObject;
      if(can)
        can = !m_PresetDebtorID.HasValue;
      return can && CanEditMainProperties;
    }

    /// <summary>
    /// Выполняет выбор Должника
    /// </summary>
    private void ExecuteSelectDebtorCommand()
    {
      if (CanExecuteSelectDebtorCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        // The marker is set before starting the operation, and the returned operation is stored
        // for the close handler. A natural client search passes autosearch "N", while a legal
        // client search passes an empty list.
        m_LastServiceStarted = ServiceOperationStarted.SelectDebtor;
        if (IsDebtorNatural)
        {
          list.Add("autosearch", "N");
          m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_SelectNaturalOperation.ID, list);
        }
        else
        {
          m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_SelectLegalOperation.ID, list);
        }
      }
    }

    /// <summary>
    /// Получает команду выбора судебного пристава
    /// </summary>
    public ICommand SelectBailiffCommand
    {
      get
      {
        if (m_SelectBailiffCommand == null)
        {
          m_SelectBailiffCommand = new RDelegateCommand(ExecuteSelectBailiffCommand, CanExecuteSelectBailiffCommand);
        }
        return m_SelectBailiffCommand;
      }
    }

    /// <summary>
    /// Проверяет, имеется ли возможность выполнить выбор судебного пристава
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteSelectBailiffCommand()
    {
      // Bailiffs are chosen with the natural-client selection operation. The command is available
      // only while the document's bailiff flag is set, independent of edit mode.
      return m_SelectNaturalOperation != null && m_bSelectNaturalOperationHasRight && Collect.IsBailiffPresent;
    }

    /// <summary>
    /// Выполняет выбор Судебного пристава
    /// </summary>
    private void ExecuteSelectBailiffCommand()
    {
      if (CanExecuteSelectBailiffCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        // The client type filter is passed as the string "~639", together with autosearch "N".
        list.Add("ТипКлиента", string.Format("~{0}", 639));
        list.Add("autosearch", "N");
        m_LastServiceStarted = ServiceOperationStarted.SelectBailiff;
        m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_SelectNaturalOperation.ID, list);
      }
    }

    /// <summary>
    /// Получает команду создания судебного пристава
    /// </summary>
    public ICommand CreateBailiffCommand
    {
      get
      {
        if (m_CreateBailiffCommand == null)
        {
          m_CreateBailiffCommand = new RDelegateCommand(ExecuteCreateBailiffCommand, CanExecuteCreateBailiffCommand);
        }
        return m_CreateBailiffCommand;
      }
    }

    /// <summary>
    /// Проверяет, имеется ли возможность выполнить создание судебного пристава
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteCreateBailiffCommand()
    {
      // Creating a bailiff uses the natural-client card operation and, like selecting one,
      // requires the document's bailiff flag.
      return m_CreateNaturalOperation != null && m_bCreateNaturalOperationHasRight && Collect.IsBailiffPresent;
    }

    /// <summary>
    /// Выполняет создание Судебного пристава
    /// </summary>
    private void ExecuteCreateBailiffCommand()
    {
      if (CanExecuteCreateBailiffCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        // Unlike the selection filter, the create operation receives the client type as the plain
        // decimal 639.
        list.Add("ТипКлиента", 639m);
        m_LastServiceStarted = ServiceOperationStarted.CreateBailiff;
        m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_CreateNaturalOperation.ID, list);
      }
    }

    /// <summary>
    /// Получает команду очистки Взыскателя
    /// </summary>
    public ICommand ClearApplicantCommand
    {
      get
      {
        if (m_ClearApplicantCommand == null)
        {
          m_ClearApplicantCommand = new RDelegateCommand(ExecuteClearApplicantCommand, CanExecuteClearApplicantCommand);
        }
        return m_ClearApplicantCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности очистки Взыскателя
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteClearApplicantCommand()
    {
      // Enabled whenever an applicant is set, with no edit-mode check.
      return Collect.ApplicantID != 0;
    }

    /// <summary>
    /// Выполняет очистку Взыскателя
    /// </summary>
    private void ExecuteClearApplicantCommand()
    {
      if (CanExecuteClearApplicantCommand())
      {
        // After clearing, only the migration card text is refreshed, since it is derived from the
        // applicant.
        Collect.Applicant = null;
        RaisePropertyChanged(() => ApplicantMigrationCard);
      }
    }

    /// <summary>
    /// Получает команду выбора Взыскателя
    /// </summary>
    public ICommand SelectApplicantCommand
    {
      get
      {
        if (m_SelectApplicantCommand == null)
        {
          m_SelectApplicantCommand = new RDelegateCommand(ExecuteSelectApplicantCommand, CanExecuteSelectApplicantCommand);
        }
        return m_SelectApplicantCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности выполнения выбора Взыскателя
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteSelectApplicantCommand()
    {
      // Depends only on the applicant type's operation and right. Unlike debtor selection, there
      // is no edit-mode or preset check.
      bool can = false;
      if (IsApplicantNatural)
        can = m_SelectNaturalOperation != null && m_bSelectNaturalOperationHasRight;
      else
        can = m_SelectLegalOperation != null && m_bSelectLegalOperationHasRight;
      return can;
    }

    /// <summary>
    /// Выполняет выбор Взыскателя
    /// </summary>
    private void ExecuteSelectApplicantCommand()
    {
      if (CanExecuteSelectApplicantCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        m_LastServiceStarted = ServiceOperationStarted.SelectApplicant;
        if (IsApplicantNatural)
        {
          list.Add("autosearch", "N");
          // A natural applicant search uses the same "~639" client type filter and autosearch flag
          // as bailiff selection.
          list.Add("ТипКлиента", string.Format("~{0}", 639));
          m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_SelectNaturalOperation.ID, list);
        }
        else
        {
          m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_SelectLegalOperation.ID, list);
        }
      }
    }

    /// <summary>
    /// Получает команду создания Взыскателя
    /// </summary>
    public ICommand CreateApplicantCommand
    {
      get
      {
        if (m_CreateApplicantCommand == null)
        {
          m_CreateApplicantCommand = new RDelegateCommand(ExecuteCreateApplicantCommand, CanExecuteCreateApplicantCommand);
        }
        return m_CreateApplicantCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности выполнения создания Взыскателя
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteCreateApplicantCommand()
    {
      // Uses the create-card operation matching the applicant's current type.
      bool can = false;
      if (IsApplicantNatural)
        can = m_CreateNaturalOperation != null && m_bCreateNaturalOperationHasRight;
      else
        can = m_CreateLegalOperation != null && m_bCreateLegalOperationHasRight;
      return can;
    }

    /// <summary>
    /// Выполняет создание Взыскателя
    /// </summary>
    private void ExecuteCreateApplicantCommand()
    {
      if (CanExecuteCreateApplicantCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        m_LastServiceStarted = ServiceOperationStarted.CreateApplicant;
        if (IsApplicantNatural)
        {
          // A natural applicant card is opened with client type 639m. A legal card receives an
          // empty list.
          list.Add("ТипКлиента", 639m);
          m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_CreateNaturalOperation.ID, list);
        }
        else
        {
          m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_CreateLegalOperation.ID, list);
        }
      }
    }

    /// <summary>
    /// Получает команду создания шаблона операции
    /// </summary>
    public ICommand CreateTemplateCommand
    {
      get
      {
        if (m_CreateTemplateCommand == null)
        {
          m_CreateTemplateCommand = new RDelegateCommand(ExecuteCreateTemplateCommand, CanExecuteCreateTemplateCommand);
        }
        return m_CreateTemplateCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности выполнения команды создания шаблона операции
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteCreateTemplateCommand()
    {
      bool can = false;
      // Available only while editing or creating, and only when no template is attached yet. Edit
      // and view require an existing template instead.
      can = (IsEditObject || IsNewObject) && m_CreateTemplateOperation != null && m_bCreateTemplateOperationHasRight && Template == null;
      return can;
    }

    /// <summary>
    /// Выполняет создание шаблона операции
    /// </summary>
    private void ExecuteCreateTemplateCommand()
    {
      if (CanExecuteCreateTemplateCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        m_LastServiceStarted = ServiceOperationStarted.CreateTemplate;
        // The document's ID and TypeID are passed so the created template can be tied to this
        // document.
        list.Add("ObjectId", Collect.ID);
        list.Add("ObjectType", Collect.TypeID);
        m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_CreateTemplateOperation.ID, list);
      }
    }

    /// <summary>
    /// Получает команду редактирования шаблона операции
    /// </summary>
    public ICommand EditTemplateCommand
    {
      get
      {
        if (m_EditTemplateCommand == null)
        {
          m_EditTemplateCommand = new RDelegateCommand(ExecuteEditTemplateCommand, CanExecuteEditTemplateCommand);
        }
        return m_EditTemplateCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности выполнения команды редактирования шаблона операции
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteEditTemplateCommand()
    {
      bool can = false;
      // Editing requires an attached template and an editable document.
      can = (IsEditObject || IsNewObject) && m_EditTemplateOperation != null && m_bEditTemplateOperationHasRight && Template != null;
      return can;
    }

    /// <summary>
    /// Выполняет редактирование шаблона операции
    /// </summary>
    private void ExecuteEditTemplateCommand()
    {
      if (CanExecuteEditTemplateCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        m_LastServiceStarted = ServiceOperationStarted.EditTemplate;
        // The existing template is identified to the service operation by its ID.
        list.Add("ИДШаблона", Template.ID);
        m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_EditTemplateOperation.ID, list);
      }
    }

    /// <summary>
    /// Получает команду просмотра шаблона операции
    /// </summary>
    public ICommand ViewTemplateCommand
    {
      get
      {
        if (m_ViewTemplateCommand == null)
        {
          m_ViewTemplateCommand = new RDelegateCommand(ExecuteViewTemplateCommand, CanExecuteViewTemplateCommand);
        }
        return m_ViewTemplateCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности выполнения команды просмотра шаблона операции
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteViewTemplateCommand()
    {
      bool can = false;
      // Viewing has no edit-mode check, so it stays available when the document is only being
      // viewed.
      can = m_ViewTemplateOperation != null && m_bViewTemplateOperationHasRight && Template != null;
      return can;
    }

    /// <summary>
    /// Выполняет просмотр шаблона операции
    /// </summary>
    private void ExecuteViewTemplateCommand()
    {
      if (CanExecuteViewTemplateCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        m_LastServiceStarted = ServiceOperationStarted.ViewTemplate;
        list.Add("ИДШаблона", Template.ID);
        m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_ViewTemplateOperation.ID, list);
      }
    }

    /// <summary>
    /// Получает команду выбора шаблона операции
    /// </summary>
    public ICommand SelectTemplateCommand
    {
      get
      {
        if (m_SelectTemplateCommand == null)
        {
          m_SelectTemplateCommand = new RDelegateCommand(ExecuteSelectTemplateCommand, CanExecuteSelectTemplateCommand);
        }
        return m_SelectTemplateCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности выполнения команды выбора шаблона операции
    /// </summary>
    /// <returns></returns>
    private bool CanExecuteSelectTemplateCommand()
    {
      bool can = false;
      // Available in edit and create modes whether or not a template exists. A different selection
      // replaces the current template in CreateTemplateBySelected.
      can = (IsEditObject || IsNewObject) && m_SelectTemplateOperation != null && m_bSelectTemplateOperationHasRight;
      return can;
    }

    /// <summary>
    /// Выполняет выбор шаблона операции
    /// </summary>
    private void ExecuteSelectTemplateCommand()
    {
      if (CanExecuteSelectTemplateCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        m_LastServiceStarted = ServiceOperationStarted.SelectTemplate;
        // The document's TypeID is passed as clienttype, and SelectObject 1 is also passed.
        list.Add("clienttype", Collect.TypeID);
        list.Add("SelectObject", 1);
        m_LastBankOperation = REnvironment.Current.OperationEngineHelper.StartServiceBankOperation(this, m_SelectTemplateOperation.ID, list);
      }
    }
    /// <summary>
    /// Выбор подразделения ФССП 
    /// </summary>
    public ICommand SelectOSPCommand
    {
      get
      {
        if (m_SelectOSPCommand == null)
        {
          m_SelectOSPCommand = new RDelegateCommand(ExecuteSelectOSPCommand, CanExecuteSelectOSPCommand);
        }
        return m_SelectOSPCommand;
      }
    }

    /// <summary>
    /// Проверяет, нет ли возможности выполнения команды выбора ОСП
    /// </summary>
    /// <returns>
    /// True - команда может быть выполнена, false - команда не может быть выполнена.
    /// </returns>
    private bool CanExecuteSelectOSPCommand()
    {
      // Reads HasRight on every check instead of using a cached flag.
      return (m_SelectOSPOperation != null && m_SelectOSPOperation.HasRight);
    }

    /// <summary>
    /// Выполняет выбор подразделения ФССП
    /// </summary>
    private void ExecuteSelectOSPCommand()
    {
      if (CanExecuteSelectOSPCommand())
      {
        INamedNullableValueList list = new RNamedNullableValueList();
        // The OSP list is opened with record status 0 and the select-object flag set to 1.
        list.Add("СтатусЗаписи", 0);
        list.Add("ВыбиратьОбъект", 1);
        m_LastServiceStarted = ServiceOperationStarted.SelectOSP;
        m_LastBankOperation = OperationEngineHelper.StartServiceBankOperation(this, m_SelectOSPOperation.ID, list);
      }
    }

    /// <summary>
    /// Обеспечивает выполнение необходимых действий при закрытии дочерней модельной активности
    /// </summary>
    /// <param name="activity">Закрытая активность</param>
    protected override void OnChildModalActivityTerminate(IActivity activity)
    {
      try
      {
        // Takes the pending operation and clears the field in one step. A termination with nothing
        // pending skips all result handling.
        IBankOperation operation = System.Threading.Interlocked.Exchange(ref m_LastBankOperation, null);
        if (operation != null)
        {
          IActivityResult result = activity.Result;
          // Only an Ok status carrying a non-null Value is applied. Otherwise m_LastServiceStarted
          // is left as it is until the next command overwrites it.
          if (result.Status == ActivityResultStatus.Ok)
          {
            decimal id;
            INatural natural = null;
            IBankOperationResult bankOperationResult = result.ResultObject as IBankOperationResult;
            if (bankOperationResult != null && bankOperationResult.Value != null)
            {
              switch (m_LastServiceStarted)
              {
                case ServiceOperationStarted.SelectDebtor:
                  // The returned value is converted to a decimal ID. It is loaded as a natural or
                  // a legal client depending on the current debtor type. The account list is then
                  // refreshed to query the new debtor.
                  id = Convert.ToDecimal(bankOperationResult.Value);
                  if (IsDebtorNatural)
                  {
                    natural = RBusinessObjectFactory.Current.GetObject<INatural>(id);
                    Collect.Debtor = natural;
                  }
                  else
                  {
                    ILegal legal = RBusinessObjectFactory.Current.GetObject<ILegal>(id);
                    Collect.Debtor = legal;
                  }
                  RaisePropertyChanged(() => DebtorAccounts);
                  break;
                case ServiceOperationStarted.SelectBailiff:
                  // Selecting and creating a bailiff are handled the same way. The returned ID is
                  // loaded as a natural client, and the two bailiff detail texts are refreshed.
                  id = Convert.ToDecimal(bankOperationResult.Value);
                  natural = RBusinessObjectFactory.Current.GetObject<INatural>(id);
                  Collect.Bailiff = natural;
                  RaisePropertyChanged(() => BailiffDepartmentName);
                  RaisePropertyChanged(() => BailiffWorkPost);
                  break;
                case ServiceOperationStarted.CreateBailiff:
                  id = Convert.ToDecimal(bankOperationResult.Value);
                  natural = RBusinessObjectFactory.Current.GetObject<INatural>(id);
                  Collect.Bailiff = natural;
                  RaisePropertyChanged(() => BailiffDepartmentName);
                  RaisePropertyChanged(() => BailiffWorkPost);
                  break;
                case ServiceOperationStarted.SelectApplicant:
                case ServiceOperationStarted.CreateApplicant :
                  // Selection and creation share this branch. The applicant's current type decides
                  // whether the ID is loaded as a natural or a legal client.
                  id = Convert.ToDecimal(bankOperationResult.Value);
                  if (IsApplicantNatural)
                  {
                    natural = RBusinessObjectFactory.Current.GetObject<INatural>(id);
                    Collect.Applicant = natural;
                  }
                  else
                  {
                    ILegal legal = RBusinessObjectFactory.Current.GetObject<ILegal>(id);
                    Collect.Applicant = legal;
                  }
                  RaisePropertyChanged(() => ApplicantMigrationCard);
                  break;
                case ServiceOperationStarted.CreateTemplate:
                  // The created template is not returned by value. The cache is dropped instead,
                  // and the main-thread method raises the Template change, so the next read
                  // fetches it anew.
                  Collect.ResetPaymentTemplate();//Обеспечивает сброс кэшированного Шаблона операции для возможности адекватного использования открытым окном
                  CallVirtMainThreadMethod(null);
                  break;
                case ServiceOperationStarted.EditTemplate:
                  Collect.ResetPaymentTemplate();
                  CallVirtMainThreadMethod(null);
                  break;
                case ServiceOperationStarted.SelectTemplate:
                  // When no template is attached, the previous ID is taken as 0. For example, with
                  // template 42 attached, choosing 42 does nothing, while choosing 57 replaces it
                  // with a copy of 57.
                  long prevTemplateID = 0;
                  if (Template != null)
                    prevTemplateID = Convert.ToInt64(Template.ID);
                  long selectTemplateID = Convert.ToInt64(bankOperationResult.Value);
                  if (selectTemplateID != prevTemplateID)
                  {
                    CreateTemplateBySelected(selectTemplateID);
                  }
                  break;
                //Выбор подразделения ФССП 
                case ServiceOperationStarted.SelectOSP:
                  {
                    // The OSP entry is loaded explicitly before it is assigned as the bailiff
                    // department.
                    id = Convert.ToDecimal(bankOperationResult.Value);
                    IOSPEntry ospEntry = RBusinessObjectFactory.Current.GetObject<IOSPEntry>(id);
                    (ospEntry as IBaseObject).Load();
                    Collect.BailiffDepartment = ospEntry;
                  }
                  break;
                default:
                  break;
              }
              // Reached only after a handled Ok result, clearing the marker for the next command.
              m_LastServiceStarted = ServiceOperationStarted.None;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Exceptions, including those rethrown by CreateTemplateBySelected, are shown to the user
        // rather than propagated. This lets command revalidation and the base handler still run.
        ShowErrors(ex);
      }
      ValidateCommands();//Переподтвреждаем возможность выполнения Команд
      base.OnChildModalActivityTerminate(activity);
    }

    /// <summary>
    /// Создает шаблон операции
    /// </summary>
    /// <param name="selectedTemplateID"></param>
    private void CreateTemplateBySelected(long selectedTemplateID)
    {
      // Loads the chosen template and re-marks it as a new object with ID 0, owned by this
      // document. Then, in one transaction, it deletes the current template and saves the
      // re-marked one.
      bool needMainThreadCall = false;
      using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        IRetailPaymentTemplate template = REnvironment.Current.BusinessObjectFactory.CreateObject<IRetailPaymentTemplate>(selectedTemplateID, ObjectUsingMode.View);
        lock (provider)
        {
          try
          {
            template.Load(provider);
            template.New = true;
            (template as RObject).ID = 0;
            template.Owner = Collect;
            // The transaction is opened only after loading and re-marking, so just the delete and
            // the save run inside it.
            provider.BeginTransaction(ScriptState);
            var currTemplate = Collect.PaymentTemplate;
            if (currTemplate != null)//Удаляем прежний шаблон операции
              currTemplate.Delete(provider);
            template.Save(provider);
            provider.Commit();
            needMainThreadCall = true;
          }
          catch (Exception ex)
          {
            // A failure can also come from Load, before any transaction exists, so a rollback is
            // attempted only when one is active. The error is logged and rethrown to the close
            // handler.
            if (provider.IsTransactionActive)
              provider.Rollback();
            REnvironment.Current.Protocol.PutExceptionMessage(ex);
            throw;
          }
        }
      }
      // The template cache is reset and the view refreshed only after a successful commit, outside
      // the provider's scope.
      if (needMainThreadCall)
      {
        Collect.ResetPaymentTemplate();//Обеспечивает сброс кэшированного Шаблона операции для возможности адекватного использования открытым окном
        CallVirtMainThreadMethod(null);
      }
    }

    /// <summary>
    /// Выполняет основной метод библиотечной формы активности
    /// </summary>
    /// <param name="obj"></param>
    protected override void VirtMainThreadMethod(object obj)
    {
      // After the base work, notifies the view that Template may have changed. It is reached via
      // CallVirtMainThreadMethod after template operations.
      base.VirtMainThreadMethod(obj);
      RaisePropertyChanged(() => Template);
    }

    /// <summary>
    /// Получает счет мигр карты взыскателя только с типом документа Паспорт
    /// </summary>
    public string ApplicantMigrationCard
    {
      get
      {
        // Returns null for a legal or missing applicant. For a natural applicant it returns the
        // full info of the first active identity document whose type ID is 21, or null if there is
        // none.
        String migrationCard = null;
        if (Collect.Applicant != null)
        {
          INatural applicant = Collect.Applicant as INatural;
          if (applicant != null)
          {
            INaturalIdentDoc identDoc = applicant.ActiveIdentDocs.FirstOrDefault(p => p.Type.ID == 21);
            if (identDoc != null)
            {
              migrationCard = identDoc.FullDocumentInfo;
            }
          }
        }
        return migrationCard;
      }
    }
  }
}
