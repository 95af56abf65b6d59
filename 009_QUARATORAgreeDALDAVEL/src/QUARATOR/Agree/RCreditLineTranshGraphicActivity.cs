/*
 * Hosts the credit-line tranche disbursement schedule screen: it keeps the work mode, agreement
 * and selected tranche given at construction and passes them to a new view model, alongside a
 * separately created view.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Agree;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls;
using QUARATOR.Business.Shared;

namespace QUARATOR.Agree
{
    /// <summary>
    /// Активность графика выдачи траншей
    /// </summary>
    public class RCreditLineTranshGraphicActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Set only in the constructor and used only to build the view model, so the activity
        /// itself never reads or changes them.
        /// </summary>
        private Int32 ModeOfWork;
        private RCreditAgreeBase CrditLineAgree;
        private RTranshGraphForCreditLineAgree SelectedTransh;        

        public RCreditLineTranshGraphicActivity(IScriptState scriptState, Int32 modeOfWork, RCreditAgreeBase crditLineAgree, RTranshGraphForCreditLineAgree selectedTransh) : base(scriptState)
        {
            ModeOfWork = modeOfWork;
            CrditLineAgree = crditLineAgree;
            SelectedTransh = selectedTransh;
        }

        protected override IView OnGetView()
        {
            return new CreditLineTranshGraphicView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Passes this activity along with the stored values, so the view model gets the same
            // mode, agreement and tranche.
            return new CreditLineTranshGraphicViewModel(this, ModeOfWork, CrditLineAgree, SelectedTransh);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            base.OnStarting(activityParameters);
            // The title is set after the base start logic has run.
            ViewModel.Title = "График выдачи";
        }

        protected override void OnTerminating()
        {
            // Adds no cleanup of its own beyond the base behaviour.
            base.OnTerminating();
        }
    }
}
