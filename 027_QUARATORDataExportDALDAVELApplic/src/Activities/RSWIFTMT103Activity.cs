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
  /// Активность "Создать новое сообщение MT103."
  /// </summary>
  public class RSWIFTMT103Activity : RBasePhaseActivity
  {
      #region Методы

      /// <summary>
      /// Конструктор
      /// </summary>
      public RSWIFTMT103Activity(IScriptState scriptState)
          : base(scriptState)
      {
      }

      /// <summary>
      /// Метод должен возвращать представление типа IView, 
      /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
      /// </summary>
      protected override IView OnGetView()
      {
          // The view binds to the view model returned by OnGetViewModel.
          return new RSWIFTMT103View();
      }

      /// <summary>
      /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
      /// </summary>
      protected override IViewModel OnGetViewModel()
      {
          // Passes this activity so the view model can read MessageID and WorkMode (0 creates, 1
          // edits).
          return new RSWIFTMT103ViewModel(this);
      } 
  #endregion

    #region Общие свойства

    /// <summary>
    /// Идентификатор сообщения
    /// </summary>
    public Core.NumberWrapper MessageID { get; set; }

    /// <summary>
    /// Режим работы: 
    /// 0 - создание; 
    /// 1 - редактирование.
    /// </summary>
    public Core.NumberWrapper WorkMode { get; set; }
    #endregion
  }
}
