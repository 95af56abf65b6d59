using NUnit.Framework;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.ProviderService.Applications.ViewModels
{
	/// <summary>
	/// A notification channel on the subscription screens: its contact can be edited while the
	/// channel is used for a subscription, and while it is not used when the screen unsubscribes.
	/// </summary>
	[TestFixture]
	public class NotificationChannelViewModelTests
	{
		[Test]
		public void ASubscribingChannelTakesAContactOnlyWhileUsed()
		{
			NotificationChannelViewModel channel = new NotificationChannelViewModel(null, false, true, true, false, "Email", 1m);
			Assert.IsTrue(channel.IsContactEnabled);

			channel.IsChannelUsed = false;
			Assert.IsFalse(channel.IsContactEnabled);
		}

		[Test]
		public void AnUnsubscribingChannelTakesAContactOnlyWhileNotUsed()
		{
			NotificationChannelViewModel channel = new NotificationChannelViewModel(null, false, true, true, false, "Email", 1m);

			channel.IsUnSubscr = true;
			Assert.IsFalse(channel.IsContactEnabled);

			channel.IsChannelUsed = false;
			Assert.IsTrue(channel.IsContactEnabled);
		}
	}
}
