using QUARATOR.View.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
	/// <summary>
	/// View of a remittance's registration with its provider: the control number, the state of the request and the register buttons
	/// </summary>
	public partial class RRegisterRemittanceInProviderView : RContentControl
	{
		public RRegisterRemittanceInProviderView()
		{
			this.InitializeComponent();
		}
	}
}
