using Common = QUARATOR.Common;
using QUARATOR.Activity;
using QUARATOR.Controls.RMessageBox;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.XamlControls;
using Activity = QUARATOR.Activity;
 

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Активность "Утаивание сумм по счетам сверх лимитов ЦБ РФ."
  /// </summary>
  public class RObscureSumsAccountDocumentsActivity : QUARATOR.Activity.Core.RBasePhaseActivity
  {
   
    /// <summary>
    /// The activity has no state of its own beyond the account properties, which the view model
    /// reads.
    /// </summary>
    public RObscureSumsAccountDocumentsActivity(IScriptState scriptState) : base(scriptState)
	{
	}

    #region Общие свойства

    /// <summary>
    /// Счёт
    /// </summary>
    public Core.StringWrapper AccountNumber { get; set; }

    /// <summary>
    /// Идентификатор корреспондентского счёта
    /// </summary>
    public Core.NumberWrapper CorrespondentAccountID { get; set; }

    #endregion

    #region Методы

    /// <summary>
    /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
    /// </summary>
    protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
    {
      // Passes this activity so the view model can reach AccountNumber and CorrespondentAccountID.
      return new RObscureSumsAccountDocumentsViewModel(this);
    }

   

    /// <summary>
    /// Метод должен возвращать представление типа IView, 
    /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
    /// </summary>
    protected override QUARATOR.View.Core.IView OnGetView()
    {
      // The view binds to the view model returned by OnGetViewModel.
      return new RObscureSumsAccountDocumentsView();
    } 
    #endregion
  }
}
