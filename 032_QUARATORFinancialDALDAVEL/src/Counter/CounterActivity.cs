/*
 * Phase activity that shows a CounterView over a CounterViewModel built from itself, and carries a
 * numeric Mode parameter that the view model reads as its edit mode; a null Mode is set to 0 when
 * the phase starts.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Counter
{
    internal class CounterActivity : RBasePhaseActivity
    {
        public CounterActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        protected override IView OnGetView()
        {
            return new QUARATOR.Financial.DALDAVEL.Counter.CounterView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new CounterViewModel(this);
        }

        QUARATOR.Core.NumberWrapper _mode;
        [ActivityParameter(AlternativeName = "Режим")]
        public QUARATOR.Core.NumberWrapper Mode
        {
            // Created on first read, so callers always get a wrapper, never null, even when the
            // parameter was not supplied.
            get { return _mode ?? (_mode = new Core.NumberWrapper()); }
            set { _mode = value; }
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (Mode.IsNull)
                Mode.Value = 0;
            base.OnStarting(activityParameters);
        }
    }
}
