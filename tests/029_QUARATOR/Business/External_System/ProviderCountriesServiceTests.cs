using System;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.External_System.Service;
using QUARATOR.Common;
using QUARATOR.External_System;

namespace QUARATOR.Tests.Business.External_System
{
	/// <summary>
	/// The addressed countries of the remittance destination selection: the query is bound to the
	/// provider service the remittance is linked to and to the selection's only-actual mode.
	/// </summary>
	[TestFixture]
	public class ProviderCountriesServiceTests
	{
		private static object Sent(RServiceAdapter adapter, string name)
		{
			adapter.GetAdapterPropertys(null);
			return adapter.Parameters.Cast<RLinkPropertyParam>().Single(p => p._Param.Name == name)._Param.Value;
		}

		[Test]
		public void CountriesAreAskedOfTheLinkedServiceInTheSelectionMode()
		{
			var linked = new RAnyService { New = true, ID = 17, ProviderSysName = "Migom" };
			var countries = new RProviderAnaliticalIndicationValueCollection();
			countries.Adapter = new RGetProviderCountriesService(linked, true);
			var adapter = (RServiceAdapter)countries.Adapter;

			Assert.AreEqual("Migom", Sent(adapter, "p_sSYSN"));
			Assert.AreEqual(17m, Convert.ToDecimal(Sent(adapter, "p_nServiceID")));
			Assert.IsTrue(Convert.ToBoolean(Sent(adapter, "p_bOnlyActual")));
			Assert.IsFalse(Convert.ToBoolean(Sent(new RGetProviderCountriesService(linked, false), "p_bOnlyActual")));
		}
	}
}
