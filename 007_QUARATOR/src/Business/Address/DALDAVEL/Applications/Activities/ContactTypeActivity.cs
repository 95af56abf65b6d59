/*
 * Opens the contact-type screen. The script's WorkRegime number sets the view model's IsNew and
 * IsEditMode flags, and then the base start-up runs.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Address.DALDAVEL.Applications.Presentation;
using QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Интерактивный процесс типов контактной информации: view (0), edit (1) or create (2)
    /// </summary>
    public class ContactTypeActivity : RBasePhaseActivity
    {
        /// <summary>
        /// WorkRegime is not created here and may be null at start.
        /// </summary>
        public ContactTypeActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// Mode: 0 is view, 1 is edit, 2 is create.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkRegime { get; set; }

        protected override IView OnGetView()
        {
            return new ContactTypeView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new ContactTypeViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // A null wrapper or null value counts as 0, which means view only. Value 2 sets both
            // flags, 1 sets only edit, and any other nonzero value such as 3 also sets only edit.
            decimal mode = WorkRegime == null || WorkRegime.Value == null ? 0m : WorkRegime.Value.Value;
            ((ContactTypeViewModel)this.ViewModel).IsNew = mode == 2m;
            ((ContactTypeViewModel)this.ViewModel).IsEditMode = mode != 0m;
            base.OnStarting(activityParameters);
        }
    }
}
