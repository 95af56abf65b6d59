/*
 * Wraps an RScheduleContentView so that the generic editable dialog's OK and Close buttons drive
 * the view's own record commands, and supplies a window title chosen from the view's record work
 * mode. OK is enabled only when the record's OK command and the base check both allow it. Running
 * OK or Close executes the record command first and then the base handling.
 */
namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels
{
  using QUARATOR.Activity.Core;
  using QUARATOR.Collection.Data;
  using QUARATOR.Collection.ViewModel;
  using QUARATOR.Core;
  using QUARATOR.Core.Collection;
  using QUARATOR.Core.Collection.Core;
  using QUARATOR.Core.OperationEngine;
  using QUARATOR.Provider.Data;
  using QUARATOR.ViewModel.Core;

  public class RScheduleContentEditRangeViewModel : RBaseEditableViewModel
  {
    private RScheduleContentView vM;

    public RScheduleContentEditRangeViewModel(IActivity activity, RScheduleContentView vM) : base(activity)
    {
      this.VM = vM;
      // Title is derived from VM, so its change is raised here once VM is set; the VM setter
      // raises only VM itself.
      this.RaisePropertyChanged(() => this.Title);
    }

    public RScheduleContentView VM
    {
      get => vM;
      set
      {
        vM = value;
        RaisePropertyChanged(() => VM);
      }
    }
    public string Title
    {
      get
      {
        // Stays empty when the work mode matches none of the branches below; Edit mode alone is
        // further split by IsReadOnly into viewing and editing.
        string title = string.Empty;
        if (this.VM.RecordWorkMode == RScheduleContentEditActivity.RScheduleContentRecordWorkModes.Edit)
        {
          if (VM.IsReadOnly)
            title = "Просмотр записи расписания";
          else
            title = "Редактирование записи расписания";
        }
        else if (this.VM.RecordWorkMode == RScheduleContentEditActivity.RScheduleContentRecordWorkModes.New)
          title = "Создание записи расписания";
        else if (this.VM.RecordWorkMode == RScheduleContentEditActivity.RScheduleContentRecordWorkModes.NewAsPeriodSet)
          title = "Создание записей расписания через задание периода";
        else if (this.VM.RecordWorkMode == RScheduleContentEditActivity.RScheduleContentRecordWorkModes.SetContitionParameters)
          title = "Параметры условного расписания";
        return title;
      }
    }
    protected override bool OnCanOkCommand()
    {
      // Both checks must pass, so a record that cannot be accepted keeps the dialog's OK disabled
      // whatever the base class allows.
      bool canOK = VM.OkRecordCommand.CanExecute(null);
      return canOK && base.OnCanOkCommand();
    }
    protected override void OnOkCommand()
    {
      VM.OkRecordCommand.Execute(null);
      base.OnOkCommand();
    }
    protected override void OnCloseCommand()
    {
      VM.CloseRecordCommand.Execute(null);
      base.OnCloseCommand();
    }
  }
}
