using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Money.Applications.ViewModels;
using QUARATOR.Money.Applications.Views;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Money.Applications.Activities
{
	/// <summary>
	/// Editor phase for one exchange rate group, its currency pairs and departments; the view model
	/// reads the group ID and the delete, new and save-as-copy modes from here.
	/// </summary>
	public class RExchangeRateActivity : RBasePhaseActivity
	{
		public RExchangeRateActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		public NumberWrapper IdExchangeRate { get; set; }

		public NumberWrapper DeleteMode { get; set; }

		public NumberWrapper NewMode { get; set; }

		public NumberWrapper SaveAsCopyMode { get; set; }

		protected override IViewModel OnGetViewModel()
		{
			return new RExchangeRateViewModel(this);
		}

		protected override IView OnGetView()
		{
			return new RExchangeRateView();
		}
	}
}
