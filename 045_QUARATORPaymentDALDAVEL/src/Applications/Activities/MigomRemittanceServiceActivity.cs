/*
 * Interface step that supplies a fixed view and a view model built around this activity and
 * exposes a read-only flag as a step parameter.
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
    internal class MigomRemittanceServiceActivity : RBasePhaseActivity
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
        public MigomRemittanceServiceActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }



        protected override IView OnGetView()
        {
            return new MigomRemittanceServiceView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new MigomRemittanceServiceViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // IsReadOnly must be a non-null wrapper, and only an empty value is replaced with
            // false before base.OnStarting. After start-up the flag therefore holds true or false.
            if (IsReadOnly.IsNull)
            {
                IsReadOnly.Value = false;
            }
            base.OnStarting(activityParameters);
        }



    }
}
