using System.Linq;
using NUnit.Framework;
using QUARATOR.Address.DALDAVEL;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Tests.Address.DALDAVEL
{
	/// <summary>
	/// What the address searches send to their procedures: the text the search box types (through
	/// the common search service) under the procedure's own parameter, the reference book under
	/// p_DirectoryID, and the KLADR levels as empty strings when none are given, while a missing
	/// parent stays null.
	/// </summary>
	[TestFixture]
	public class AddressSearchServicesTests
	{
		private static object Sent(RServiceAdapter adapter, string name)
		{
			adapter.GetAdapterPropertys(null);
			return adapter.Parameters.Cast<RLinkPropertyParam>().Single(p => p._Param.Name == name)._Param.Value;
		}

		[Test]
		public void TheTypedTextAndTheReferenceBookAreSentUnderTheProceduresNames()
		{
			RCanSearchByPartOfStringService search = new RFindReferenceBookAddressesService(685);
			search.WhatSearch = "Твер";

			Assert.AreEqual("Твер", Sent(search, "p_TextToFind"));
			Assert.AreEqual(685m, Sent(search, "p_DirectoryID"));
			Assert.IsNull(Sent(search, "p_StartLEVL"));
		}

		[Test]
		public void KladrLevelsNotGivenAreSentEmptyAndAMissingParentStaysNull()
		{
			var kladr = new RFindKLADRAddressesService(null, "4");
			kladr.AddressToSearch = "Ленина";

			Assert.AreEqual(string.Empty, Sent(kladr, "p_StartLEVL"));
			Assert.AreEqual("4", Sent(kladr, "p_FinishLEVL"));
			Assert.AreEqual(string.Empty, Sent(kladr, "p_StartShowLevel"));
			Assert.IsNull(Sent(kladr, "p_ParentID"));
			Assert.AreEqual("Ленина", Sent(kladr, "p_TextToFind"));
		}
	}
}
