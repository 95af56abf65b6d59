using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.ViewModel.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.User.Shell;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Базовый класс для активности формирования и поиска списков клиентов.
  /// Класс наследует DataGridActivity с определенными для поиска клиентов атрибутами отчета
  /// </summary>
  public class ClientListActivityBase : DataGridActivity
  {
    #region Конструкторы
    /// <summary>
    /// Конструктор класса ClientListActivityBase
    /// </summary>
    /// <param name="scriptState">IScriptState</param>
    public ClientListActivityBase(IScriptState scriptState)
      : base(scriptState)
    {
      // Default mode 0 for plain client lists; ClientSelectListActivity overrides it with 1 in its
      // constructor.
      WorkingModeProperty = new NumberWrapper(0);
    }
    #endregion

    #region Параметры активности
    /// <summary>
    /// Режим работы активности
    /// </summary>
    [ActivityParameter(AlternativeName = "РежимРаботы")]
    protected NumberWrapper WorkingModeProperty { get; set; }
    /// <summary>
    /// Режим работы активности из параметров запуска.
    /// </summary>
    public ClientListWorkingMode WorkingMode
    {
      get
      {
        // A null mode is read as 0, so WorkingMode never throws on an empty parameter.
        return (ClientListWorkingMode)(WorkingModeProperty.Value.HasValue ? WorkingModeProperty.Value.Value : 0m);
      }
    }

    /// <summary>
    /// Подразделение. В случае, если поиск клиентов можно вести только в рамках подразделения.
    /// </summary>
    [ActivityParameter(AlternativeName = "Подразделение")]
    protected StringWrapper DepartmentProperty { get; set; }

    StringWrapper m_ClientTypeProperty = new StringWrapper();
    /// <summary>
    /// Тип клиентов клиента для поиска 
    /// </summary>
    [ActivityParameter(AlternativeName = "ТипКлиента")]
    protected StringWrapper ClientTypeProperty
    {
      get 
      {
        // Filled lazily from the operation parameter ТипКлиента on first read; if there is no such
        // parameter it becomes an empty string, not null.
        if (m_ClientTypeProperty.IsNull)
        {
          var parameter = ScriptState.BankOperation.Parameters.Find("ТипКлиента");
          // After this the wrapper is no longer null, so later reads skip the lookup.
          m_ClientTypeProperty.Value = parameter != null ? parameter.Value : string.Empty;
        }
        return m_ClientTypeProperty;
      }
      set
      {
        m_ClientTypeProperty = value;
      }
    }

    StringWrapper m_ClientIdProperty = new StringWrapper();
    /// <summary>
    /// ID Клиента [передается в форму полным поиском при запуске]
    /// </summary>
    [ActivityParameter(AlternativeName = "ИДКлиента")]
    protected StringWrapper ClientIdProperty {
      get
      {
        // Falls back to the hidden operation parameter "clientlist" when ИДКлиента was not passed.
        if (m_ClientIdProperty.IsNull)
        {
          var parameter = ScriptState.BankOperation.Parameters.Find("clientlist");
          // A missing "clientlist" gives an empty string, which OnStarting treats as "show the
          // filter".
          m_ClientIdProperty.Value = parameter != null ? parameter.Value : string.Empty;
        }

        return m_ClientIdProperty;
      }
      set 
      {
        m_ClientIdProperty = value;
      } 
    }
    #endregion

    #region Константные параметры
    /// <summary>
    /// Разделительный символ для передачи параметров отчета
    /// </summary>
    protected char[] m_ParameterTokens = new char[] { ',' };
    /// <summary>
    /// Список скрытых параметров отчета, доступных при запуске
    /// </summary>
    protected List<string> m_HiddenParamNames =
    new List<string> { "clientlist", "clientflag", "clientfamil", "clientname", "clientotch", "clientpnum", "clientdctp", "clientLfamil",
      "clientLname", "clientLotch", "clientSex", "autosearch", "autoload", "$$SERVICECAPTION$$"};
    /// <summary>
    /// Переданные параметры отчета
    /// </summary>
    protected Dictionary<string, string> m_ReportParams = new Dictionary<string, string>();
    #endregion

    #region Методы преобразования строк для отчета
    /// <summary>
    /// Convert special characters from Centura into TransAct related ones, if any.
    /// </summary>
    /// <param name="paramValue">Raw parameter value entered by user.</param>
    /// <param name="paramName">Current parameter name.</param>
    /// <returns>Coverted parameter value string.</returns>
    protected INamedValue ConvertCenturaSpecialChars(string paramValue, string paramName)
    {
      // A value marked with '~' has the marks removed and its name gets the "^R" suffix; "Ив~"
      // named Фамилия becomes "Ив" named "Фамилия^R".
      if (!string.IsNullOrEmpty(paramName))
      {
        string oldParamValue = paramValue;
        // paramValue must not be null here, or Replace throws; callers pass values read from
        // parameters.
        paramValue = paramValue.Replace("~", "");

        if (oldParamValue != paramValue)
        {
          paramName += "^R";
        }
      }

      // With an empty name the value is passed through unchanged, even if it holds '~'.
      return new NamedValue(paramValue, paramName);
    }
    #endregion

    #region Методы RBaseDataGridActivity
    /// <summary>
    /// ReportName is always reset to tblClientList; ClientSelectListActivity puts back a name
    /// passed in from outside after this call.
    /// </summary>
    protected override void OnStarting(IActivityParameters parameters)
    {
      ReportName = new StringWrapper { Value = "tblClientList" };
      // Считываем параметры начиная с имен скрытых параметров,доступных при запуске
      readReportParameters();
      // Получение Режима поиска для корректной передачи в отчет
      // Если передан параметр Autosearch = Y -  устанавливаем режим полного поиска
      if (m_ReportParams["autosearch"] == "Y")
      {
        // Mode 0 is full search at start; mode 1 opens the filter for manual entry.
        FilterBehavior = new NumberWrapper(0);
      }
      else
      {
        // Если передан параметр  ИДКлиента
        if (!ClientIdProperty.IsNull)
        {
          //Параметра ИДКлиента - пустой устанавливаем режим отображения фильтра уже сформированным списков
          if (string.IsNullOrWhiteSpace(ClientIdProperty.Value))
            FilterBehavior = new NumberWrapper(1);
            //Параметр ИДКлиента - содержит множественные значения. Устанавливаем режим - Ручная фильтрация
          else if (ClientIdProperty.Value.Contains('~') || ClientIdProperty.Value.Contains('!'))
            FilterBehavior = new NumberWrapper(1);
          // Фильтр может быть сформирован автоматически. Полный поиск.
          else
            FilterBehavior = new NumberWrapper(0);
        }
        //Либо отсутствие вообще параметра ИдКлиента - сразу отображем фильтр для заполнения
        else
          FilterBehavior = new NumberWrapper(1);
      }
      // Формируем строку параметров отчета
      setReportParameters();

      // Report name, filter mode and parameters are set before the base start uses them.
      base.OnStarting(parameters);
    }
    /// <summary>
    /// Считывает параметры, передающиеся при вызове активности.
    /// </summary>
    private void readReportParameters()
    {
      // Every hidden name gets an entry, empty if not passed, so lookups like
      // m_ReportParams["autosearch"] never throw KeyNotFoundException.
      foreach (var item in m_HiddenParamNames)
      {
        // Keys already read are kept, so a second start does not add duplicates.
        if (!m_ReportParams.ContainsKey(item))
        {
          var parameter = ScriptState.BankOperation.Parameters.Find(item);

          if (parameter != null)
            m_ReportParams.Add(item, parameter.Value);
          else
            m_ReportParams.Add(item, string.Empty);
        }
      }
    }
    /// <summary>
    /// Собирает коллекцию параметров отчета для генерации строки параметров
    /// </summary>
    /// <returns>Коллекция параметров отчета</returns>
    protected virtual List<INamedValue> getParametersCollection()
    {
      // Only non-blank hidden values are passed to the report, each under its report name.
      var result = new List<INamedValue>();

      // Проверка каждого из переданных параметров и заполнение строки параметров для отчета
      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientfamil"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientfamil"], "Фамилия"));

      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientname"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientname"], "Имя"));

      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientotch"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientotch"], "Отчество"));

      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientLfamil"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientLfamil"], "ФамилияЛат"));

      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientLname"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientLname"], "ИмяЛат"));

      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientLotch"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientLotch"], "ОтчествоЛат"));

      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientSex"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientSex"], "ПолКлиента"));

      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientpnum"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientpnum"], "НомерДокумента"));

      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientdctp"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientdctp"], "ТипДокумента"));

      if (!string.IsNullOrWhiteSpace(m_ReportParams["clientflag"]))
        result.Add(ConvertCenturaSpecialChars(m_ReportParams["clientflag"], "Резидентность"));

      // The department is added only when given, limiting the search to that department.
      if (!DepartmentProperty.IsNull)
        result.Add(new NamedValue(DepartmentProperty.GetValue().ToString(), "Подразделение"));

      // The mode always goes last in the base set, as a number: SelectClient-style mode 1 gives
      // "1".
      result.Add(new NamedValue(Convert.ToInt16(WorkingMode).ToString(), "РежимРаботы"));

      return result;
    }
    /// <summary>
    /// Функция формирования строки параметров для отчета
    /// </summary>
    private void setReportParameters()
    {
      // Процедура полной замены параметров строки параметров отчета
      ReportParameters = new StringWrapper(CydaLixReport.GetParameterString(getParametersCollection()));
    }
    #endregion
  }

  /// <summary>
  /// Активность формирования Списка клиентов
  /// </summary>
  public class ClientListActivity : ClientListActivityBase
  {
    #region Конструкторы
    /// <summary>
    /// Конструктор класса ClientListActivity
    /// </summary>
    /// <param name="scriptState">IScriptState</param>
    public ClientListActivity(IScriptState scriptState) : base(scriptState) {}
    #endregion

    #region Методы RBaseDataGridActivity

    /// <summary>
    /// Adds client type and client ID after the base set; ClientIdProperty is never null here
    /// because its getter fills it.
    /// </summary>
    protected override List<INamedValue> getParametersCollection()
    {
      // Получение базового набора параметров
      var result = base.getParametersCollection();

      // Проверка каждого из параметров и заполнение строки параметров для отчета
      if (!ClientTypeProperty.IsNull)
        result.Add(ConvertCenturaSpecialChars(ClientTypeProperty.Value, "ТипКлиента"));

      if (!ClientIdProperty.IsNull)
        result.Add(ConvertCenturaSpecialChars(ClientIdProperty.Value, "ИдКлиента"));

      return result;
    }
    /// <summary>
    /// Заполнение свойств для View модели списка клиентов
    /// </summary>
    /// <returns>Модель списка клиентов</returns>
    protected override IViewModel OnGetViewModel()
    {
      // Report and collection must be set before dataGridViewModel is created, since both are
      // passed to it.
      SetReportAndCollection();
      this.dataGridViewModel = new ClientListViewModel(this, SqlCollection, Report, WorkingMode);

      // The base method returns a view model built from the dataGridViewModel set above.
      return base.OnGetViewModel();
    }
    #endregion

  }

  /// <summary>
  /// Активность выбора клиента из Списка клиентов
  /// </summary>
  public class ClientSelectListActivity : ClientListActivityBase
  {
    #region Конструкторы
    /// <summary>
    /// Конструктор класса ClientSelectListActivity.
    /// </summary>
    /// <param name="scriptState">IScriptState</param>
    public ClientSelectListActivity(IScriptState scriptState) : base(scriptState) 
    { 
      // Turns on single-client selection and mode 1 before any parameters are read.
      SelectObject = new BoolWrapper(true); 
      WorkingModeProperty = new NumberWrapper(1);
    }
    #endregion

    #region Параметры активности
    /// <summary>
    /// Код клиента
    /// </summary>
    [ActivityParameter(AlternativeName = "КодКлиента")]
    protected NumberWrapper ClientCodeProperty { get; set; }
    /// <summary>
    /// Возращает или устанавливает Код выбранного клиента
    /// </summary>
    public decimal? ClientCode
    {
      get { return ClientCodeProperty.Value; }
      set { ClientCodeProperty.Value = value; }
    }

    #endregion

    #region Методы RBaseDataGridActivity

    protected override void OnStarting(IActivityParameters parameters)
    {
      // A report name passed in from outside is saved because the base start overwrites it with
      // tblClientList.
      var parameterValue = ReportName;

      base.OnStarting(parameters);

      // Puts the saved name back only if it is non-empty; otherwise tblClientList stays.
      if (!String.IsNullOrEmpty(parameterValue.Value))
      {
        ReportName = new StringWrapper()
        {
          Value = parameterValue.Value
        };
      }
    }

    protected override List<INamedValue> getParametersCollection()
    {
      // Получение базового набора параметров
      var result = base.getParametersCollection();

      // Проверка каждого из параметров и заполнение строки параметров для отчета
      if (!ClientTypeProperty.IsNull)
        result.Add(ConvertCenturaSpecialChars(ClientTypeProperty.Value, "ТипКлиента"));

      if (!ClientIdProperty.IsNull)
        result.Add(ConvertCenturaSpecialChars(ClientIdProperty.Value, "ИдКлиента"));

      return result;
    }
    /// <summary>
    /// Заполнение свойств для View модели списка клиентов
    /// </summary>
    /// <returns>Модель списка клиентов</returns>
    protected override IViewModel OnGetViewModel()
    {
      SetReportAndCollection();
      this.dataGridViewModel = new ClientListViewModel(this, SqlCollection, Report, WorkingMode);

      return base.OnGetViewModel();
    }

    /// <summary>
    /// The selected client's ID is copied to КодКлиента on close; it stays unchanged if the view
    /// model was never built.
    /// </summary>
    protected override void OnTerminating()
    {
      if (this.dataGridViewModel != null)
        ClientCode = dataGridViewModel.IdSelectedObject.Value;
      base.OnTerminating();
    }
    #endregion
  }

  /// <summary>
  /// Активность выбора клиента из Списка клиентов с сервиса (без зависимости от фаз)
  /// </summary>
  public class ClientSelectServiceActivity : ClientListActivityBase
  {
    #region Конструкторы
    /// <summary>
    /// Конструктор класса ClientSelectServiceActivity.
    /// </summary>
    /// <param name="scriptState">IScriptState</param>
    public ClientSelectServiceActivity(IScriptState scriptState) : base(scriptState) { SelectObject = new BoolWrapper(true); }
    #endregion

    #region Параметры активности
    /// <summary>
    /// Код клиента
    /// </summary>
    [ActivityParameter(AlternativeName = "КодКлиента")]
    protected NumberWrapper ClientCodeProperty { get; set; }
    /// <summary>
    /// Возращает или устанавливает Код выбранного клиента
    /// </summary>
    public decimal? ClientCode
    {
      get 
      {
        return ClientCodeProperty.Value;
      }
      set
      {
        ClientCodeProperty.Value = value;
      }
    }
    #endregion

    #region Методы RBaseDataGridActivity
    protected override IViewModel OnGetViewModel()
    {
      SetReportAndCollection();
      // Always in select mode, ignoring the РежимРаботы parameter.
      this.dataGridViewModel = new ClientListViewModel(this, SqlCollection, Report, ClientListWorkingMode.SelectClient);

      return base.OnGetViewModel();
    }

    /// <summary>
    /// Sends back the selected client's ID as КодКлиента when closing.
    /// </summary>
    protected override void OnTerminating()
    {
      if (this.dataGridViewModel != null)
      {
        ClientCode = dataGridViewModel.IdSelectedObject.Value;
      }
      base.OnTerminating();
    }

    protected override List<INamedValue> getParametersCollection()
    {
      // Получение базового набора параметров
      var result = base.getParametersCollection();

      // Проверка каждого из параметров и заполнение строки параметров для отчета
      if (!ClientTypeProperty.IsNull)
        result.Add(ConvertCenturaSpecialChars(ClientTypeProperty.Value, "ТипКлиента"));

      if (!ClientIdProperty.IsNull)
        result.Add(ConvertCenturaSpecialChars(ClientIdProperty.Value, "ИдКлиента"));

      return result;
    }

    /// <summary>
    /// The caption is set after the base start, because ViewModel must already exist.
    /// </summary>
    protected override void OnStarting(IActivityParameters parameters)
    {
      base.OnStarting(parameters);

      // The key is always there after readReportParameters, so the title is set even to an empty
      // string when no caption was passed.
      if (m_ReportParams.ContainsKey("$$SERVICECAPTION$$"))
        ViewModel.Title = m_ReportParams["$$SERVICECAPTION$$"];
    }
    #endregion
  }
}
