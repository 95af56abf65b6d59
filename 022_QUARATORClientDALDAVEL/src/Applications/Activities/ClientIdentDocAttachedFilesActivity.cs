using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Business.Client;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Screen for viewing or editing a client's scanned identity documents, in the mode given by the
  /// РежимРаботы parameter.
  /// </summary>
  public class ClientIdentDocAttachedFilesActivity : BaseClientIdentDocAttachedFilesActivity
  {
    /// <summary>
    /// Конструктор класса.
    /// </summary>
    /// <param name="scriptState">IScriptState.</param>
    public ClientIdentDocAttachedFilesActivity(IScriptState scriptState) : base(scriptState) { }

    /// <summary>
    /// Идентификатор режима работы.
    /// </summary>
    [ActivityParameter(AlternativeName = "РежимРаботы")]
    public NumberWrapper WorkModeID { get; set; }

    /// <summary>
    /// Требуется ли контроль для новых изображений.
    /// </summary>
    [ActivityParameter(AlternativeName = "ТребуетсяКонтрольДляНовыхИзображений")]
    public BoolWrapper NeedAcceptToNewFiles { get; set; }

    /// <summary>
    /// Каталог для загрузки изображений.
    /// </summary>
    [ActivityParameter(AlternativeName = "КаталогДляЗагрузки")]
    public StringWrapper LoadDirectory { get; set; }

    /// <summary>
    /// Максимальный размер файла в кб.
    /// </summary>
    [ActivityParameter(AlternativeName = "МаксимальныйРазмерФайла")]
    public NumberWrapper FileMaxSize { get; set; }

    /// <summary>
    /// Строка с доступными расширениями файлов.
    /// </summary>
    [ActivityParameter(AlternativeName = "ДопустимыеРасширенияФайлов")]
    public StringWrapper AvailableFileExtensions { get; set; }

    /// <summary>
    /// Метод представления.
    /// </summary>
    /// <returns>QUARATOR.View.Core.IView.</returns>
    protected override View.Core.IView OnGetView()
    {
      // The same view is used by CheckClientIdentDocAttachedFilesActivity; the mode decides the
      // behaviour.
      return new ClientIdentDocAttachedFilesView();
    }

    /// <summary>
    /// Метод формирования.
    /// </summary>
    /// <returns>IViewModel.</returns>
    protected override IViewModel OnGetViewModel()
    {
      // The view model gets this activity and reads its parameters, including WorkMode.
      return new ClientIdentDocAttachedFilesViewModel(this);
    }

    protected override void OnStarting(IActivityParameters activityParameters)
    {
      // With no mode passed in, the screen opens for viewing only; any other number is cast to
      // ImageFilesWorkModes without a range check.
      if (WorkModeID.IsNull)
        WorkMode = ImageFilesWorkModes.View;
      else
        WorkMode = (ImageFilesWorkModes)WorkModeID.Value;

      // WorkMode is set before the base start runs, so it is already in place when the base start
      // runs.
      base.OnStarting(activityParameters);
    }
  }
}
