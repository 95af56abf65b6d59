using System;
using System.Windows;
using System.Security.Cryptography;
using QUARATOR.Utility.Security;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Core.ObjectModel;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;

namespace QUARATOR.Activity.OperationEngine
{
  /// <summary>
  /// Монитор операции
  /// </summary>
  class OperationMonitorActivity : Activity.Core.RBasePhaseActivity
  {
    public OperationMonitorActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
      : base(scriptState)
    { }


    /// <summary>
    /// Идентификатор операции
    /// </summary>
    [Activity.Core.ActivityParameter(AlternativeName = "ИдентификаторОперации")]
    public NumberWrapper OperationID { get; set; }


    /// <summary>
    /// Обработка события старта ассинхронного представления и модели.
    /// </summary>
    /// <param name="parameters">Параметры.</param>
    protected override void OnStarting(Activity.Core.IActivityParameters parameters)
    {
      // Null wrapper, a wrapped null and zero are all rejected as a missing operation identifier.
      if ((this.OperationID == null) || (((QUARATOR.Core.DataTypeWrapper)this.OperationID).IsNull) || (this.OperationID.Value == (Decimal)0))
      {
        //Если переданы не все параметры для запуска - прерываем выполнение.
        base.ScriptState.ErrorCollection.Add(new Common.RError("ERROR_PARAMS", "ИдентификаторОперации"));
        base.Terminate();
      }

      // Subscribes to operation events before the base start sequence runs.
      base.RegisterOperationEventSubscriber();

      base.OnStarting(parameters);
    }

    /// <summary>
    /// Создаёт экземпляр представления.
    /// </summary>
    /// <returns></returns>
    protected override QUARATOR.View.Core.IView OnGetView()
    {
      return new View.OperationEngine.OperationMonitorView();
    }

    /// <summary>
    /// Создаёт экземпляр модели представления.
    /// </summary>
    /// <returns>Экземпляр модели представления.</returns>
    protected override IViewModel OnGetViewModel()
    {
      // Relies on the check in OnStarting. The decimal identifier is then cast to long, dropping
      // any fractional part.
      decimal idTask = this.OperationID.Value.Value;
      return new ViewModel.OperationEngine.ROperationMonitorViewModel(
        this, (long)idTask
        );
    }
  }
}
