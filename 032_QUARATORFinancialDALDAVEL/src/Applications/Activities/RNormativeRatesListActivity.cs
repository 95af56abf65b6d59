/*
 * Data grid activity for the normative rates list that replaces the standard grid view model with
 * its own.
 */
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    internal class RNormativeRatesListActivity : DataGridActivity
    {
        #region Constructors

        public RNormativeRatesListActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {

        }

        #endregion

        #region Protected Methods

        protected override IViewModel OnGetViewModel()
        {
            base.OnGetViewModel();
            // The base method runs first and its result is discarded. The
            // RNormativeRatesListViewModel built from the inherited SqlCollection and Report is
            // stored in dataGridViewModel and also returned.
            return (dataGridViewModel = new RNormativeRatesListViewModel(this, SqlCollection, Report));
        }
        #endregion
    }
}
