/*
 * Checks a notification event through its properties: values set on them must be readable back at
 * fixed paths through GetParamValue, and IsStandart must toggle one flag bit. Each test marks the
 * event New before setting anything.
 */
using NUnit.Framework;
using QUARATOR.Business.ProviderServices.Notification;

namespace QUARATOR.Tests.Business.ProviderServices.Notification
{
	/// <summary>
	/// The settings of a notification event: its parameters go to the paths of its settings XML,
	/// and the standard mark is one bit of its flags.
	/// </summary>
	[TestFixture]
	public class RNotificationEventTests
	{
		[Test]
		public void ParametersAreWrittenToTheirPathsAndAnEmptyLimitStaysEmpty()
		{
			var notifyEvent = new RNotificationEvent();
			notifyEvent.New = true;
			notifyEvent.SystemName = "PAYMENT_DONE";
			notifyEvent.PackageID = 12;
			// A null limit is expected as an empty string at its path, while the property itself
			// still reads back as null.
			notifyEvent.AllChannelContactNumberLimit = null;

			Assert.AreEqual("PAYMENT_DONE", notifyEvent.GetParamValue("Extension/StandardParameters/SystemName"));
			Assert.AreEqual("12", notifyEvent.GetParamValue("Extension/StandardParameters/PackageID"));
			Assert.AreEqual(string.Empty, notifyEvent.GetParamValue("Extension/StandardParameters/ContactNumberLimit/All"));
			Assert.IsNull(notifyEvent.AllChannelContactNumberLimit);

			// Null set on SystemName comes back as empty text, both through the property and at
			// its path.
			notifyEvent.SystemName = null;

			Assert.AreEqual(string.Empty, notifyEvent.SystemName);
			Assert.AreEqual(string.Empty, notifyEvent.GetParamValue("Extension/StandardParameters/SystemName"));
		}

		[Test]
		public void StandardMarkChangesOnlyItsOwnBit()
		{
			var notifyEvent = new RNotificationEvent();
			notifyEvent.New = true;
			// 6 has its lowest bit clear. Setting IsStandart turns 6 into 7, and clearing it gives
			// 6 back, so the mark owns that one bit only.
			notifyEvent.Flags = 6;

			notifyEvent.IsStandart = true;
			Assert.AreEqual(7, notifyEvent.Flags);
			Assert.IsTrue(notifyEvent.IsStandart);

			notifyEvent.IsStandart = false;
			Assert.AreEqual(6, notifyEvent.Flags);
			Assert.IsFalse(notifyEvent.IsStandart);
		}
	}
}
