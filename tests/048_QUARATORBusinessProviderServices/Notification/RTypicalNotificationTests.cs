using NUnit.Framework;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Collection;

namespace QUARATOR.Tests.Business.ProviderServices.Notification
{
	/// <summary>
	/// How a typical notification keeps its sent messages: not cleaned, cleaned, or the last N kept.
	/// </summary>
	[TestFixture]
	public class RTypicalNotificationTests
	{
		private static RStandardCollectionItem Mode(int id)
		{
			return new RStandardCollectionItem(id, id.ToString(), string.Empty, string.Empty);
		}

		[Test]
		public void KeptCountStaysWithTheKeepLastModeAndIsDroppedByTheOthers()
		{
			// A setting that is not in the database: nothing is loaded for it.
			var notification = new RTypicalNotification();
			notification.DisableAutoLoad = true;
			notification.KeepingMessageCount = 25m;
			Assert.AreEqual(25m, notification.KeepingMessageCount);

			notification.KeepingMessageMode = Mode(2);
			Assert.AreEqual(25m, notification.KeepingMessageCount);

			notification.KeepingMessageMode = Mode(1);
			Assert.IsNull(notification.KeepingMessageCount);

			// Back in the keep-last mode, the count has to be given again.
			notification.KeepingMessageMode = Mode(2);
			Assert.IsNull(notification.KeepingMessageCount);
		}
	}
}
