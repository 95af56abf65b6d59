using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Активность для разработанного ввода с помощью нумерпада.
  /// </summary>
  public class NumPadActivity : RBasePhaseActivity
  {
    #region Конструкторы

    /// <summary>
    /// Конструктор класса. Конструктор совместим со скриптом и фазами банковских операций.
    /// </summary>
    /// <param name="scriptState">Состояние выполнения.</param>
    public NumPadActivity(IScriptState scriptState) : base(scriptState) { }

    #endregion

    #region Методы RBaseActivity

    /// <summary>
    /// Метод представления активности.
    /// </summary>
    /// <returns>Представление.</returns>
    protected override View.Core.IView OnGetView()
    {
      return new NumPadView();
    }

    /// <summary>
    /// Метод модели представления активности.
    /// </summary>
    /// <returns>Модель представления.</returns>
    protected override ViewModel.Core.IViewModel OnGetViewModel()
    {
      // The view model writes the entered text to ResultValue.
      return new NumPadViewModel(this);
    }

    /// <summary>
    /// Метод инициализации активности.
    /// </summary>
    /// <param name="activityParameters">Параметры активности.</param>
    protected override void OnStarting(IActivityParameters activityParameters)
    {
      // A missing hide flag means the entered value is shown; it is set to false before the base
      // start.
      if (HideValue.IsNull)
        HideValue.Value = false;

      // Runs after the default so the view model always reads a non-null flag.
      base.OnStarting(activityParameters);
    }

    #endregion

    #region Параметры активности

    /// <summary>
    /// Входящий параметр активности. Результат ввода с нумпада.
    /// </summary>
    [ActivityParameter(AlternativeName = "РезультатВвода")]
    public StringWrapper ResultValue { get; set; }

    /// <summary>
    /// Скрывать результат ввода с нумпада.
    /// </summary>
    [ActivityParameter(AlternativeName = "СкрыватьРезультатВвода")]
    public BoolWrapper HideValue { get; set; }

    #endregion

  }
}
