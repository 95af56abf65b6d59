/*
 * Hosts the financial-item print view and view model and exposes the document ID, output mode,
 * output device and deferred-execution flag as activity parameters. It ends itself when the view
 * model reports CloseThis after Init, or when its last child activity finishes.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ReportGeneration.ReportExec;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.ReportGeneration
{
  public class FinItemPrintActivity : RBasePhaseActivity
  {
    StringWrapper _fdid = new StringWrapper();
    [ActivityParameter(AlternativeName = "ИдентификаторУчетногоДокумента")]
    public StringWrapper FDID
    {
      get { return _fdid; }
      set { _fdid = value; }
    }


    /// <summary>
    /// Defaults to output mode 1 when the caller supplies no OutputMode parameter.
    /// </summary>
    NumberWrapper _outputMode = new NumberWrapper(1);
    [ActivityParameter(AlternativeName = "OutputMode")]
    public NumberWrapper OutputMode
    {
      get { return _outputMode; }
      set { _outputMode = value; }
    }


    StringWrapper _outputDevice = new StringWrapper();
    [ActivityParameter(AlternativeName = "OutputDeviceName")]
    public StringWrapper OutputDevice
    {
      get { return _outputDevice; }
      set { _outputDevice = value; }
    }
    /// <summary>
    /// Быстрое выполнение
    /// </summary>
    BoolWrapper _liteExex = new BoolWrapper(false);
    /// <summary>
    /// Bound to the "DeferExecute" activity parameter name.
    /// </summary>
    [ActivityParameter(AlternativeName = "DeferExecute")]
    public BoolWrapper LiteExex
    {
      get { return _liteExex; }
      set { _liteExex = value; }
    }

    
    public FinItemPrintActivity(IScriptState scriptState)
      : base(scriptState)
    {
    }

    protected override IView OnGetView()
    {
      return new ReportExec.FinItemPrintView();
    }

    protected override IViewModel OnGetViewModel()
    {
      return new FinItemPrintViewModel(this);
    }

    /// <summary>
    /// Init runs before base.OnStarted, so the view model can ask for termination before the base
    /// start logic runs.
    /// </summary>
    protected override void OnStarted()
    {
      FinItemPrintViewModel vm = ViewModel as FinItemPrintViewModel;
      vm.Init();

      if (vm.CloseThis)
        Terminate();
      base.OnStarted();
    }
    /// <summary>
    /// Once the base call has handled the finishing child, an empty ChildActivities list means
    /// every child has ended, and this activity terminates itself.
    /// </summary>
    protected override void OnTerminatingChildActivity (IActivity activity)
    {
      base.OnTerminatingChildActivity(activity);
      if (ChildActivities.Count == 0)
        Terminate();
    }
  }
}
