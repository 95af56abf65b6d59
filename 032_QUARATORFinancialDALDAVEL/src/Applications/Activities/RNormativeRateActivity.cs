/*
 * Phase activity that exposes the working mode and the rate identifier as public wrappers bound by
 * their alternative names. It pairs RNormativeRateView with an RNormativeRateViewModel built on
 * this activity, so the view model can read those parameters.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class RNormativeRateActivity : RBasePhaseActivity
    {
        public RNormativeRateActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        #region Properties

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper Mode { get; set; }

        /// <summary>
        /// ИДСтавки
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДСтавки")]
        public NumberWrapper RateTypeID { get; set; }

        #endregion

        #region Public Methods

        protected override IView OnGetView()
        {
            return new RNormativeRateView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The view model receives the activity itself, not copies of Mode and RateTypeID.
            return new RNormativeRateViewModel(this);
        }

        #endregion
    }
}
