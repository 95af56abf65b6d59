/*
 * Pairs a new RenameReportDialogView with whatever view model the caller put into Model; the
 * activity never creates a model itself.
 */
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration
{
  public class RenameReportDialogActivity : RBaseEditableVisualActivity
    {
    protected override IView OnGetView ()
      {
      return new RenameReportDialogView();
      }


    protected override IViewModel OnGetViewModel ()
      {
      return Model;
      }
    public RenameReportDialogViewModel Model { get; set; }
    }
}
