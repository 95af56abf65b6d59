using Common = QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using Core = QUARATOR.Core;
using Activity = QUARATOR.Activity;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность "Просмотр содержимого файла"
    /// </summary>
    public class RExportImportFileViewerActivity : RBasePhaseActivity
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    public RExportImportFileViewerActivity(IScriptState scriptState) : base(scriptState)
        {
        }


    #region Общие свойства

    /// <summary>
    /// Идентификатор CLOB
    /// </summary>
    public Core.NumberWrapper ClobId { get; set; }

    /// <summary>
    /// Имя файла
    /// </summary>
    public Core.StringWrapper FileName { get; set; }
    
    #endregion

    #region Методы

    /// <summary>
    /// Метод должен возвращать представление типа IView, 
    /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
    /// </summary>
    protected override IView OnGetView()
    {
      // The view shows the text prepared by the view model returned from OnGetViewModel.
      return new RExportImportFileViewer();
    }

    /// <summary>
    /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
    /// </summary>
    protected override IViewModel OnGetViewModel()
    {
      // The view model reads ClobId and FileName from this activity; a missing ClobId becomes -1
      // and a missing FileName changes the window title.
      return new RExportImportFileViewerViewModel(this);
    } 
    #endregion
  }
}
