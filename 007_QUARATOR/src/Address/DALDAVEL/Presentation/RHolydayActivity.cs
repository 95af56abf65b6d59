/*
 * Supplies the holiday-editing phase activity: its two overridden hooks return a new holiday view
 * and a view model that receives this activity.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
	internal class RHolydayActivity : QUARATOR.Activity.Core.RBasePhaseActivity
	{
		public RHolydayActivity(IScriptState scriptState) : base(scriptState) { }

		protected override IView OnGetView()
		{
			return new RHolydayView();
		}

		protected override IViewModel OnGetViewModel()
		{
			return new RHolydayViewModel(this);
		}
	}
}
