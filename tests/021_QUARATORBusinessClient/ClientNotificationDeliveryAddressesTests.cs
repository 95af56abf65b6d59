/*
 * A new record that has IDs but no address reads as empty and needs no save, and setting SMS turns
 * both around. Clearing one SMS capability flag leaves another one set.
 */
using NUnit.Framework;
using QUARATOR.Business.Client;

namespace QUARATOR.Tests.Business.Client
{
	/// <summary>
	/// A client's notification addresses: when a record is saved, and the SMS capability bits.
	/// </summary>
	[TestFixture]
	public class ClientNotificationDeliveryAddressesTests
	{
		[Test]
		public void NewRecordIsSavedOnlyWithAnAddress()
		{
			var addresses = new ClientNotificationDeliveryAddresses(true) { ClientID = 7m, AgreeID = 3m };

			Assert.IsTrue(addresses.IsEmpty);
			Assert.IsFalse(addresses.NeedToSave);

			addresses.SMS = "+79990000000";

			Assert.IsFalse(addresses.IsEmpty);
			Assert.IsTrue(addresses.NeedToSave);
			Assert.AreEqual("+79990000000", addresses.SMSAsContactInfo.Value);
			// An unset e-mail reads as an empty string, not as null.
			Assert.AreEqual(string.Empty, addresses.EMail);
		}

		[Test]
		public void SmsCapabilitiesAreSeparateBits()
		{
			var addresses = new ClientNotificationDeliveryAddresses(true);

			addresses.IsSMSSupportMMS = true;
			addresses.IsSMSSupportCyrillic = true;
			// Clearing MMS after setting Cyrillic must keep Cyrillic's bit.
			addresses.IsSMSSupportMMS = false;

			Assert.IsFalse(addresses.IsSMSSupportMMS);
			Assert.IsTrue(addresses.IsSMSSupportCyrillic);
		}
	}
}
