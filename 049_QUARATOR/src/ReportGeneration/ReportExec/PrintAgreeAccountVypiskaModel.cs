using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration.ReportExec
{
  /// <summary>
  /// Starts the statement report of a contract's account as a child of the activity.
  /// </summary>
  public class PrintAgreeAccountVypiskaModel : RBaseEditablePhaseViewModel
  {
    /// <summary>
    /// Mode the activity reads from its "Режим" parameter.
    /// </summary>
    public enum Mode
    {
      Select = 0
    }

    decimal _agreeId;
    Mode _mode;
    string _reportName;

    public PrintAgreeAccountVypiskaModel(IActivity activity) : base(activity)
    {
    }

    public void Init(decimal agreeId, Mode mode, string reportName)
    {
      _agreeId = agreeId;
      _mode = mode;
      _reportName = reportName;
    }

    /// <summary>
    /// Starts the report for the contract; the "Print" parameter sends it to the printer.
    /// </summary>
    protected override void OnOkCommand(object param)
    {
      RBaseReportActivity repActivity = new RBaseReportActivity(ScriptState);
      repActivity.ReportNameBase = _reportName;
      if (param != null && param.ToString() == "Print")
        repActivity.ReportDirBase = "Print";
      repActivity.ParametersStringBase = string.Format("Договор={0};", _agreeId);
      repActivity.ShowFilterBase = _mode == Mode.Select ? "Show" : "ShowIfNecessary";
      Activity.AddChildActivity(repActivity);
      repActivity.Start(new ActivityParameters());
    }
  }
}
