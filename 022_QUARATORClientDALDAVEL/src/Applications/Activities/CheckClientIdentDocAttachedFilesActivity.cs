using System.Collections.Generic;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Checking screen for a client's scanned documents; it always runs in ServiceClient mode,
  /// whatever mode the script passes.
  /// </summary>
  public class CheckClientIdentDocAttachedFilesActivity : BaseClientIdentDocAttachedFilesActivity
  {
    /// <summary>
    /// Конструктор класса.
    /// </summary>
    /// <param name="scriptState">IScriptState.</param>
    public CheckClientIdentDocAttachedFilesActivity(IScriptState scriptState) : base(scriptState) { }

    /// <summary>
    /// Результат сверки.
    /// </summary>
    [ActivityParameter(AlternativeName = "РезультатСверки")]
    public NumberWrapper PhaseResult { get; set; }

    /// <summary>
    /// Прерывать фазу в случае не сверенных обязательных проверок.
    /// </summary>
    [ActivityParameter(AlternativeName = "ПрерыватьЕслиОшибка")]
    public BoolWrapper InterruptOnError { get; set; }

    /// <summary>
    /// Операция по редактированию списка изображений удостоверяющих личность клиента и их статуса.
    /// </summary>
    [ActivityParameter(AlternativeName = "ОперацияПоРедактированиюСпискаИзображенийДУЛ")]
    public NumberWrapper EditImagesTypicalOperation { get; set; }

    /// <summary>
    /// Тип документа предъявленного при проведении операции.
    /// </summary>
    [ActivityParameter(AlternativeName = "ПредъявленныйТипДокумента")]
    public NumberWrapper ProducedDocumentTypeID { get; set; }

    /// <summary>
    /// Метод представления.
    /// </summary>
    /// <returns>QUARATOR.View.Core.IView.</returns>
    protected override View.Core.IView OnGetView()
    {
      return new ClientIdentDocAttachedFilesView();
    }

    /// <summary>
    /// Метод формирования.
    /// </summary>
    /// <returns>IViewModel.</returns>
    protected override IViewModel OnGetViewModel()
    {
      return new ClientIdentDocAttachedFilesViewModel(this);
    }

    protected override void OnStarting(IActivityParameters activityParameters)
    {
      // The mode is fixed here rather than taken from a parameter, so this activity always checks
      // and never just views.
      WorkMode = ImageFilesWorkModes.ServiceClient;
      // WorkMode must be set before the base start runs.
      base.OnStarting(activityParameters);
    }
  }

  /// <summary>
  /// Активность результата проверки документов клиента.
  /// </summary>
  public class ResultCheckClientIdentDocAttachedFilesActivity : RBaseEditableVisualActivity
  {
    /// <summary>
    /// Метод представления.
    /// </summary>
    /// <returns>QUARATOR.View.Core.IView.</returns>
    protected override View.Core.IView OnGetView()
    {
      // Result screen shown after checking; it takes its data from the Documents and
      // SelectedDocument properties, not from script parameters.
      return new ResultCheckClientIdentDocAttachedFilesView();
    }

    /// <summary>
    /// Метод формирования.
    /// </summary>
    /// <returns>IViewModel.</returns>
    protected override IViewModel OnGetViewModel()
    {
      // Documents and SelectedDocument must be filled by the caller before the view model is
      // built; they are passed as they stand.
      return new ResultCheckClientIdentDocAttachedFilesViewModel(this, Documents, SelectedDocument);
    }

    /// <summary>
    /// Документы клиента.
    /// </summary>
    public System.Collections.Generic.List<QUARATOR.Business.Client.RClientIdentDoc> Documents { get; set; }

    /// <summary>
    /// Выбранный документ клиента.
    /// </summary>
    public QUARATOR.Business.Client.RClientIdentDoc SelectedDocument { get; set; }
  }
}
