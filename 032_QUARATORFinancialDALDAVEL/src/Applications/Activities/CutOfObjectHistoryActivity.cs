/*
 * Ties CutOfObjectHistoryView to a CutOfObjectHistoryViewModel built around this activity. It adds
 * no parameters and no start-up logic, so any further behaviour comes from RBasePhaseActivity and
 * the view model.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.Financial.Data;
using QUARATOR.Indentification;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class CutOfObjectHistoryActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Only forwards the script state to the base activity.
        /// </summary>
        public CutOfObjectHistoryActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState) :
                                                     base(scriptState)
        { }

        /// <summary>
        /// Получение модели представления для активности
        /// </summary>
        /// <returns></returns>
        #region IView Members

        protected override IView OnGetView()
        {
            return new CutOfObjectHistoryView();
        }

        #endregion

        /// <summary>
        /// Получение модели представления
        /// </summary>
        /// <returns></returns>
        #region IViewModel Members

        protected override IViewModel OnGetViewModel()
        {
            // The view model gets a reference to this activity, so it can reach the activity's
            // script state and public members.
            return new CutOfObjectHistoryViewModel(this);
        }

        #endregion

    }

}
