/*
 * Interface step that supplies a fixed view and a view model built around this activity. It
 * exposes a working mode and a provider system name as step parameters. An empty working mode is
 * set to 1 before base start-up, and the system name is not defaulted.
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
    internal class TypicalInformationMessageActivity : RBasePhaseActivity
    {   
        /// <summary>
        /// Параметр режима работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingMode { get; set; }

        /// <summary>
        /// Параметр сисменного имени провайдера
        /// </summary>
        [ActivityParameter(AlternativeName = "СистемноеИмяПровайдера")]
        public StringWrapper SysName { get; set; }

        /// <summary>
        /// конструктор активности
        /// </summary>
        /// <param name="scriptState">состояние сценария</param>
        public TypicalInformationMessageActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }




        protected override IView OnGetView()
        {
            return new TypicalInformationMessageView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new TypicalInformationMessageViewModel(this);
        }
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // WorkingMode must be a non-null wrapper, and only an empty value is replaced. A
            // configured mode such as 0 or 2 is kept as given.
            if (WorkingMode.IsNull)
            {
                WorkingMode.Value = 1;
            }
            base.OnStarting(activityParameters);
        }


    }
}
