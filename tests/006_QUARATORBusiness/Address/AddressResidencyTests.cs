using NUnit.Framework;
using QUARATOR.Business.Address;

namespace QUARATOR.Tests.Business.Address
{
	/// <summary>
	/// When the owner's residency changes, the address editor clears the address with a snapshot
	/// (ClearAddress(true)) and brings it back through RestoreAddress if the change is undone.
	/// </summary>
	[TestFixture]
	public class AddressResidencyTests
	{
		[Test]
		public void ResidencyChangeClearsTheAddressAndRestoreBringsItBack()
		{
			var address = new RAddress(true);
			address.City.Name = "Tver";
			address.Street.Name = "Sadovaya";
			address.House = "12";
			address.Apartment = "7";
			address.PostCode = "170000";

			address.ClearAddress(true);

			Assert.AreEqual(string.Empty, address.City.Name);
			Assert.AreEqual(string.Empty, address.House);
			Assert.AreEqual(string.Empty, address.PostCode);

			address.RestoreAddress();

			Assert.AreEqual("Tver", address.City.Name);
			Assert.AreEqual("Sadovaya", address.Street.Name);
			Assert.AreEqual("12", address.House);
			Assert.AreEqual("7", address.Apartment);
			Assert.AreEqual("170000", address.PostCode);
		}

		[Test]
		public void RestoreWithoutSnapshotChangesNothing()
		{
			var address = new RAddress(true);
			address.House = "5";

			address.RestoreAddress();
			Assert.AreEqual("5", address.House);

			address.ClearAddress(true);
			address.RestoreAddress();
			address.House = "6";
			address.RestoreAddress();
			Assert.AreEqual("6", address.House, "the snapshot is used once");
		}
	}
}
