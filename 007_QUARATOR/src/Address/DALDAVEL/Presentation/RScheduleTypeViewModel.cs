/*
 * Edit form for a schedule type: it creates a new RScheduleType or loads one by ID according to
 * the activity's working mode, offers the system-name choices, and saves or deletes the type after
 * a Yes/No prompt. Remove and ReadOnly modes both count as read-only. Closing without OK clears
 * warning-only errors or replaces other errors with a user-cancel error.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Collection.Data;
using QUARATOR.Collection.ViewModel;
using QUARATOR.Collection.WorkForm;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collection;
using QUARATOR.Core.Collection.Core;
using QUARATOR.Core.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Provider.Data;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Schedule;
using QUARATOR.Business.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    public class RScheduleTypeViewModel : RBaseEditablePhaseViewModel
    {
        private RScheduleTypeActivity phaseActivity;
        private RScheduleType scheduleType;
        public RScheduleTypeViewModel(IActivity activity) : base(activity)
        {
            // Null when the activity is of another type; OnInitialize then fails on reading
            // WorkingMode.
            this.phaseActivity = activity as RScheduleTypeActivity;
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
        }
        public RScheduleType ScheduleType
        {
            get => scheduleType; set
            {
                scheduleType = value;
                RaisePropertyChanged(() => ScheduleType);
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return EditMode == ViewModelEditMode.Remove || EditMode == ViewModelEditMode.ReadOnly;
            }
        }
        public QUARATOR.Collection.IStandardCollection SystemNames
        {
            get { return RScheduleType.SystemNameCollection; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.EditMode = phaseActivity.WorkingMode;
            if (this.EditMode == ViewModelEditMode.AddNew)
            {
                scheduleType = new RScheduleType(true);
                // A new type starts with the empty system name rather than an unset one, so the
                // system-name picker has a matching item.
                scheduleType.SystemName = RScheduleType.EmptySystemName;
            }
            else
            {
                // Every mode other than AddNew loads the existing type and needs ScheduleID to
                // have a value.
                scheduleType = new RScheduleType(this.phaseActivity.ScheduleID.Value);
                this.scheduleType.Load();
            }
        }
        protected override void OnCloseCommand()
        {
            // Warning-only errors are simply dropped; any real error is replaced by USER_CANCEL so
            // the script sees a cancellation.
            if (ScriptState != null && ScriptState.ErrorCollection.Count > 0)
            {
                if (ScriptState.ErrorCollection.ContainsOnlyWarnings == true)
                    ScriptState.ErrorCollection.Clear();
                else
                {
                    ScriptState.ErrorCollection.Clear();
                    ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                }
            }
            base.OnCloseCommand();
        }
        protected override void OnOkCommand()
        {
            // No is the default answer, and base OK processing runs only on Yes; Remove mode asks
            // about deleting, every other mode about saving.
            System.Windows.MessageBoxResult res = System.Windows.MessageBox.Show(this.EditMode == ViewModelEditMode.Remove ? "Удалить тип расписания?" : "Сохранить тип расписания?", "Подтверждение операции", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No);
            if (res == System.Windows.MessageBoxResult.Yes)
                base.OnOkCommand();
        }
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // ReadOnly neither saves nor deletes, but the base save step still runs in every mode.
            if (EditMode != ViewModelEditMode.ReadOnly)
                if (EditMode == ViewModelEditMode.Remove)
                    scheduleType.Delete(provider);
                else
                    scheduleType.Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
