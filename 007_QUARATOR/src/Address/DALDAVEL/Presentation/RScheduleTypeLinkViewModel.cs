/*
 * Edit form for a link between a schedule type, an object type and a calendar: it creates or loads
 * an RScheduleTypeLink by the activity's working mode, exposes lookup lists for the pickers, and
 * saves or deletes the link after a Yes/No prompt. ObjectType and Calendar translate between the
 * link's nullable fields and picker items, showing a missing calendar as RCalendar.Empty. Closing
 * without OK clears warning-only errors or replaces other errors with a user-cancel error.
 */
using System.Collections.Generic;
using System.Linq;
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
using QUARATOR.Collection;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    public class RScheduleTypeLinkViewModel : RBaseEditablePhaseViewModel
    {
        private RScheduleTypeLinkActivity phaseActivity;
        private RScheduleTypeLink scheduleTypeLink;
        /// <summary>
        /// Cached name-sorted object types, built on first read of ObjectTypes.
        /// </summary>
        RStandardCollection objectTypes;
        private RCalendarsCollection calendars;

        public RScheduleTypeLinkViewModel(IActivity activity) : base(activity)
        {
            this.phaseActivity = activity as RScheduleTypeLinkActivity;
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
            RScheduleTypeCollectionPull.ResetCash();
        }
        public RScheduleTypeLink ScheduleTypeLink
        {
            get => scheduleTypeLink; set
            {
                scheduleTypeLink = value;
                RaisePropertyChanged(() => ScheduleTypeLink);
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return EditMode == ViewModelEditMode.Remove || EditMode == ViewModelEditMode.ReadOnly;
            }
        }
        public RStandardCollection ObjectTypes
        {
            get
            {
                if (objectTypes == null)
                {
                    RStandardCollection tmpCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.MDB_OBJECT_TYPES);
                    // The query yields a new sorted sequence, so the pulled standard collection
                    // keeps its own order.
                    objectTypes = new RStandardCollection(from p in tmpCollection orderby p.Name select p);
                }
                return objectTypes;
            }
        }
        public RStandardCollectionItem ObjectType
        {
            get
            {
                // No object type gives a null selection; otherwise the decimal ID is cast to int
                // for the lookup, dropping any fraction.
                if (ScheduleTypeLink.ObjectTypeID == null)
                    return null;
                return ObjectTypes.FindByID((int)ScheduleTypeLink.ObjectTypeID);
            }
            set
            {
                // Clearing the picker stores a null ID.
                ScheduleTypeLink.ObjectTypeID = value == null ? (decimal?)null : value.ID;
                RaisePropertyChanged(() => ObjectType);
            }
        }
        public RScheduleTypeCollection ScheduleTypes
        {
            get
            {
                return QUARATOR.Business.Schedule.RScheduleTypeCollectionPull.AllScheduleTypes;
            }
        }
        public RCalendarsCollection Calendars => RScheduleType.Calendars;
        public RCalendar Calendar
        {
            get
            {
                // A link without a calendar shows RCalendar.Empty so the picker has an item to
                // select; the setter maps Empty back to null, so choosing it clears the calendar.
                return ScheduleTypeLink.Calendar == null ? RCalendar.Empty : ScheduleTypeLink.Calendar;

            }
            set
            {
                ScheduleTypeLink.Calendar = value != RCalendar.Empty ? value : null;
                RaisePropertyChanged(() => Calendar);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            this.EditMode = phaseActivity.WorkingMode;
            if (this.EditMode == ViewModelEditMode.AddNew)
                scheduleTypeLink = new RScheduleTypeLink(true);
            else
            {
                // Every mode other than AddNew loads the existing link and needs ScheduleLinkID to
                // have a value.
                scheduleTypeLink = new RScheduleTypeLink(this.phaseActivity.ScheduleLinkID.Value);
                this.scheduleTypeLink.Load();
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
            // about deleting the link, every other mode about saving it.
            System.Windows.MessageBoxResult res = System.Windows.MessageBox.Show(this.EditMode == ViewModelEditMode.Remove ? "Удалить привязку типа расписания?" : "Сохранить привязку типа расписания?", "Подтверждение операции", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No);
            if (res == System.Windows.MessageBoxResult.Yes)
                base.OnOkCommand();
        }
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // ReadOnly neither saves nor deletes, but the base save step still runs in every mode.
            if (EditMode != ViewModelEditMode.ReadOnly)
                if (EditMode == ViewModelEditMode.Remove)
                    scheduleTypeLink.Delete(provider);
                else
                    scheduleTypeLink.Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
