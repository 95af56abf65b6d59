using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// Добавление, редактирование, копирование, просмотр и удаление шаблона расписания
    /// </summary>
    public class RScheduleTemplateActivity : RBasePhaseActivity
    {
        public RScheduleTemplateActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModePhaseProperty { get; set; }

        /// <summary>
        /// Идентификатор редактируемого объекта; outside AddNew the view model requires it.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдОбъекта")]
        protected NumberWrapper ObjectIDPhaseProperty { get; set; }

        /// <summary>
        /// Шаблон условия (a new template of a condition gets its priority from this)
        /// </summary>
        [ActivityParameter]
        protected BoolWrapper IsConditionPhaseProperty { get; set; }

        public bool IsCondition { get; private set; }

        public ViewModelEditMode WorkingMode { get; private set; }

        public decimal? ScheduleTemplateID { get; private set; }

        protected override IView OnGetView()
        {
            return new RScheduleTemplateView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RScheduleTemplateViewModel(this);
        }

        /// <summary>
        /// Sets the mode and the object from the parameters before the base start creates the view model.
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (WorkingModePhaseProperty != null && WorkingModePhaseProperty.IsNull != true)
                WorkingMode = (ViewModelEditMode)WorkingModePhaseProperty.Value.Value;
            else
                WorkingMode = ViewModelEditMode.AddNew;
            ScheduleTemplateID = ObjectIDPhaseProperty != null ? ObjectIDPhaseProperty.Value : null;
            IsCondition = IsConditionPhaseProperty != null && IsConditionPhaseProperty.Value == true;
            base.OnStarting(activityParameters);
        }
    }
}
