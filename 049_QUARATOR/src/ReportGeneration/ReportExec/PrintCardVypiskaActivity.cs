/*
 * Starts a card-statement print for the agreement of the first operation document. It passes the
 * report name and four dates taken from activity parameters to PrintCardVypiskaModel. The model is
 * created once and returned as the view model, so the view shares it with OnStarted.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ReportGeneration;
using QUARATOR.Business.BankOperation;
namespace QUARATOR.ReportGeneration.ReportExec
{
  public class PrintCardVypiskaActivity : RBasePhaseActivity
  {
   
    #region Базовые параметры

    /// <summary>
    /// Default report name used when the "Отчет" parameter is not supplied.
    /// </summary>
    StringWrapper _reportName = new StringWrapper("ncd_g04_0017");
    [ActivityParameter(AlternativeName = "Отчет")]
    protected virtual StringWrapper ReportName
    {
      get { return _reportName; }
      set { _reportName = value; }
    }

    DateWrapper _dateFrom = new DateWrapper();
    [ActivityParameter(AlternativeName = "ДатаС")]
    public DateWrapper DateFrom
    {
      get { return _dateFrom; }
      set { _dateFrom = value; }
    }

    DateWrapper _dateTo = new DateWrapper();
    [ActivityParameter(AlternativeName = "ДатаПо")]
    public DateWrapper DateTo
    {
      get { return _dateTo; }
      set { _dateTo = value; }
    }
    DateWrapper _dateRealForm = new DateWrapper();
    [ActivityParameter(AlternativeName = "ДатаРеальнаяС")]
    public DateWrapper DateRealFrom
    {
      get { return _dateRealForm; }
      set { _dateRealForm = value; }
    }

    DateWrapper _dateRealTo = new DateWrapper();
    [ActivityParameter(AlternativeName = "ДатаРеальнаяПо")]
    public DateWrapper DateRealTo
    {
      get { return _dateRealTo; }
      set { _dateRealTo = value; }
    }


    #endregion

    #region Модель
    private PrintCardVypiskaModel _model;
    /// <summary>
    /// Created lazily on first access and reused, so OnGetViewModel and OnStarted work on the same
    /// instance.
    /// </summary>
    public PrintCardVypiskaModel Model
    {
      get
      {
        if (_model == null)
          _model = new PrintCardVypiskaModel(this);
        return _model;
      }
    }
    #endregion
    //
    //конструктор задачи
    //
    public PrintCardVypiskaActivity(IScriptState ss)
      : base(ss)
    {

    }
    //
    //модель вида задачи
    //
    protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
    {
      return Model;
    }
    //
    //интефейс вида задачи
    //
    protected override QUARATOR.View.Core.IView OnGetView()
    {
      return new PrintCardVypiskaView();
    }
    /// <summary>
    /// событие запуска задачи
    /// </summary>
    protected override void OnStarted()
    {
      // The base start runs before the model is loaded.
      base.OnStarted();

      // Requires at least one operation document, and the first one must be an
      // IDraftOperationDocument; otherwise the indexer or the cast throws.
      decimal agid = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;

      // Init loads the agreement and card data before the dates are copied in, and the dates are
      // not used until the user runs the report.
      Model.Init(agid, ReportName.Value);

      Model.DateBegin = DateFrom.Value;
      Model.DateEnd = DateTo.Value;

      Model.DateRealFrom = DateRealFrom.Value;
      Model.DateRealTo = DateRealTo.Value;
    }
    
    /// <summary>
    /// Only delegates to the base; unlike FinItemPrintActivity, the activity does not end itself
    /// when its children finish.
    /// </summary>
    protected override void OnTerminatingChildActivity(IActivity activity)
    {
      base.OnTerminatingChildActivity(activity);
    }
  }
}
