/*
 * Edit form for a schedule template: by the activity's working mode it creates, loads or copies an
 * RScheduleTemplate, lets the user edit its schedule in a child modal activity, and saves or
 * deletes it after a Yes/No prompt. Schedule content is edited on a working copy: ScheduleToEdit
 * clones the template's schedule while filling matchScheduleRecords, and only a child activity
 * ending in Success has the copy cloned back through the same map. Closing without OK clears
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
using System.Windows.Controls;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    public class RScheduleTemplateViewModel : RBaseEditablePhaseViewModel
    {
        private RScheduleTemplateActivity phaseActivity;
        private RScheduleTemplate scheduleTemplate;
        public RScheduleTemplateViewModel(IActivity activity) : base(activity)
        {
            // Null when the activity is of another type; OnInitialize then fails on reading
            // WorkingMode.
            this.phaseActivity = activity as RScheduleTemplateActivity;
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            RScheduleTypeCollectionPull.ResetCash();
        }
        public RScheduleTemplate ScheduleTemplate
        {
            get => scheduleTemplate; set
            {
                scheduleTemplate = value;
                RaisePropertyChanged(() => ScheduleTemplate);
            }
        }
        /// <summary>
        /// Remove counts as read-only as well, so a template opened for deletion is shown, and its
        /// content edited, without changes.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return EditMode == ViewModelEditMode.Remove || EditMode == ViewModelEditMode.ReadOnly;
            }
        }
        public RScheduleTypeCollection ScheduleTypes
        {
            get
            {
                return QUARATOR.Business.Schedule.RScheduleTypeCollectionPull.AllScheduleTypes;
            }
        }
        public RScheduleConditionParameterCollection ConditionParameteres
        {
            get
            {
                return RScheduleConditionParameterCollection.AllParametrers;
            }
        }
        RObjectSchedule scheduleToEdit;
        public RObjectSchedule ScheduleToEdit
        {
            get
            {
                // Built on first read from the template's current schedule, so scheduleTemplate
                // must already be set by OnInitialize; the map pairs each original range with its
                // copy for the later clone back.
                if (scheduleToEdit == null)
                {
                    this.scheduleToEdit = new RObjectSchedule(true);
                    this.matchScheduleRecords = new Dictionary<RScheduleRange, RScheduleRange>();
                    this.scheduleToEdit.CloneFrom(scheduleTemplate.Schedule, this.matchScheduleRecords, false);
                }
                return scheduleToEdit;
            }
        }
        RScheduleContentEditActivity editContentActivity;
        public RScheduleContentEditActivity EditContentActivity
        {
            get
            {
                if (editContentActivity == null)
                {
                    // Dropping the old copy makes the getter on the next line clone afresh, so a
                    // cancelled earlier edit leaves nothing behind in the new session.
                    scheduleToEdit = null;
                    editContentActivity = new RScheduleContentEditActivity(this.ScheduleToEdit, this.IsReadOnly, "Расписание шаблона '" + this.scheduleTemplate.Name + "'");
                }
                return editContentActivity;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.EditMode = phaseActivity.WorkingMode;
            if (this.EditMode == ViewModelEditMode.AddNew)
                scheduleTemplate = new RScheduleTemplate(true, this.phaseActivity.IsCondition);
            else
            {
                // Every mode other than AddNew needs ScheduleTemplateID to have a value.
                scheduleTemplate = new RScheduleTemplate(this.phaseActivity.ScheduleTemplateID.Value);
                this.scheduleTemplate.Load();
                // A copy is fully loaded, then turned into a new record; because EditMode is now
                // AddNew, the priority line below also runs for copies.
                if (this.EditMode == ViewModelEditMode.Copy)
                {
                    this.scheduleTemplate.FullLoad();
                    this.EditMode = ViewModelEditMode.AddNew;
                    this.scheduleTemplate.SetAsNew();
                }
            }
            // New and copied templates get priority 10 when they are conditional and 0 otherwise,
            // replacing any loaded priority.
            if (this.EditMode == ViewModelEditMode.AddNew)
                this.scheduleTemplate.Priority = this.scheduleTemplate.IsCondition ? 10 : 0;
        }
        protected override void OnCloseCommand()
        {
            // Warning-only errors are simply dropped; any real error is replaced by USER_CANCEL so
            // the script sees a cancellation rather than the old errors.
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
            // No is the default answer, and base OK processing, which leads to VirtOnSave, runs
            // only on Yes; Remove mode asks about deleting, every other mode about saving.
            System.Windows.MessageBoxResult res = System.Windows.MessageBox.Show(this.EditMode == ViewModelEditMode.Remove ? "Удалить тип расписания?" : "Сохранить тип расписания?", "Подтверждение операции", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No);
            if (res == System.Windows.MessageBoxResult.Yes)
                base.OnOkCommand();
        }
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // ReadOnly neither saves nor deletes, but the base save step still runs in every mode.
            if (EditMode != ViewModelEditMode.ReadOnly)
                if (EditMode == ViewModelEditMode.Remove)
                    scheduleTemplate.Delete(provider);
                else
                    scheduleTemplate.Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }
        /// <summary>
        /// Replaces the text box's selection with the parameter's ShotName and puts the caret after
        /// it; for text "a+b" with "b" selected (start 2, length 1) and ShotName "X", the result is
        /// "a+X" with the caret at 3.
        /// </summary>
        public void SetConditionFromConditionParameteres(TextBox tb, RScheduleConditionParameter par)
        {
            string instr = tb.Text;
            int oldPosition = tb.SelectionStart;
            string newStr = instr.Substring(0, tb.SelectionStart) + par.ShotName + instr.Substring(tb.SelectionStart + tb.SelectionLength);
            tb.Text = newStr;
            tb.SelectionStart = oldPosition + par.ShotName.Length;
            tb.SelectionLength = 0;
            tb.Focus();
        }
        private void ShowContent()
        {
            IActivityParameters activityParameters = new ActivityParameters();
            // Starts the content editor as a child of this activity with empty parameters; its end
            // comes back through OnChildModalActivityTerminate.
            EditContentActivity.Start(activityParameters, this.Activity as IVisualActivity, "Задание содержания расписания");
        }
        Dictionary<RScheduleRange, RScheduleRange> matchScheduleRecords;
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            try
            {
                // Only the content editor's success copies the working schedule back; after a
                // non-throwing run the activity is dropped so the next ShowContent builds a new
                // one with a fresh copy.
                if (activity is RScheduleContentEditActivity)
                {
                    IActivityResult actRes = ((RScheduleContentEditActivity)activity).Result;
                    if (actRes.Status == ActivityResultStatus.Success)
                        this.scheduleTemplate.Schedule.CloneFrom(this.scheduleToEdit, this.matchScheduleRecords, true);
                    editContentActivity = null;
                }
            }
            catch (RGeneralException exc)
            {
                // A failed copy-back is shown to the user, and base termination handling still
                // runs.
                this.ShowErrors(exc);
            }
            base.OnChildModalActivityTerminate(activity);
        }
        public System.Windows.Input.ICommand ShowContentCommand
        {
            // Each read returns a new command object.
            get { return new RDelegateCommand(() => { this.ShowContent(); }); }
        }
    }
}
