using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.CardFile.DALDAVEL.CurrencyCardIssueOrder.ViewModels;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
  /// <summary>
  /// Класс модели представления для создания обезличенных карт
  /// </summary>
  internal class NonpersonalCardCreateViewModel : RBaseEditablePhaseViewModel
  {
    #region Поля

    /// <summary>
    /// Максимальное число карт в рамках операции
    /// </summary>
    private decimal? maxCardCount = null;

    /// <summary>
    /// Параметр интервала в месяцах, отнимаемых от текущей даты при выпуске сроком от выпуска
    /// </summary>
    private int? intervalMonthBeforeStartDate = null;

    /// <summary>
    ///  Правило формирования наименования организации для эмбоссинга
    /// </summary>
    private ClientOrganizationEmbossingNameRules cMENRule;

    /// <summary>
    /// Список диапазонов номеров карт
    /// </summary>
    private List<ICardRange> cardBinRanges;

    /// <summary>
    /// Количество карт для выпуска
    /// </summary>
    private decimal? cardCount;   
    
    /// <summary>
    /// Диапазон номеров карт
    /// </summary>
    private ICardRange cardBinRange;

    /// <summary>
    /// Список дизайнов карт
    /// </summary>
    private RCardDisingCollection cardDesigns;

    /// <summary>
    /// Дизайн карт
    /// </summary>
    private ICardDising cardDesign;

    /// <summary>
    /// Дата начала действия создаваемых карт
    /// </summary>
    private DateTime? beginDate;

    /// <summary>
    /// Дата окончания действия создаваемых карт
    /// </summary>
    private DateTime? endDate;

    /// <summary>
    /// Список доступных валют
    /// </summary>
    private List<ICurrency> currencies;

    /// <summary>
    /// Выбранная валюта карт
    /// </summary>
    private ICurrency currency;

    /// <summary>
    /// Наименование карты
    /// </summary>
    private string embossingName;

    /// <summary>
    /// Параметры вызова справочника
    /// </summary>
    private RNamedNullableValueListBase departmentListOperationParameters;

    /// <summary>
    /// Подразделение для выпуска обезличенных карт
    /// </summary>
    private IDepartment creationDepartment;

    /// <summary>
    /// Список центров персонализации
    /// </summary>
    private List<IExternalSystem> personalizationCenters;

    /// <summary>
    /// Выбранный центр персонализации
    /// </summary>
    private IExternalSystem personalizationCenter;

    /// <summary>
    /// Центр персонализации по умолчанию
    /// </summary>
    private RExternalSystem defaultPersonalizationCenter;

    /// <summary>
    /// Текущее подразделение доставки обезличенных карт 
    /// </summary>
    private IDepartment distributionDepartment;

    /// <summary>
    /// Список подразделений доставки, получаемый по отчёту
    /// </summary>
    private RDepartmentListByReportHelper distributionDepartmentByReport;

    /// <summary>
    /// Признак "Без ПИН-конверта"
    /// </summary>
    private bool isDoNotUseEnvelopePIN = false;
    
    /// <summary>
    /// Предустановленный диапазоном параметр "Без ПИН-конверта"
    /// </summary>
    private bool? presetDoNotUseEnvelopePIN = null;

    /// <summary>
    /// Признак обязательного заполнения валюты
    /// </summary>
    private bool currencyIsMandatory;

    /// <summary>
    /// Признак "Показывать параметр "Без ПИН-конверта" по умолчанию для данного диапазона"
    /// </summary>
    private bool doNotUseEnvelopePINOnCardRange = false;

    #endregion

    #region Свойства

    /// <summary>
    /// Признак "Без ПИН-конверта"
    /// </summary>
    public bool IsDoNotUseEnvelopePIN
    {
      get
      {
        return isDoNotUseEnvelopePIN;
      }
      set
      {
        isDoNotUseEnvelopePIN = value;
        RaisePropertyChanged(() => IsDoNotUseEnvelopePIN);
      }
    }

    /// <summary>
    /// Показывать параметр "Без ПИН-конверта" по умолчанию для данного диапазона
    /// </summary>
    public bool DoNotUseEnvelopePINOnCardRange
    {
      get
      {
        return doNotUseEnvelopePINOnCardRange;
      }
      set
      {
        doNotUseEnvelopePINOnCardRange = value;
        RaisePropertyChanged(() => DoNotUseEnvelopePINOnCardRange);        
      }
    }

    /// <summary>
    /// Предустановленный диапазоном параметр "Без ПИН-конверта"
    /// </summary>
    public bool? PresetDoNotUseEnvelopePIN
    {
      get
      {
        return presetDoNotUseEnvelopePIN;
      }
      set 
      { 
        presetDoNotUseEnvelopePIN = value;
        RaisePropertyChanged(() => PresetDoNotUseEnvelopePIN);        
      }
    }

    /// <summary>
    /// Максимальное число карт в рамках операции
    /// </summary>
    public decimal? MaxCardCount
    {
      get { return maxCardCount; }
      set
      {
        maxCardCount = value;
        RaisePropertyChanged(() => MaxCardCount);        
      }
    }

    /// <summary>
    /// Параметр интервала в месяцах, отнимаемых от текущей даты при выпуске сроком от выпуска
    /// </summary>
    public int? IntervalMonthBeforeStartDate
    {
      get { return intervalMonthBeforeStartDate; }
      set
      {
        intervalMonthBeforeStartDate = value;
        RaisePropertyChanged(() => IntervalMonthBeforeStartDate);
      }
    }

    /// <summary>
    /// Правило формирования наименования организации для эмбоссинга
    /// </summary>
    public ClientOrganizationEmbossingNameRules CMENRule
    {
      get { return cMENRule; }
      set
      { 
        cMENRule = value;
        RaisePropertyChanged(() => CMENRule);        
      }
    }

    /// <summary>
    /// Список диапазонов номеров карт
    /// </summary>
    public List<ICardRange> CardBinRanges
    {
      get
      {
        if (cardBinRanges == null)
        {
          cardBinRanges = RCardDataRangeCollectionPull.GetCardRangesForDepartmentID(ScriptState.OWID)
            .Where(p => p.IsPreparedCardRange && !p.IsBlockRange).ToList();
        }
        return cardBinRanges;
      }
    }

    /// <summary>
    /// Количество карт для выпуска
    /// </summary>
    public decimal? CardCount
    {
      get
      {
        return cardCount;
      }
      set
      {
        cardCount = value;
        RaisePropertyChanged(() => CardCount);
        CheckParam();
      }
    }

    /// <summary>
    /// Диапазон номеров карт
    /// </summary>
    public ICardRange CardBinRange
    {
      get
      {
        return cardBinRange;
      }
      set
      {
        cardBinRange = value;

        RaisePropertyChanged(() => CardBinRange);

        // The order matters: each dependent list is dropped and re-announced so the bound view
        // re-reads it from the new range, and re-reading also re-selects the previous item by ID
        // or falls back to the empty or default entry.
        cardDesigns = null;
        RaisePropertyChanged(() => CardDesigns);

        // The end date is recomputed from the new range and the current begin date before
        // validation runs, so CheckParam sees the fresh pair.
        CalculateEndDate();

        currencies = null;
        RaisePropertyChanged(() => Currencies);

        personalizationCenters = null;
        RaisePropertyChanged(() => PersonalizationCenters);

        // The range's own PIN-envelope flag overrides the current choice only when the activity
        // asks to follow the range, or when no preset value came from the activity; otherwise the
        // preset set in the constructor is kept.
        if (DoNotUseEnvelopePINOnCardRange || !PresetDoNotUseEnvelopePIN.HasValue)
        {
          // This dereferences cardBinRange without a null check, so assigning null to CardBinRange
          // throws here, after the dependent lists have already been reset.
          IsDoNotUseEnvelopePIN = cardBinRange.NotUseEnvelopePIN;
        }

        CheckParam();
      }
    }

    /// <summary>
    /// Список дизайнов карт
    /// </summary>
    public RCardDisingCollection CardDesigns
    {
      get
      {
        // The ID of the current design is captured before the list can be reloaded, so the same
        // design is picked again from the new list, or cleared if the new range has no design with
        // that ID.
        var designID = CardDesign == null ? (decimal?)null : CardDesign.ID;
        if (cardDesigns == null && CardBinRange != null)
        {
          cardDesigns = RCardDesignCollectionPull
            .GetActualDesigns(RCardDesignCollectionPull.GetCardDesignsForPreparedBinRange(CardBinRange));
        }

        if (designID != null)
        {
          // The getter sets CardDesign on every read, which raises PropertyChanged and runs
          // CheckParam each time the view reads the list; with no range and a remembered design,
          // cardDesigns is null here and this throws.
          CardDesign = cardDesigns.getDisgn((int)designID);
        }
        else
        {
          CardDesign = null;
        }

        return cardDesigns;
      }
    }

    /// <summary>
    /// Дизайн карт
    /// </summary>
    public ICardDising CardDesign
    {
      get
      {
        return cardDesign;
      }
      set
      {
        cardDesign = value;
        RaisePropertyChanged(() => CardDesign);
        CheckParam();
      }
    }

    /// <summary>
    /// Дата начала действия создаваемых карт
    /// </summary>
    public DateTime? BeginDate
    {
      get
      {
        return beginDate;
      }
      set
      {
        if (value.HasValue)
        {
          var dt = value.Value;
          // Stored dates are always normalized: BeginDate is snapped to the first day of its
          // month, so 17.03.2024 becomes 01.03.2024, and the limit check in CheckParam compares
          // against a month start too.
          beginDate = new DateTime(dt.Year, dt.Month, 1);          
        }
        else
          beginDate = null;
        
        RaisePropertyChanged(() => BeginDate);

        CalculateEndDate();

        CheckParam();
      }
    }

    /// <summary>
    /// Дата окончания действия создаваемых карт
    /// </summary>
    public DateTime? EndDate
    {
      get
      {
        return endDate;
      }
      set
      {
        if (value.HasValue)
        {
          var dt = value.Value;
          // EndDate is snapped to the last day of its month via DaysInMonth, so 10.02.2024 becomes
          // 29.02.2024 and 10.02.2025 becomes 28.02.2025.
          endDate = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month));
        }
        else
          endDate = (DateTime?)null;

        RaisePropertyChanged(() => EndDate);
        
        CheckParam();
      }
    }

    /// <summary>
    /// Список доступных валют
    /// </summary>
    public List<ICurrency> Currencies
    {
      get
      {
        if (currencies == null)
        {
          // The current currency's ID is remembered so it can be re-selected after the list is
          // rebuilt for another range.
          decimal? currentID = Currency == null ? (decimal?)null : Currency.ID;

          if (CardBinRange != null)
            currencies = new List<ICurrency>(((RCardRange)CardBinRange).PreparedCardAvailableCurrencies);
          else
            currencies = new List<ICurrency>();

          // An empty currency is always placed first, so "no currency" stays selectable; with a
          // mandatory currency, CheckParam treats this entry (ID 0) as missing.
          currencies.Insert(0, RCurrency.Empty);

          // If the previous currency is not offered by the new range, the selection falls back to
          // the empty entry; assigning Currency also regenerates the embossing name.
          Currency = currencies.Where(c => c.ID == currentID).FirstOrDefault();
          if (Currency == null)
          {
            Currency = RCurrency.Empty;
          }
        }
        return currencies;
      }
    }

    /// <summary>
    /// Выбранная валюта карт
    /// </summary>
    public ICurrency Currency
    {
      get
      {
        return currency;
      }
      set
      {
        currency = value;
        RaisePropertyChanged(() => Currency);
        CheckParam();
        GenerateEmbossingName();
      }
    }

    /// <summary>
    /// Наименование карты
    /// </summary>
    public string EmbossingName
    {
      get 
      {
        // An empty value is normalized to string.Empty, so the server always receives a non-null
        // name.
        if (string.IsNullOrEmpty(embossingName))
        {
          embossingName = string.Empty;
        }
        return embossingName; 
      }
      set 
      { 
        embossingName = value;
        RaisePropertyChanged(() => EmbossingName);        
      }
    }

    /// <summary>
    /// Типовая операция вызова справочника подразделений
    /// </summary>
    public ITypicalOperation TypicalOperationDepartmentList
    {
      get
      {
        return RTypicalOperation.GetOperation(TypicalOperationSystemName.DEPARTMENT_LIST);
      }
    }

    /// <summary>
    /// Параметры вызова справочника
    /// </summary>
    public RNamedNullableValueListBase DepartmentListOperationParameters
    {
      get
      {
        if (departmentListOperationParameters == null)
        {
          departmentListOperationParameters = new RNamedNullableValueList();
          // The directory is called with SelectObject set to 1 so it opens in selection mode.
          departmentListOperationParameters.Add(new RNamedNullableValue("SelectObject", new NumberWrapper(1)));
        }
        return departmentListOperationParameters;
      }
    }

    /// <summary>
    /// Подразделение создания обезличенных карт
    /// </summary>
    public IDepartment CreationDepartment
    {
      // Null is never returned; RDepartment.Empty stands in, so CheckParam and CreateCards test
      // the field for a missing department.
      get
      {
        if (creationDepartment != null)
        {
          return creationDepartment;
        }
        return RDepartment.Empty;
      }
      set
      {
        creationDepartment = value;
        RaisePropertyChanged(() => CreationDepartment);
        CheckParam();
      }
    }

    /// <summary>
    /// Список подразделений доставки
    /// </summary>
    public List<IDepartment> DistributionDepartmentList
    {
      get
      {
        return distributionDepartmentByReport.DepartmentList;
      }
    }

    /// <summary>
    /// Список всех подразделений доставки
    /// </summary>
    public List<IDepartment> DepartmentList
    {
      get
      {
        return distributionDepartmentByReport.AllDepartmentList;
      }
    }

    /// <summary>
    /// Подразделение доставки обезличенных карт 
    /// </summary>
    public IDepartment DistributionDepartment
    {
      get
      {
        if (distributionDepartment != null)
        {
          return distributionDepartment;
        }
        return RDepartment.Empty;
      }
      set
      {
        distributionDepartment = value;
        if (distributionDepartment != null)
        {
          // The department is replaced by the matching instance from the report's delivery list,
          // so the combo box sees reference-equal items; an ID missing from that list leaves the
          // field null, which the getter shows as RDepartment.Empty.
          distributionDepartment = DistributionDepartmentList.Where(p => p.ID == distributionDepartment.ID).FirstOrDefault();
        }
        RaisePropertyChanged(() => DistributionDepartment);
        CheckParam();
      }
    }

    /// <summary>
    /// Список центров персонализации
    /// </summary>
    public List<IExternalSystem> PersonalizationCenters
    {
      get
      {
        if (personalizationCenters == null)
        {
          // The current center's ID is kept so the selection survives a rebuild for a new range.
          decimal? curID = PersonalizationCenter == null ? (decimal?)null : PersonalizationCenter.ID;

          if (CardBinRange != null)
            personalizationCenters = new List<IExternalSystem>(CardBinRange.AdditionalCardPersonalizationCenters);
          else
            personalizationCenters = new List<IExternalSystem>();

          // The unsaved "default center" object always heads the list, and it is also the fallback
          // when the previous center is absent from the new range.
          personalizationCenters.Insert(0, DefaultPersonalizationCenter);
          if (curID != null)
            PersonalizationCenter = personalizationCenters.Where(p => p.ID == curID).FirstOrDefault();
          if (PersonalizationCenter == null)
          {
            PersonalizationCenter = DefaultPersonalizationCenter;
          }
        }
        return personalizationCenters;
      }
    }

    /// <summary>
    /// Выбранный центр персонализации
    /// </summary>
    public IExternalSystem PersonalizationCenter
    {
      get
      {
        return personalizationCenter;
      }
      set
      {
        personalizationCenter = value;
        RaisePropertyChanged(() => PersonalizationCenter);
      }
    }
    

    /// <summary>
    /// Центр персонализации по умолчанию
    /// </summary>
    public RExternalSystem DefaultPersonalizationCenter
    {
      get
      {
        // Created once and reused, so reference comparisons against the default entry in the list
        // keep working across rebuilds.
        if (defaultPersonalizationCenter == null)
        {
          defaultPersonalizationCenter = new RExternalSystem();
          defaultPersonalizationCenter.New = true;
          defaultPersonalizationCenter.Name = "<ЦП по умолчанию>";
        }
        return defaultPersonalizationCenter;
      }
    }

    /// <summary>
    /// Свойство для отбражения списка подразделений в выпадающем списке - в обратном порядке
    /// таким образом будут отображены в первую очередь допустимые подразделения
    /// </summary>
    public Dictionary<decimal, string> DistributionDepartmentNames
    {
      get
      {
        return distributionDepartmentByReport.DepartmentNames;
      }
    }

    #endregion

    #region Конструкторы

    /// <summary>
    /// Конструктор
    /// </summary>
    public NonpersonalCardCreateViewModel(IActivity activity)
      : base(activity)
    {      
      var act = activity as NonpersonalCardCreateActivity;
      // The activity parameters are read in this order: the PIN preset must be set before
      // DoNotUseEnvelopePINOnCardRange, because that flag then forces the preset to true, making
      // later range changes apply the range's own value.
      MaxCardCount = act.MaxCount.IsNull ? (decimal?)null : act.MaxCount.Value;
      IntervalMonthBeforeStartDate = act.IntervalMonthBeforeStartDate.IsNull ? (int?)null : (int)act.IntervalMonthBeforeStartDate.Value.Value;
      // A missing rule maps to 0; any stored number is cast to the enum without checking that it
      // is defined.
      CMENRule = act.CMENRule.IsNull ? 0 : (ClientOrganizationEmbossingNameRules)(int)act.CMENRule.Value.Value;

      string reportName = act.DistributionDepartmentReportName.IsNull ? string.Empty : act.DistributionDepartmentReportName.Value;
      string reportParameters = act.DistributionDepartmentReportParameters.IsNull ? string.Empty : act.DistributionDepartmentReportParameters.Value;
      distributionDepartmentByReport = new RDepartmentListByReportHelper(reportName, reportParameters);

      if (!act.MandatoryCurrency.IsNull)
      {
        // Only the value 1 makes the currency mandatory; any other value, or a missing one, leaves
        // it optional.
        currencyIsMandatory = act.MandatoryCurrency.Value.Value == 1;
      }

      PresetDoNotUseEnvelopePIN = act.DoNotUseEnvelopePIN.IsNull ? (bool?)null : act.DoNotUseEnvelopePIN.Value.Value;
      if (PresetDoNotUseEnvelopePIN.HasValue)
      {
        IsDoNotUseEnvelopePIN = PresetDoNotUseEnvelopePIN.Value;
      }

      DoNotUseEnvelopePINOnCardRange = act.DoNotUseEnvelopePINOnCardRange.IsNull ? false : act.DoNotUseEnvelopePINOnCardRange.Value.Value;
      if (DoNotUseEnvelopePINOnCardRange)
      {
        PresetDoNotUseEnvelopePIN = true;
      }
    }

    #endregion

    #region Методы

    /// <summary>
    /// Первоначальная инициализация модели представления
    /// </summary>
    protected override void OnInitialize()
    {
      // A single available range is preselected, which also fills designs, currencies, centers and
      // the end date.
      if (CardBinRanges.Count == 1)
      {
        CardBinRange = CardBinRanges[0];
      }

      // The begin date defaults to the database date, snapped by the setter to the start of the
      // current month.
      BeginDate = Common.REnvironment.Current.SystemPreferences.DBSysdate;
      Currency = RCurrency.Empty;

      try
      {
        // The delivery department report is forced to load now, so a report failure is shown once
        // and ends the activity before the form is used.
        var res = DistributionDepartmentList;
      }
      catch (RGeneralException exc)
      {
        ShowErrors(exc.ErrorCollection);
        ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
        Activity.Terminate();
      }
      catch (Exception exc)
      {
        IErrorCollection errors = new RGeneralException(exc.ToString()).ErrorCollection;
        ShowErrors(errors);
        ScriptState.ErrorCollection.AddRange(errors);
        Activity.Terminate();
      }

      CheckParam();

      base.OnInitialize();
    }

    #region выполнения кода сервера

    /// <summary>
    /// Процедура выполняемая на сервере при сохранении
    /// </summary>
    /// <param name="pConnection">Соединение с базой дыннх</param>
    private void SaveProcedure(IRSaveProvider pConnection)
    {
      RCreateNotPersCardsAdapter serverObj = new RCreateNotPersCardsAdapter(ScriptState,
        CardCount,
        CardBinRange,
        CardDesign,
        Currency,
        CreationDepartment,
        PersonalizationCenter,
        BeginDate,
        EndDate,
        EmbossingName,
        DistributionDepartment,
        IsDoNotUseEnvelopePIN);      
      serverObj.Execute(pConnection);
      if (!string.IsNullOrEmpty(serverObj.Error))
      {
        throw new RGeneralException(serverObj.Error, serverObj.ErrorParameters);
      }
    }

    /// <summary>
    /// Создание карт на сервере
    /// </summary>
    /// <returns>Признак успешности создания карт</returns>
    private bool CreateCards()
    {
      bool result = false;
      bool showWarningQ = false;
      try
      {
        using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
        {
          try
          {
            pConnection.BeginTransaction(ScriptState);
            
            // With NOPERS_CARD_OWID set to Forbidden, a missing creation department stops the save
            // inside the transaction; the Warning level is only shown by CheckParam.
            if (creationDepartment == null)
            {
              RFunctionalityErrorLevel level = RFunctionalityErrorLevelCollectionPull.Get(
                RFunctionalityTypes.OtherSettings, "NOPERS_CARD_OWID");
              if (level.ErrorLevel == RFunctionalityErrorLevels.Forbidden)
              {
                string errorText = level.GetErrorMessage("");
                throw new RGeneralException("#TEXT", errorText);
              }
            }

            SaveProcedure(pConnection);
            pConnection.Commit();
            result = true;
          }
          catch (RGeneralException exc)
          {
            // Both branches roll back and rethrow as RGeneralException, so the outer catch handles
            // one exception type.
            if (pConnection.IsTransactionActive)
            {
              pConnection.Rollback();
            }
            throw new RGeneralException(exc.ErrorCollection);
          }
          catch (Exception exc)
          {
            if (pConnection.IsTransactionActive)
            {
              pConnection.Rollback();
            }
            throw new RGeneralException(exc.ToString());
          }
        }
      }
      catch (RGeneralException exc)
      {
        // A true result from ShowErrors is treated as the operator agreeing to continue despite
        // warnings, which triggers a second save attempt in a new transaction.
        showWarningQ = ShowErrors(exc.ErrorCollection);
      }
      if (!result)
      {        
        if (showWarningQ)
        {
          using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
          {
            try
            {
              pConnection.BeginTransaction(ScriptState);
              SaveProcedure(pConnection);
              pConnection.Commit();
              result = true;
            }
            catch (RGeneralException exc)
            {
              // On the retry, an exception holding only warnings is ignored and the transaction is
              // still committed; any error rolls back and propagates to OnOkCommand.
              if (!exc.ErrorCollection.ContainsOnlyWarnings)
              {
                if (pConnection.IsTransactionActive)
                {
                  pConnection.Rollback();
                }
                throw new RGeneralException(exc.ErrorCollection);
              }
              pConnection.Commit();
              result = true;
            }
            catch (Exception exc)
            {
              if (pConnection.IsTransactionActive)
              {
                pConnection.Rollback();
              }
              throw new RGeneralException(exc.ToString());
            }
          }
        }
        else
        {
          result = false;
        }
      }

      return result;
    }

    #endregion

    /// <summary>
    /// При нажатии на кнопку ОК
    /// </summary>
    protected override void OnOkCommand()
    {     
      bool isOk = false;
      try
      {
        isOk = CreateCards();
      }
      catch (RGeneralException exc)
      {
        ShowErrors(exc.ErrorCollection);
      }
      if (isOk)
      {
        // The base OK handling runs only after the cards were created, so a failed save keeps the
        // form open.
        base.OnOkCommand();
      }
    }

    /// <summary>
    /// При закрытии - ошибка "отменено пользователем"
    /// </summary>
    protected override void OnCloseCommand()
    {
      // Earlier errors are replaced with a single USER_CANCEL entry so the caller can tell a
      // cancel apart from a failure.
      ScriptState.ErrorCollection.Clear();
      ScriptState.AddError("USER_CANCEL", "");

      base.OnCloseCommand();
    }

    /// <summary>
    /// Проверка введённых параметров
    /// </summary>
    private void CheckParam()
    {
      // Validation is rebuilt from scratch on every change, so each field's errors always reflect
      // the current state.
      ClearErrors();
      if (!CardCount.HasValue || CardCount.Value <= 0)
      {
        AddError("CardCount", "Неверно задано количество карт");
      }
      else if (MaxCardCount.HasValue && MaxCardCount.Value > 0)
      {
        if (CardCount.HasValue && MaxCardCount.HasValue && CardCount.Value > MaxCardCount.Value)
        {
          AddError("CardCount", "Превышено разрешенное количество карт для выпуска в рамках операции (" + ((int)MaxCardCount.Value).ToString() + ")");
        }
      }
      if (CardBinRange == null)
      {
        AddError("CardBinRange", "Не задан диапазон номеров карт");
      }
      if (CardDesign == null)
      {
        AddError("CardDesign", "Не задан дизайн карт");
      }

      if (!BeginDate.HasValue)
      {
        AddError("BeginDate", "Не задана дата начала действия карт");
      }
      else
      {
        if (IntervalMonthBeforeStartDate.HasValue && IntervalMonthBeforeStartDate >=0)
        {
          DateTime limitMinimumBeginDate = Common.REnvironment.Current.SystemPreferences.DBSysdate;
          // The earliest allowed begin date is the first of the current month minus the interval:
          // on 15.05.2024 with an interval of 2 it is 01.03.2024. An interval of 0 allows only the
          // current month or later.
          limitMinimumBeginDate = new DateTime(limitMinimumBeginDate.Year, limitMinimumBeginDate.Month, 1).AddMonths(-IntervalMonthBeforeStartDate.Value);
          if (BeginDate < limitMinimumBeginDate)
          {
            AddError("BeginDate", "Дата начала действия не может быть меньше " + limitMinimumBeginDate.ToString("dd.MM.yyyy"));
          }
        }
      }
      if (!EndDate.HasValue)
      {
        AddError("EndDate", "Не задана дата окончания действия карт");
      }
      else if (BeginDate.HasValue && EndDate.HasValue && BeginDate > EndDate)
      {
        AddError("EndDate", "Дата окончания действия меньше даты начала действия");
      }
      // At the Warning level a missing creation department is shown as a field error without
      // blocking the save; Forbidden is enforced in CreateCards.
      if (creationDepartment == null)
      {
        // определение уровня вывода сообщения о необходимости указания стоков
        RFunctionalityErrorLevel level = RFunctionalityErrorLevelCollectionPull.Get(
          RFunctionalityTypes.OtherSettings, "NOPERS_CARD_OWID");
        if (level.ErrorLevel == RFunctionalityErrorLevels.Warning)
        {
          string warningText = level.GetErrorMessage("");       
          AddError("CreationDepartment", warningText);
        }
      }
      if (currencyIsMandatory)
      {
        if (Currency == null || Currency.ID == 0)
        {
          AddError("Currency", "Не указана валюта карт");
        }
      }
      
    }

    /// <summary>
    /// Метод автоматически генерирует наименование продукта
    /// </summary>
    private void GenerateEmbossingName()
    {
      // Only the ShortCurrencyName rule fills the embossing name; with any other rule, the name
      // the operator typed is left untouched.
      if (CMENRule == ClientOrganizationEmbossingNameRules.ShortCurrencyName)
      {
        EmbossingName = currency != null && currency.ID != 0 ? currency.ShortName : String.Empty;
      }
    }

    /// <summary>
    /// Метод вычисляет дату окончания действия карты в соответствии с признаком "выпуск 
    /// сроком от выпуска" и датой начала действия карты
    /// </summary>
    private void CalculateEndDate()
    {
      // Nothing is recomputed until both a begin date and a range are set; the cast again assumes
      // an RCardRange, and the result goes through the EndDate setter, so it is snapped to month
      // end.
      if (BeginDate != null && cardBinRange != null)
      {
        EndDate = (cardBinRange as RCardRange).GetCardDateOfExpiry(null, BeginDate.Value);
      }      
    }

    #endregion
  }
}
