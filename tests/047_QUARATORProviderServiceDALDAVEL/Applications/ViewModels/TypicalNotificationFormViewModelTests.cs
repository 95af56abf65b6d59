using System.Collections.ObjectModel;
using System.Reflection;
using NUnit.Framework;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.ProviderService.Applications.ViewModels
{
	/// <summary>
	/// A form's subscription on the subscription screens: the channels checked on it are saved as
	/// their own bits of the subscription's mask.
	/// </summary>
	[TestFixture]
	public class TypicalNotificationFormViewModelTests
	{
		private static NotificationChannelViewModel Channel(NotificationChannels channel, bool isUsed)
		{
			return new NotificationChannelViewModel(new RNotificationChannel((decimal)channel, channel.ToString(), channel.ToString(), true),
				false, true, isUsed, false, channel.ToString(), (decimal)channel);
		}

		[Test]
		public void ACheckedChannelIsSavedAsItsOwnBit()
		{
			// A client subscribed by e-mail moves the form to SMS.
			TypicalNotificationFormViewModel form = new TypicalNotificationFormViewModel(null, NotificationChannelsMask.Email, false, true, null, null);
			// The form's channels, which the screen builds from the bank's typical notifications.
			typeof(TypicalNotificationFormViewModel).GetField("m_FormChannels", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form,
				new ObservableCollection<NotificationChannelViewModel> { Channel(NotificationChannels.Email, false), Channel(NotificationChannels.SMS, true) });

			form.SynchronizeChannelsCollectionWithMask();

			Assert.AreEqual(NotificationChannelsMask.SMS, form.NotificationChannelsMask);
		}
	}
}
