/*
 * Drives a form that looks up a payout remittance by number at an external provider, shows it, and
 * on OK saves it as a payout at the current point of service. The constructor reads the provider
 * name, service name, number rule and allowed statuses from the activity; the payout service and
 * point of service are then resolved lazily from these. FindRemittanceCommand validates and starts
 * a BackgroundWorker, which calls the provider and loads the remittance and its binary data inside
 * a transaction that is then rolled back. OK runs Validate and CreateRemmitance, which rewrites
 * the recipient point and saves everything in one committed transaction, restoring the points on
 * failure.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;

using QUARATOR.ViewModel.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Address;
using QUARATOR.BusinessFactory;
using QUARATOR.External_System;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
  /// <summary>
  /// Представление-модель компонента "Форма редактирования параметров списания перевода через ИС-провайдеры по номеру"
  /// </summary>
  public class UniversalFindPayOutRemittanceViewModel : RBaseEditablePhaseViewModel
  {
    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="activity">Контекст действия</param>
    public UniversalFindPayOutRemittanceViewModel(IActivity activity)
      : base(activity)
    {
      try
      {
        // providerSystemName and serviceName must be assigned before the checks below, because
        // PayOutService and PointOfService are resolved lazily from them.
        phaseActivity = Activity as UniversalFindPayOutRemittanceActivity;
        providerSystemName = phaseActivity.ProviderSystemName.Value;
        serviceName = phaseActivity.ServiceName.Value;
        ControlNumberRegExpRule = phaseActivity.ControlNumberRegExpRule.Value;
        AvailableStatusList = phaseActivity.AvailableStatusList.Value;
        if (PayOutService == null)
          throw new RGeneralException("Не определена услуга выплаты для провайдера '" + providerSystemName + "' и услуги '" + serviceName + "'");
        if (PointOfService == null)
          throw new RGeneralException("Не определена текущая точка выплаты перевода для провайдера '" + providerSystemName + "' и услуги '" + serviceName + "'");
        // Exactly one operation document is required, and ScriptState.SEID becomes remittanceID.
        // That ID is later passed to the provider search and used to load the remittance.
        if (ScriptState.OperationDocuments == null || ScriptState.OperationDocuments.Count == 0)
          throw new RGeneralException("В операции не задан типовой операционный документ");

        if (ScriptState.OperationDocuments.Count == 1)
        {
          if (ScriptState.SEID.HasValue)
            remittanceID = ScriptState.SEID.Value;
          else throw new RGeneralException("Не задан идентификатор операционного документа");
        }
        else throw new RGeneralException("Количество операционных документов по операции не равно одному");
      }
      catch (RGeneralException Exc)
      {
        // Any setup failure is shown, copied into the ScriptState errors, and ends the activity.
        ShowErrors(Exc.ErrorCollection);
        ScriptState.ErrorCollection.AddRange(Exc.ErrorCollection);
        Activity.Terminate();
      }
    }

    /// <summary>
    /// Свойство, возвращающее объект-пустышка
    /// </summary>
    private RBaseOnlineRemittance EmptyRemittance
    {
      get
      {
        if (emptyRemittance == null)
        {
          // Built with ID 0 and the service's object type, this object serves only to test which
          // search interfaces the remittance class supports and to call its search methods.
          emptyRemittance = RBusinessObjectFactory.Current.CreateObject(0, PayOutService.OBTP.Value) as RBaseOnlineRemittance;
        }
        return emptyRemittance;
      }
    }

    private RAnyService payOutService;
    /// <summary>
    /// Свойство возвращает услугу выплаты перевода
    /// </summary>
    public RAnyService PayOutService
    {
      get
      {
        if (payOutService == null)
        {
          // Resolved from the provider's service collection; a missing service leaves the field
          // null, so the lookup is repeated on the next read.
          RAnyServiceCollection AnyServiceColl = new RAnyServiceCollection(providerSystemName);
          payOutService = AnyServiceColl.FindByServiceName(serviceName);
        }
        return payOutService;
      }
    }

    private string controlNumberRegExpRule;
    /// <summary>
    /// Свойство, хранит правило регулярного выражения
    /// </summary>
    public string ControlNumberRegExpRule
    {
      get
      {
        if (controlNumberRegExpRule == null)
          controlNumberRegExpRule = string.Empty;
        return controlNumberRegExpRule;
      }
      set
      {
        controlNumberRegExpRule = value;
        RaisePropertyChanged("ControlNumberRegExpRule");
      }
    }

    private string availableStatusList;
    /// <summary>
    /// Свойство, хранит список доступных для выбора статусов
    /// </summary>
    public string AvailableStatusList
    {
      get
      {
        if (availableStatusList == null)
          availableStatusList = string.Empty;
        return availableStatusList;
      }
      set
      {
        availableStatusList = value;
        // Wrapping the list in commas lets FindRemittanceProcess match whole codes: "3,15" becomes
        // ",3,15,", which contains ",15," but not ",5,".
        if (!string.IsNullOrEmpty(availableStatusList))
          availableStatusList = "," + availableStatusList + ",";
        RaisePropertyChanged("AvailableStatusList");
      }
    }

    /// <summary>
    /// Only read in FindRemittanceValidate; this class assigns it nowhere itself, so its value
    /// arrives through the public setter.
    /// </summary>
    private bool isCorrectControlNumberRegExpRule; 
    /// <summary>
    /// Свойства, хранит признак отсутствия ошибки в правиле регулярного выражения
    /// </summary>
    public bool IsCorrectControlNumberRegExpRule
    {
      get 
      {
        return isCorrectControlNumberRegExpRule;
      }
      set
      {
        isCorrectControlNumberRegExpRule = value;
        RaisePropertyChanged("IsCorrectControlNumberRegExpRule");
      }
    }

    private RPointOfService pointOfService;
     /// <summary>
    /// Свойство, возвращающее точку обслуживания перевода
    /// </summary>
    public RPointOfService PointOfService
    {
      get
      {
        if (pointOfService == null)
        {
          // Depends on PayOutService, so the service must resolve first; the constructor rejects a
          // null result.
          pointOfService = RPointOfService.GetPointOfService(ScriptState.Department, PayOutService);
        }
        return pointOfService;
      }
    }

    private string remittanceNumber;
    /// <summary>
    /// Свойство, инкапсулирующее номер перевода
    /// </summary>
    public string RemittanceNumber
    {
      get
      {
        // Never returns null, which lets CanFindRemittance compare it with string.Empty.
        if (remittanceNumber == null)
          remittanceNumber = string.Empty;
        return remittanceNumber;
      }
      set
      {
        remittanceNumber = value;
        RaisePropertyChanged("RemittanceNumber");
      }
    }

    private ISum amount;
    /// <summary>
    /// Свойство, возвращающее сумму перевода
    /// </summary>
    public ISum Amount
    {
      get
      {
        if (amount == null)
          amount = new RSum();
        return amount;
      }
      set
      {
        amount = value;
        RaisePropertyChanged("Amount");
      }
    }

    private RCurrencyCollection curriencies;
    /// <summary>
    /// Свойство, возвращающее коллекцию допустимых валют
    /// </summary>
    public RCurrencyCollection Curriencies
    {
      get
      {
        if (curriencies == null)
        {
          // Lists only those currencies that appear as values of the provider's "CURC" indication
          // and also exist in the servicing currency collection; values with no match are skipped.
          curriencies = new RCurrencyCollection();
          RProviderAnaliticalIndicationValueCollection pvc = new RProviderAnaliticalIndicationValueCollection();
          RProviderAnaliticalIndicationCollection pac = new RProviderAnaliticalIndicationCollection();
          pac.SystemName = PayOutService.ProviderSysName;
          ((ObservableCollectionWithViewFactory<RProviderAnaliticalIndication>)pac).Load();
          pvc.ProviderAnaliticalIndication = pac.Find("CURC");
          ((ObservableCollectionWithViewFactory<RProviderAnaliticalIndicationValue>)pvc).Load();
          ICurrency cur;
          foreach (RProviderAnaliticalIndicationValue pav in pvc)
          {
            cur = RCurrencyCollection.CurrencyServicingCollection.Find(pav.RefValue.Value);
            if (cur != null)
              curriencies.Add(cur);
          }
        }
        return curriencies;
      }
    }

    private RBaseOnlineRemittance remittance;
    /// <summary>
    /// Свойство, возвращающее перевод
    /// </summary>
    public RBaseOnlineRemittance Remittance
    {
      get
      {
        return remittance;
      }
      set
      {
        remittance = value;
        RaisePropertyChanged("Remittance");
        // RemittanceIsNull is derived from Remittance, so it is notified together with it.
        RaisePropertyChanged("RemittanceIsNull");
      }
    }

    /// <summary>
    /// Свойство, возвращающее пустой ли перевод
    /// </summary>
    public bool RemittanceIsNull
    {
      get
      {
        return Remittance == null;
      }
    }

    private RDestinationPointSelectorInputData destinationSelectorInputData;
    /// <summary>
    /// Свойство, хранит входные данные для компонента обслуживающей точки получения перевода
    /// </summary>
    public RDestinationPointSelectorInputData DestinationSelectorInputData
    {
      get
      {
        if (destinationSelectorInputData == null)
        {
          // Built lazily and rebuilt after being set to null; FindRemittanceProcess and
          // NewFindRemittance do this so the presets follow the current remittance.
          destinationSelectorInputData = new RDestinationPointSelectorInputData(PayOutService.ProviderSysName, PayOutService, PointOfService, false);
          if (Remittance != null)
          {
            RProviderAnaliticalIndicationCollection codeCollection = new RProviderAnaliticalIndicationCollection();
            codeCollection.SystemName = PayOutService.ProviderSysName;
            ((ObservableCollectionWithViewFactory<RProviderAnaliticalIndication>)codeCollection).Load();

            RProviderAnaliticalIndicationValueCollection countryColl = new RProviderAnaliticalIndicationValueCollection();
            countryColl.ProviderAnaliticalIndication = codeCollection.Find("CNTR");
            ((ObservableCollectionWithViewFactory<RProviderAnaliticalIndicationValue>)countryColl).Load();

            destinationSelectorInputData.PresetDestinationPopulationAggregate = new RPopulationAggregateStructure();

            // In addressed modes, the preset address comes from DestinationPointOfService if it
            // resolves, otherwise from the recipient's point. The unaddressed flag is true when
            // that point has class Unaddressed, or when both modes are allowed, the unaddressed
            // mode needs no region point, and no destination point was found.
            if (destinationSelectorInputData.AddressedWorkingMode != RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed)
            {
              RPointOfService ExpectedDestinationPointOfService = DestinationPointOfService != null ? DestinationPointOfService : Remittance.Recipient.PointOfService;
              destinationSelectorInputData.PresetDestinationPopulationAggregate.Country = countryColl.FindByID(ExpectedDestinationPointOfService.ProviderAddress.Country.ID);
              destinationSelectorInputData.PresetDestinationPopulationAggregate.Region.Name = ExpectedDestinationPointOfService.ProviderAddress.Region.Name;
              destinationSelectorInputData.PresetDestinationPopulationAggregate.Area.Name = ExpectedDestinationPointOfService.ProviderAddress.Area.Name;
              destinationSelectorInputData.PresetDestinationPopulationAggregate.City.Name = ExpectedDestinationPointOfService.ProviderAddress.City.Name;
              destinationSelectorInputData.PresetDestinationPopulationAggregate.Point.Name = ExpectedDestinationPointOfService.ProviderAddress.PopulationAggregate.Name;
              destinationSelectorInputData.PresetDestinationPointOfService = DestinationPointOfService;
              destinationSelectorInputData.PresetIsUnAddressed = DestinationPointOfService != null && DestinationPointOfService.Class == EnumType.Unaddressed;
              if (destinationSelectorInputData.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.AddressedAndUnAddressed
                && destinationSelectorInputData.UnAddressedNoNeedRegionPoint && DestinationPointOfService == null)
              {
                destinationSelectorInputData.PresetIsUnAddressed = true;
              }
            }
            else
            {
              // In unaddressed mode, the address is still taken from the recipient's point, but no
              // point and no unaddressed flag are preset.
              destinationSelectorInputData.PresetDestinationPopulationAggregate.Country = countryColl.FindByID(Remittance.Recipient.PointOfService.ProviderAddress.Country.ID);
              destinationSelectorInputData.PresetDestinationPopulationAggregate.Region.Name = Remittance.Recipient.PointOfService.ProviderAddress.Region.Name;
              destinationSelectorInputData.PresetDestinationPopulationAggregate.Area.Name = Remittance.Recipient.PointOfService.ProviderAddress.Area.Name;
              destinationSelectorInputData.PresetDestinationPopulationAggregate.City.Name = Remittance.Recipient.PointOfService.ProviderAddress.City.Name;
              destinationSelectorInputData.PresetDestinationPopulationAggregate.Point.Name = Remittance.Recipient.PointOfService.ProviderAddress.PopulationAggregate.Name;
              destinationSelectorInputData.PresetDestinationPointOfService = null;
              destinationSelectorInputData.PresetIsUnAddressed = null;
            }
          }
        }
        return destinationSelectorInputData;
      }
      set
      {
        destinationSelectorInputData = value;
        RaisePropertyChanged("DestinationSelectorInputData");
      }
    }

    private RPointOfService destinationPointOfService;
    /// <summary>
    /// Свойство, возвращающее обслуживающую точку получения перевода
    /// </summary>
    public RPointOfService DestinationPointOfService
    {
      get
      {
        if (destinationPointOfService == null && Remittance != null)
        {
          // Re-resolved from the recipient point's code, within the external system whose ID is
          // the provider's name, whenever the field is null and a remittance is loaded.
          destinationPointOfService = RPointOfService.GetPointOfService(Remittance.Recipient.PointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(PayOutService.ProviderSysName));
        }
        return destinationPointOfService;
      }
      set
      {
        destinationPointOfService = value;
        RaisePropertyChanged("DestinationPointOfService");
      }
    }

    private RPointOfService expectedDestinationPointOfServiceFullInfo;
    /// <summary>
    /// Свойство, возвращающее ожидаемую обслуживающую точку получения перевода с полными данными
    /// </summary>
    private RPointOfService ExpectedDestinationPointOfServiceFullInfo
    {
      get
      {
        if (expectedDestinationPointOfServiceFullInfo == null && Remittance != null && Remittance.SupposedDischargePointOfService != null)
        {
          // Same lookup as DestinationPointOfService, but for the remittance's supposed discharge
          // point, and only when that point is set.
          expectedDestinationPointOfServiceFullInfo = RPointOfService.GetPointOfService(Remittance.SupposedDischargePointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(PayOutService.ProviderSysName));
        }
        return expectedDestinationPointOfServiceFullInfo;
      }
    }

    /// <summary>
    /// Свойство возвращает true, если заполнена целевая точка получения
    /// </summary>
    public bool HasExpectedDestinationPointOfService
    {
      get
      {
        bool bResult = false;
        // Reading this builds DestinationSelectorInputData if needed; the result is true for every
        // mode except UnAddressed.
        if (DestinationSelectorInputData.AddressedWorkingMode != RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed)
        {
          bResult = true;
        }
        return bResult;
      }
    }

    private BackgroundWorker backgroundWorker;
    /// <summary>
    /// Свойство, возвращает фоновую процедуру
    /// </summary>
    private BackgroundWorker BackgroundWorker
    {
      get
      {
        if (backgroundWorker == null)
        {
          backgroundWorker = new BackgroundWorker();
          backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
          backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
          // Handlers are attached once, when the worker is first created, and the worker cannot be
          // cancelled.
          backgroundWorker.WorkerSupportsCancellation = false;
        }
        return backgroundWorker;
      }
    }

    private string providerSystemName;
    private string serviceName;
    private decimal remittanceID;
    private InstantBinaryInfoAddInfoCollection binaryData;
    private RBaseOnlineRemittance emptyRemittance;

    /// <summary>
    /// Created once and reused: it is loaded for each found remittance in FindRemittanceProcess and
    /// saved in CreateRemmitance.
    /// </summary>
    private InstantBinaryInfoAddInfoCollection BinaryData
    {
      get
      {
        if(binaryData == null)
        {
          binaryData = new InstantBinaryInfoAddInfoCollection();
        }
        return binaryData;
      }
    }

    /// <summary>
    /// Свойство, возвращает признак возможности поиска по сумме
    /// </summary>
    public bool UseSummInSearching
    {
      get
      {
        // True when the remittance class supports searching by number plus sum; this makes
        // CanFindRemittance also require a currency and a positive amount.
        return (EmptyRemittance as IUniqueCNRAndSummDischargeOnlineRemittance) != null;
      }
    }

    /// <summary>
    /// Обработчик события Dowork фонового процесса
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      // Runs FindRemittanceProcess on the worker thread; IsLongAction stays true until
      // RunWorkerCompleted resets it.
      IsLongAction = true;
      FindRemittanceProcess();
    }

    /// <summary>
    /// Обработчик события RunWorkerCompleted фонового процесса
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      IsLongAction = false;
      // Exceptions other than RGeneralException escape FindRemittanceProcess and arrive here as
      // e.Error. The remittance is then cleared and the full exception text is shown.
      if (e.Error != null)
      {
        Remittance = null;
        ShowErrors(new RGeneralException(e.Error.ToString()).ErrorCollection);
      }
    }

    /// <summary>
    /// Обработка события OnCloseCommand
    /// </summary>
    protected override void OnCloseCommand()
    {
      // Records a USER_CANCEL error with empty text in the script state before the base close
      // runs.
      ScriptState.AddError("USER_CANCEL", string.Empty);
      base.OnCloseCommand();
    }

    /// <summary>
    /// Команда найти перевод
    /// </summary>
    public ICommand FindRemittanceCommand
    {
      get
      {
        // A new command object is created each time this property is read.
        return new RDelegateCommand(() => FindRemittance(), () => CanFindRemittance());
      }
    }

    private UniversalFindPayOutRemittanceActivity phaseActivity;

    /// <summary>
    /// Проверка возможности найти перевод по номеру
    /// </summary>
    /// <returns></returns>
    private bool CanFindRemittance()
    {
      // A search is allowed only while no remittance is shown and a number has been entered. For
      // sum-capable classes, a currency and an amount above zero are also needed, so an amount of
      // 0 blocks the search.
      bool bResult = Remittance == null && RemittanceNumber != string.Empty;
      if(UseSummInSearching)
      {
        bResult = bResult && (Amount != null && Amount.Currency != null && Amount.Amount > 0);
      }
      return bResult;
    }

    /// <summary>
    /// Найти перевод в ИС-провайдере.
    /// после поиска в 1Банке перевод создают, поэтому здесь нет необходимости подробно разбирать
    /// ошибки.
    /// </summary>
    /// <param name="pConnection">Подключение к базе данных</param>
    private void FindRemittanceInProvider(IRSaveProvider pConnection)
    {
      RErrorCollection Errors = new RErrorCollection();

      try
      {
        // The sum-capable interface is tried first, so a class implementing both interfaces
        // searches with Amount; the number-only variant passes the user instead. Both variants
        // receive remittanceID.
        IUniqueCNRAndSummDischargeOnlineRemittance uniqOnlineSumsRemittance = EmptyRemittance as IUniqueCNRAndSummDischargeOnlineRemittance;
        if(uniqOnlineSumsRemittance != null)
        {
          uniqOnlineSumsRemittance.FindDischargeRemittanceInProvider(pConnection, PointOfService, RemittanceNumber, remittanceID, Amount, ScriptState);
        }
        else
        {
          IUniqueCNRDischargeOnlineRemittance pointOfServiceRemittance = EmptyRemittance as IUniqueCNRDischargeOnlineRemittance;
          if (pointOfServiceRemittance != null)
          {
            pointOfServiceRemittance.FindDischargeRemittanceInProvider(
              pConnection, PointOfService, RemittanceNumber, ScriptState.User, remittanceID, ScriptState
            );
          }
          else Errors.Add(new RGeneralException("Класс " + EmptyRemittance.GetType() + " не поддерживает поиск по КНП для выплаты"));
        }
      }
      catch (RGeneralException E)
      {
        // Every failure, including the unsupported-class case, is collected and rethrown as one
        // RGeneralException, which FindRemittanceProcess catches.
        Errors.AddRange(E.ErrorCollection);
      }
      catch (Exception E)
      {
        Errors.Add(new RGeneralException(E.ToString()));
      }

      if (!Errors.IsEmpty)
      {
        throw new RGeneralException(Errors);
      }
    }

    /// <summary>
    /// Валидация поиска перевода по номеру
    /// </summary>
    private void FindRemittanceValidate()
    {
      RErrorCollection Errors = new RErrorCollection();

      if (!IsCorrectControlNumberRegExpRule)
      {
        // In the message, each caret in the shown rule is replaced by a slash and a backslash.
        Errors.Add(new RGeneralException("Номер перевода не соотвествует заданному правилу: " + ControlNumberRegExpRule.Replace("^", @"/\")));
      }

      if (!Errors.IsEmpty)
      {
        throw new RGeneralException(Errors);
      }
    }

    /// <summary>
    /// Процесс поиска перевода
    /// </summary>
    private void FindRemittanceProcess()
    {
      using (IRSaveProvider Connection = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        lock (Connection)
        {
          try
          {
            // The lookup and load run inside a transaction that is rolled back even on success.
            // Only the objects loaded into memory are kept, and database changes made during the
            // lookup are undone.
            Connection.BeginTransaction(ScriptState);
            FindRemittanceInProvider(Connection);
            // After the provider search, the remittance is loaded by remittanceID and the
            // service's object type; a null result raises an error.
            Remittance = RBusinessObjectFactory.Current.GetObject(remittanceID, (decimal)PayOutService.OBTP.Value) as RBaseOnlineRemittance;
            if (Remittance == null)
            {
              throw new RGeneralException("Ошибка загрузки перевода с ИД=" + remittanceID + " и типом=" + PayOutService.OBTP);
            }
            // LoadAll fills the remittance's related data before BinaryData is loaded for it and
            // its status is checked.
            Remittance.LoadAll();
            BinaryData.LoadData(Remittance);
            if (!string.IsNullOrEmpty(AvailableStatusList))
            {
              // With an empty list, any status is accepted; otherwise the state ID must appear as
              // a whole comma-delimited entry.
              if (AvailableStatusList.IndexOf("," + Remittance.State.ApplicationStateID.ToString() + ",") == -1)
                throw new RGeneralException("Найденный перевод имеет статус, недопустимый для выплаты: '" + Remittance.State.Name + "' (" + Remittance.State.ApplicationStateID.ToString() + ")");
            }
            Connection.Rollback();

            // The form fields are replaced by the found remittance's sum and external number. The
            // destination data is then reset so it is rebuilt from this remittance.
            Amount = Remittance.Sum;
            RemittanceNumber = Remittance.ExternalNumber;
            RaisePropertyChanged("Remittance");

            DestinationPointOfService = null;
            DestinationSelectorInputData = null;

          }
          catch (RGeneralException E)
          {
            // RGeneralException failures are handled here, on the worker thread. Other exceptions
            // leave the lock and the using block and reach RunWorkerCompleted.
            if (Connection.IsTransactionActive)
            {
              Connection.Rollback();
            }
            Remittance = null;
            ShowErrors(E.ErrorCollection);
          }
        }
      }
    }

    /// <summary>
    /// Поиск перевода по номеру
    /// </summary>
    private void FindRemittance()
    {
      try
      {
        FindRemittanceValidate();

        // Validation runs on the calling thread; if a search is already running, the request is
        // ignored.
        if (!BackgroundWorker.IsBusy)
        {
          BackgroundWorker.RunWorkerAsync();
        }
      }
      catch (RGeneralException E)
      {
        ShowErrors(E.ErrorCollection);
      }
    }

    /// <summary>
    /// Команда новый поиск перевода
    /// </summary>
    public ICommand NewFindRemittanceCommand
    {
      get
      {
        return new RDelegateCommand(() => NewFindRemittance(), () => CanNewFindRemittance());
      }
    }

    /// <summary>
    /// Проверка возможности выполнить новый поиск перевода
    /// </summary>
    /// <returns></returns>
    private bool CanNewFindRemittance()
    {
      return Remittance != null;
    }

    /// <summary>
    /// Новый поиск перевода
    /// </summary>
    private void NewFindRemittance()
    {
      // Clearing the remittance re-enables FindRemittanceCommand and disables this command; the
      // destination data is reset so it is rebuilt on the next read.
      Remittance = null;
      DestinationPointOfService = null;
      DestinationSelectorInputData = null;
    }

    /// <summary>
    /// Проверка формирования перевода
    /// </summary>
    private void Validate()
    {
      RErrorCollection Errors = new RErrorCollection();

      if (Remittance == null)
      {
        Errors.Add(new RGeneralException("Перевод не найден"));
      }
      else if (Remittance.ExternalNumber == null || Remittance.ExternalNumber == string.Empty)
      {
        Errors.Add(new RGeneralException("У перевода не заполнено поле 'Номер перевода'"));
      }

      if (!Errors.IsEmpty)
      {
        throw new RGeneralException(Errors);
      }
    }

    /// <summary>
    /// Операцию по формированию перевода
    /// </summary>
    private void CreateRemmitance()
    {
      using (IRSaveProvider Connection = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        lock(Connection)
        {
          RPointOfService originalPoint = null;
          RAddress originalAddress = null;
          RPointOfService originalSupposedPoint = null;
          try
          {
            Connection.BeginTransaction(ScriptState);
            // The recipient point, the current point's address and the supposed discharge point
            // are captured first. The steps below overwrite them, and RestorePayOutPoint puts them
            // back on failure.
            originalPoint = Remittance.Recipient.PointOfService;
            originalAddress = PointOfService.ProviderAddress;
            originalSupposedPoint = Remittance.SupposedDischargePointOfService;
            Remittance.New = true;

            IExtendParametersRemittance pExtendRemittance = Remittance as IExtendParametersRemittance;
            // A template is applied only when the activity gives a template ID and the remittance
            // supports extended parameters. The template valid at the current time is used, and
            // finding none aborts the save.
            if (!phaseActivity.TemplateID.IsNull && pExtendRemittance != null)
            {
              decimal templateParametersPaymentID = phaseActivity.TemplateID.Value.Value;
              pExtendRemittance.ExtendParameters = new RBaseProviderLegalPayment(true);
              RTypicalLegalPaymentTemplateCollection paymentTemplates = new RTypicalLegalPaymentTemplateCollection(templateParametersPaymentID);
              paymentTemplates.Load();
              RTypicalLegalPaymentTemplate template = paymentTemplates.GetTemplateForDate(DateTime.Now);
              if (template != null)
              {
                pExtendRemittance.ExtendParameters.Template = template;
              }
              else throw new RGeneralException("Не найден шаблон параметров платежа с ИД=" + Convert.ToInt64(templateParametersPaymentID));
            }

            if (ScriptState.OperationDocuments != null && ScriptState.OperationDocuments.Count > 0)
            {
              // The first operation document's typical document becomes the remittance type; the
              // constructor requires exactly one such document.
              Remittance.Type = ScriptState.OperationDocuments[0].TypicalOperationDocument;
            }

            // In addressed modes, the recipient's original point is kept as the supposed discharge
            // point before it is replaced.
            if (HasExpectedDestinationPointOfService)
            {
              Remittance.SupposedDischargePointOfService = Remittance.Recipient.PointOfService;
            }

            // The recipient point becomes the shared PointOfService object, and that same object
            // then receives the original payout address. This is why the current point's address
            // is restored on failure.
            RAddress PayOutAddress = Remittance.Recipient.PointOfService.ProviderAddress;

            // Перенесение информации в место выдачи перевода
            Remittance.Recipient.PointOfService = PointOfService;
            Remittance.Recipient.PointOfService.ProviderAddress = PayOutAddress;
            
            // Проверка на уникальность
            IConditionalForwardingOnlineRemittance pCFOnlinerem = Remittance as IConditionalForwardingOnlineRemittance;
            if (pCFOnlinerem != null)
            {
              // The uniqueness check runs inside the transaction before anything is saved.
              pCFOnlinerem.VerifyUnique(Connection);
            }  

            // Binary data and then the remittance are saved on the same connection and committed
            // together. Address validation is switched off for the payer and recipient clients
            // before Remittance.Save.
            BinaryData.Save(Connection);
            Remittance.Recipient.Client.Addresses.DisableValidation = true;
            Remittance.Payer.Client.Addresses.DisableValidation = true;
            Remittance.Save(Connection);

            Connection.Commit();
          }
          catch (RGeneralException Error)
          {
            if (Connection.IsTransactionActive)
            {
              Connection.Rollback();
            }
            // Any failure rolls back an active transaction and restores the captured points. It is
            // then rethrown as RGeneralException for OnOkCommand to show.
            RestorePayOutPoint(originalPoint, originalAddress, originalSupposedPoint);
            throw new RGeneralException(Error.ErrorCollection);
          }
          catch(Exception Error)
          {
            if (Connection.IsTransactionActive)
            {
              Connection.Rollback();
            }
            RestorePayOutPoint(originalPoint, originalAddress, originalSupposedPoint);
            throw new RGeneralException(Error.ToString());          
          }
        }
      }
    }

    private void RestorePayOutPoint(RPointOfService originalPoint, RAddress originalAddress, RPointOfService originalSupposedPoint)
    {
      // If no original point was captured, nothing is restored.
      if (originalPoint == null)
        return;
      PointOfService.ProviderAddress = originalAddress;
      Remittance.Recipient.PointOfService = originalPoint;
      Remittance.SupposedDischargePointOfService = originalSupposedPoint;
    }

    /// <summary>
    /// Проверка возможности закрыть модель по ОК
    /// </summary>
    /// <returns></returns>
    protected override bool OnCanOkCommand()
    {
      // OK is enabled once a remittance has been found.
      return Remittance != null;
    }

    /// <summary>
    /// Нажатие кнопки ОК
    /// </summary>
    protected override void OnOkCommand()
    {
      bool bOperationPerformed = false;

      try
      {
        Validate();
        CreateRemmitance();
        bOperationPerformed = true;
      }
      catch (RGeneralException E)
      {
        ShowErrors(E.ErrorCollection);
      }

      if (bOperationPerformed)
      {
        // The base OK runs only when validation and saving both succeed; otherwise only the errors
        // are shown.
        base.OnOkCommand();
      }
    }
  }
}
