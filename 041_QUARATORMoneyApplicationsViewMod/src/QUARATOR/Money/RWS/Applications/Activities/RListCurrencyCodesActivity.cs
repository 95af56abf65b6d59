using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Money.RWS.Applications.ViewModels;
using QUARATOR.Money.RWS.Applications.Views;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Money.RWS.Applications.Activities
{
	/// <summary>
	/// Editor phase for one currency and its currency pairs; the view model reads the currency ID and
	/// the mode flag from here.
	/// </summary>
	public class RListCurrencyCodesActivity : RBasePhaseActivity
	{
		public RListCurrencyCodesActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		public NumberWrapper CurrencyID { get; set; }

		public NumberWrapper ModeIsNew { get; set; }

		protected override IViewModel OnGetViewModel()
		{
			return new RListCurrencyCodesViewModel(this);
		}

		protected override IView OnGetView()
		{
			return new RListCurrencyCodesView();
		}
	}
}
