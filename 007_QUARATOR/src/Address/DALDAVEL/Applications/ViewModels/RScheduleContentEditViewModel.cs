/*
 * Holds the schedule, title and read-only flags for a schedule-edit screen, raising a
 * property-change notification whenever one of them is set. It enables OK only when the schedule
 * passes its own checks and the base class also allows it. On OK it records a Valid activity
 * result before handing control to the base OK handling.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Schedule;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Class xử lý chỉnh sửa lịch
    /// </summary>
    public class RScheduleContentEditViewModel : RBaseEditableViewModel
    {
        /// <summary>
        /// Khởi tạo
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="schedule"></param>
        /// <param name="isReadOnly"></param>
        /// <param name="title"></param>
        /// <param name="isReadOnlyScheduleType"></param>
        public RScheduleContentEditViewModel(IActivity activity, RObjectSchedule schedule, bool isReadOnly, string title, bool isReadOnlyScheduleType)
            : base(activity)
        {
            // The constructor assigns through the properties rather than the fields, so each
            // initial value also raises its change notification.
            this.Schedule = schedule;
            this.IsReadOnly = isReadOnly;
            this.Title = title;
            this.IsReadOnlyScheduleType = isReadOnlyScheduleType;
        }

        private RObjectSchedule schedule;
        /// <summary>
        /// Lịch
        /// </summary>
        public RObjectSchedule Schedule
        {
            get { return this.schedule; }
            set
            {
                this.schedule = value;
                // The lambda form names the property for the notification without a string
                // literal.
                this.RaisePropertyChanged(() => this.Schedule);
            }
        }

        private bool isReadOnly;
        /// <summary>
        /// Có chế độ ReadOnly
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                this.isReadOnly = value;
                this.RaisePropertyChanged(() => this.IsReadOnly);
            }
        }

        private bool isReadOnlyScheduleType;
        /// <summary>
        /// Có chế độ ReadOnly ScheduleType
        /// </summary>
        public bool IsReadOnlyScheduleType
        {
            get { return this.isReadOnlyScheduleType; }
            set
            {
                this.isReadOnlyScheduleType = value;
                this.RaisePropertyChanged(() => this.IsReadOnlyScheduleType);
            }
        }

        private string title;
        /// <summary>
        /// Tiêu đề
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;
                this.RaisePropertyChanged(() => this.Title);
            }
        }

        /// <summary>
        /// Xử lý điều kiện để cho phép thực hiện Ok
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanOkCommand()
        {
            // OK stays disabled until both a schedule and its schedule type are present; any
            // failure falls through to false.
            if (this.Schedule != null && this.Schedule.ScheduleType != null)
            {
                // A non-condition schedule skips this check, while a condition schedule passes
                // only if it has no empty condition parameters.
                if (!this.Schedule.IsContitionSchedule || !this.Schedule.HasEmptyConditionParameters())
                {
                    // A template schedule passes here directly; any other schedule needs its
                    // content to report actual records.
                    if (this.Schedule == null || this.Schedule.IsForScheduleTemplate || this.Schedule.ScheduleContent.HasActualRecords())
                    {
                        // The base class's own rules are applied last, only after every schedule
                        // check has passed.
                        return base.OnCanOkCommand();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Xử lý Ok
        /// </summary>
        protected override void OnOkCommand()
        {
            // The Valid result is stored before the base OK handling runs, so that handling
            // already has a result to use.
            IActivityResult result = new RActivityResult(ActivityResultStatus.Valid);
            this.SetResult(result);
            base.OnOkCommand();
        }
    }
}
