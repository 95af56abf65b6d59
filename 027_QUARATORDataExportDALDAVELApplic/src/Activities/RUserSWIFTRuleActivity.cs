using Common = QUARATOR.Common;
using QUARATOR.Activity;
using QUARATOR.Controls.RMessageBox;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
 

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Активность "Добавить правило устранения признаков сообщений SWIFT."
  /// </summary>
  public class RUserSWIFTRuleActivity : RBasePhaseActivity
  {
    /// <summary>
    /// The rule properties are supplied by the script; the view model reads them from this
    /// activity.
    /// </summary>
    public RUserSWIFTRuleActivity(IScriptState scriptState) : base(scriptState)
	{
	}


    #region Общие свойства

    /// <summary>
    /// Идентификатор правила
    /// </summary>
    public Core.NumberWrapper RuleID { get; set; }

    /// <summary>
    /// Идентификатор типа правила
    /// </summary>
    public Core.NumberWrapper RuleTypeID { get; set; }

    /// <summary>
    /// Режим работы: 1 - редактирование, 0 - просмотр
    /// </summary>
    public Core.NumberWrapper WorkMode { get; set; }


    #endregion

    #region Методы

    /// <summary>
    /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
    /// </summary>
    protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
    {
      // WorkMode 1 edits the rule and 0 only views it; the view model reads it from this activity.
      return new RUserSWIFTRuleViewModel(this);
    }



    /// <summary>
    /// Метод должен возвращать представление типа IView,
    /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
    /// </summary>
    protected override QUARATOR.View.Core.IView OnGetView()
    {
      // The view binds to the view model returned by OnGetViewModel.
      return new RUserSWIFTRuleView();
    }
    #endregion
  }
}
