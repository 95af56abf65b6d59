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
  /// Активность для работы с приоритетами типов документов УДЛ
  /// </summary>
  public class ClientIdentDocTypesPriorityActivity : RBasePhaseActivity
  {

        #region Конструкторы
    /// <summary>
    /// Конструктор класса. Конструктор совместим со скриптом и фазами банковских операций.
    /// </summary>
    /// <param name="scriptState">Состояние выполнения операции.</param>
    public ClientIdentDocTypesPriorityActivity(IScriptState scriptState)
      : base(scriptState)
    { }
    #endregion

        #region Методы RBaseActivity

    /// <summary>
    /// Наименование метода формирования модели.
    /// </summary>
    protected override IViewModel OnGetViewModel()
    {
        // The view model takes no parameters from the script besides the activity itself.
        return new ClientIdentDocTypesPriorityViewModel(this);
    }

    /// <summary>
    /// Наименование метода отображения.
    /// </summary>
    protected override IView OnGetView()
    {
        // View for ordering identity document types by priority.
        return new ClientIdentDocTypesPriorityView();
    }

    /// <summary>
    /// Метод инициализации активности. 
    /// Вызывается однократно при запуске активности до метода Execute.
    /// </summary>
    /// <param name="activityParameters">Параметры активности.</param>
    protected override void OnStarting(IActivityParameters activityParameters)
    {
        // Takes no parameters of its own and adds no defaults before the base start.
        base.OnStarting(activityParameters);
    }
    #endregion
  }
}
