/*
 * Interface step that supplies a fixed view and a view model built around this activity. It
 * exposes a read-only flag as a step parameter and sets it to false when empty, before the base
 * start-up logic runs.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    internal class InformationMessageActivity : RBasePhaseActivity
    {   
        /// <summary>
        /// Параметр режима просмотра
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимПросмотра")]
        public BoolWrapper IsReadOnly { get; set; }

        /// <summary>
        /// конструктор действия
        /// </summary>
        /// <param name="scriptState">состояние сценария</param>
        public InformationMessageActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }



        protected override IView OnGetView()
        {
            return new InformationMessageView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new InformationMessageViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // The wrapper object itself must be non-null here. Only an empty value is replaced
            // with false, so an explicit true or false is kept.
            if (IsReadOnly.IsNull)
            {
                IsReadOnly.Value = false;
            }
            base.OnStarting(activityParameters);
        }



    }
}
