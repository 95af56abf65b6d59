using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Shared parameters of the screens that attach and check scanned identity documents; subclasses
  /// set WorkMode in OnStarting before calling the base.
  /// </summary>
  public abstract class BaseClientIdentDocAttachedFilesActivity : RBasePhaseActivity
  {
    /// <summary>
    /// Конструктор класса.
    /// </summary>
    /// <param name="scriptState">IScriptState.</param>
    public BaseClientIdentDocAttachedFilesActivity(IScriptState scriptState) : base(scriptState) { }

    /// <summary>
    /// Режим работы компонента QUARATOR.Client.RWS.Presentation.ClientIdentDocAttachedFilesView.
    /// </summary>
    public ImageFilesWorkModes WorkMode { get; set; }

    /// <summary>
    /// Идентификатор клиента.
    /// </summary>
    [ActivityParameter(AlternativeName = "ИДКлиента")]
    public NumberWrapper ClientID { get; set; }

    /// <summary>
    /// Идентификатор внешней системы.
    /// </summary>
    [ActivityParameter(AlternativeName = "ИДВнешнейСистемы")]
    public NumberWrapper ExternalSystemID { get; set; }

    /// <summary>
    /// Список идентификаторов доступных для работы типов документов.
    /// </summary>
    [ActivityParameter(AlternativeName = "СписокДоступныхТиповДокументов")]
    public StringWrapper AvailableDocumentTypeIDList { get; set; }

    /// <summary>
    /// Список идентификаторов необходимых для работы типов документов.
    /// </summary>
    [ActivityParameter(AlternativeName = "СписокНеобходимыхТиповДокументов")]
    public StringWrapper NecessaryDocumentTypeIDList { get; set; }
  }
}
