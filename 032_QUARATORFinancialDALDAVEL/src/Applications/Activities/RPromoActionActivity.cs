/*
 * Phase activity for a promo action that exposes a status number and a status comment as script
 * parameters bound by alternative name. It pairs RPromoActionView with an RPromoActionViewModel
 * that receives this activity.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class RPromoActionActivity : RBasePhaseActivity
    {
        public RPromoActionActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// Статус
        /// </summary>
        [ActivityParameter(AlternativeName = "Статус")]
        public NumberWrapper PromoStat { get; set; }

        /// <summary>
        /// КомментСтатус
        /// </summary>
        [ActivityParameter(AlternativeName = "КомментСтатус")]
        public StringWrapper PromoStatComment { get; set; }

        protected override IView OnGetView()
        {
            return new RPromoActionView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Both parameters stay reachable through the activity passed here; their wrappers may
            // be null when unbound.
            return new RPromoActionViewModel(this);
        }
    }
}
