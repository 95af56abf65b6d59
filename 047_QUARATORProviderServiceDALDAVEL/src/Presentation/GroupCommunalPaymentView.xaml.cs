using QUARATOR.View.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation
{
	/// <summary>
	/// View of a group of communal payments: the client, the recipient, the payments and their total
	/// </summary>
	public partial class GroupCommunalPaymentView : RContentControl
	{
		public GroupCommunalPaymentView()
		{
			this.InitializeComponent();
		}
	}
}
