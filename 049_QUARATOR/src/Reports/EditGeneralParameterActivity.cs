/*
 * Activity that hosts the general-parameter editor. It pairs the EditGenetalParameter view with an
 * EditGeneralParameterViewModel built from ParamID the first time it is requested.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;

using QUARATOR.View.Core;

using QUARATOR.Core.OperationEngine;
namespace QUARATOR.Reports
{
    public class EditGeneralParameterActivity : RBasePhaseActivity
    {
        public NumberWrapper ParamID { get; set; }
        public EditGeneralParameterActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            base.OnStarting(parameters);
        }

        private ReportGeneration.EditGeneralParameterViewModel _myViewModel;
        private ReportGeneration.EditGeneralParameterViewModel MyViewModel
        {
            get
            {
                // Created once and then reused, so later requests return the same editor state.
                if (_myViewModel == null)
                {
                    // ParamID must be assigned before the first request; its value is converted to
                    // decimal, and a value of zero or less makes the view model create a new
                    // parameter.
                    _myViewModel = new ReportGeneration.EditGeneralParameterViewModel(this, Convert.ToDecimal(ParamID.Value));
                }
                return _myViewModel;
            }
        }

        protected override IViewModel OnGetViewModel()
        {
            return MyViewModel;
        }

        protected override IView OnGetView()
        {
            return new ReportGeneration.EditGenetalParameter();
        }
    }
}
