using QUARATOR.View.Core;

namespace QUARATOR.Money.Applications.Views
{
	/// <summary>
	/// View of an exchange rate group: its name, its currency pairs with their formulas, the
	/// departments it applies to, and the delete, save and close buttons
	/// </summary>
	public partial class RExchangeRateView : RContentControl
	{
		public RExchangeRateView()
		{
			InitializeComponent();
		}
	}
}
