using QUARATOR.Activity.Core;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.Business.Schedule;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL
{
    /// <summary>
    /// Редактирование содержимого расписания: shows the schedule's records for editing, or for
    /// viewing only; the caller takes the edited schedule when the result is a success.
    /// </summary>
    public class RScheduleContentEditActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// Режимы работы с записью расписания
        /// </summary>
        public enum RScheduleContentRecordWorkModes
        {
            Edit,
            New,
            NewAsPeriodSet,
            SetContitionParameters
        }

        private readonly RObjectSchedule schedule;
        private readonly bool isReadOnly;
        private readonly string title;
        private readonly bool isReadOnlyScheduleType;

        public RScheduleContentEditActivity(RObjectSchedule schedule, bool isReadOnly, string title)
            : this(schedule, isReadOnly, title, false)
        {
        }

        public RScheduleContentEditActivity(RObjectSchedule schedule, bool isReadOnly, string title, bool isReadOnlyScheduleType)
        {
            this.schedule = schedule;
            this.isReadOnly = isReadOnly;
            this.title = title;
            this.isReadOnlyScheduleType = isReadOnlyScheduleType;
        }

        protected override IView OnGetView()
        {
            return new RScheduleContentEditView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RScheduleContentEditViewModel(this, schedule, isReadOnly, title, isReadOnlyScheduleType);
        }
    }
}
