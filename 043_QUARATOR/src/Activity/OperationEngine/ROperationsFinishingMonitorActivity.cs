using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.OperationEngine;

namespace QUARATOR.Activity.OperationEngine
{
  /// <summary>
  /// Абстрактный класс монитора выполнения операции.
  /// </summary>
  public abstract class ROperationsFinishingMonitorActivity : RBasePhaseActivity
  {
    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="scriptState">Состояние выполнения сценария.</param>
    public ROperationsFinishingMonitorActivity(IScriptState scriptState)
      : base(scriptState)
    {}

    /// <summary>
    /// Получение визуального представления для этапа.
    /// </summary>
    /// <returns>Визуальный элемент.</returns>
    protected override IView OnGetView()
    {
      // Every monitor stage shows the same child operation view.
      return new RunChildOperationView();
    }

    /// <summary>
    /// Subscriber is registered before base start so events raised during start are not lost.
    /// </summary>
    protected override void OnStarting(IActivityParameters parameters)
    {
      //Зарегистрировать получателя событий 
      RegisterOperationEventSubscriber();

      base.OnStarting(parameters);
    }
  }
}
