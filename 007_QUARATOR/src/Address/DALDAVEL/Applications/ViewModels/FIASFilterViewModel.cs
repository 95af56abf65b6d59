/*
 * Holds a report name, its parameter string and a dialog title, and hands the parameter string
 * back to its opener through OnCloseAction. OK and Close both hide the activity's view rather than
 * ending it, so the opener can show the same dialog again with its state kept. OK passes true as
 * the second callback argument and Close passes false.
 */
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.WPF.HeaderContentPresenter;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Default.Edit;
using QUARATOR.Address.DALDAVEL.Applications.Activities;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Address.FIAS;
using QUARATOR.Core;
using QUARATOR.ReportGeneration;

namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels
{
  public class FIASFilterViewModel : RBaseEditableViewModel
  {
    /// <summary>
    /// The opener supplies the callback here. RFIASAddressesActivityViewModel passes
    /// OnCloseAddressFilter or OnCloseHouseFilter, and it reruns a search only when the flag is
    /// true.
    /// </summary>
    public FIASFilterViewModel(IActivity activity, string reportName, string reportParameters, string title, OnCloseFIASFilterDelegate onCloseAction)
      : base(activity)
    {
      this.ReportParameters = reportParameters;
      this.ReportName = reportName;
      this.Title = title;
      this.OnCloseAction = onCloseAction;
    }
    public OnCloseFIASFilterDelegate OnCloseAction { get; set; }

    #region Свойства

    private string reportName;
    public string ReportName
    {
      get { return reportName; }
      set
      {
        this.reportName = value;
        this.RaisePropertyChanged(() => this.ReportName);
      }
    }

    private string reportParameters;
    public string ReportParameters
    {
      get { return reportParameters; }
      set
      {
        this.reportParameters = value;
        this.RaisePropertyChanged(() => this.ReportParameters);
      }
    }
    private string title;
    public string Title
    {
      get { return title; }
      set
      {
        this.title = value;
        this.RaisePropertyChanged(() => this.Title);
      }
    }
    #endregion

    private RFIASAddressesActivityViewModel parentViewModel;

    protected override void OnOkCommand()
    {
      // The activity must be an RBaseEditableVisualActivity, or this cast throws
      // InvalidCastException before the view is hidden.
      RBaseVisualActivity v = (RBaseEditableVisualActivity)this.Activity;
      v.View.Hide();
      // The view is hidden before the callback runs, so the opener's search runs with the dialog
      // already out of sight.
      this.OnCloseAction(this.ReportParameters, true);
    }

    protected override void OnCloseCommand()
    {
      RBaseVisualActivity v = (RBaseEditableVisualActivity)this.Activity;
      v.View.Hide();
      this.OnCloseAction(this.ReportParameters, false);
    }
  }
}
