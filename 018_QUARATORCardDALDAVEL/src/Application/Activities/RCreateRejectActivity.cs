/*
 * Activity that pairs RCreateRejectView with RCreateRejectViewModel. The view model is built from
 * the activity itself. S01MessageId is exposed as a bindable parameter, but OnGetViewModel does
 * not check it before building the view model.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine.Data;

using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Card.DALDAVEL.Views;



namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    public class RCreateRejectActivity : RBasePhaseActivity
    {
        #region Parametres

        [ActivityParameter(
            AlternativeName = "S01MessageId"
        )]
        public NumberWrapper S01MessageId
        {
            get;
            set;
        }

        #endregion

        public RCreateRejectActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RCreateRejectViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new RCreateRejectView();
        }
    }
}
