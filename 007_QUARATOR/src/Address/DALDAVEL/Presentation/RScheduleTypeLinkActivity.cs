using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// Добавление, редактирование, просмотр и удаление связи типа расписания
    /// </summary>
    public class RScheduleTypeLinkActivity : RBasePhaseActivity
    {
        public RScheduleTypeLinkActivity(IScriptState scriptState)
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

        public ViewModelEditMode WorkingMode { get; private set; }

        public decimal? ScheduleLinkID { get; private set; }

        protected override IView OnGetView()
        {
            return new RScheduleTypeLinkView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RScheduleTypeLinkViewModel(this);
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
            ScheduleLinkID = ObjectIDPhaseProperty != null ? ObjectIDPhaseProperty.Value : null;

            base.OnStarting(activityParameters);
        }
    }
}
