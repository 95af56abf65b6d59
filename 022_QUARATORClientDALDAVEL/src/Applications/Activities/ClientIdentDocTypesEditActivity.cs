using QUARATOR.Business.Client;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Client.DALDAVEL.Presentation;


namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Активность для обработки изменения/добавления Правил обработки документов УДЛ.
  /// </summary>
  public class ClientIdentDocTypesEditActivity : RBasePhaseActivity
  {
    #region Конструкторы

    /// <summary>
    /// Конструктор класса. Конструктор совместим со скриптом и фазами банковских операций.
    /// </summary>
    /// <param name="scriptState">Состояние выполнения операции.</param>
    public ClientIdentDocTypesEditActivity(IScriptState scriptState)
      : base(scriptState)
    { }
    #endregion

    /// <summary>
    /// Флаг - режим добавления/редактирования
    /// </summary>
    [ActivityParameter(AlternativeName = "РежимТолькоЧтение")]
    public BoolWrapper ReadOnlyMode { get; set; }

    /// <summary>
    /// ИД Оформления/копии типа документа
    /// </summary>
    [ActivityParameter(AlternativeName = "ИДТипа")]
    public NumberWrapper ClientIdentDocTypeID { get; set; }

    /// <summary>
    /// Наименование метода формирования модели.
    /// </summary>
    protected override IViewModel OnGetViewModel()
    {
      // The view model gets this activity and reads ReadOnlyMode and ClientIdentDocTypeID from it.
      return new ClientIdentDocTypesEditViewModel(this);
    }

    /// <summary>
    /// Наименование метода отображения.
    /// </summary>
    protected override IView OnGetView()
    {
      // View for adding or editing one identity document type rule.
      return new ClientIdentDocTypesEditView();
    }

    /// <summary>
    /// Метод инициализации активности. 
    /// Вызывается однократно при запуске активности до метода Execute.
    /// </summary>
    /// <param name="activityParameters">Параметры активности.</param>
    protected override void OnStarting(IActivityParameters activityParameters)
    {
      // A missing read-only flag means add/edit mode; it is set to false before the base start so
      // the view model never sees a null flag.
      if (ReadOnlyMode.IsNull)
        ReadOnlyMode.Value = false;


      // Runs after the default is applied so the base start already sees a filled flag.
      base.OnStarting(activityParameters);
    }
  }
}
