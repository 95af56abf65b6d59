using QUARATOR.View.Core;

namespace QUARATOR.Money.RWS.Applications.Views
{
	/// <summary>
	/// View of a currency of the currency list: its codes, names and precision, its currency pairs,
	/// and the delete and save buttons
	/// </summary>
	public partial class RListCurrencyCodesView : RContentControl
	{
		public RListCurrencyCodesView()
		{
			InitializeComponent();
		}
	}
}
