using System;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls;
using QUARATOR.Common;

namespace QUARATOR.Tests.Agree.DALDAVEL.Application.Presentations.Controls
{
	/// <summary>
	/// The rate query that the credit agreement's attributes control sends for its percent rate.
	/// </summary>
	[TestFixture]
	public class RGetPercentRateAdapterTests
	{
		[Test]
		public void TheRateQueryCarriesTheProductTypeCurrencyTermDateAndSum()
		{
			DateTime activate = new DateTime(2021, 3, 1);
			DateTime deactivate = new DateTime(2024, 3, 1);
			// Built as the control builds it: product, rate type, currency, the agreement's term,
			// its start as the date asked for, the credit sum, then the tariff defaults.
			RGetPercentRateAdapter query = new RGetPercentRateAdapter(15m, 1m, 398m, activate, deactivate, activate,
				5000m, null, 0.0M, 1.0M, null);

			var parameters = query.Parameters.Cast<RLinkPropertyParam>().ToList();
			var values = parameters.Where(p => !p._Param.IsOutput).ToDictionary(p => p._Param.Name, p => p.GetValue(query));

			Assert.AreEqual("Percent.GET_PERCENT_RATE", query.ServiceName);
			Assert.AreEqual(15m, values["P_AGRC"]);
			Assert.AreEqual(1m, values["P_RTYP"]);
			Assert.AreEqual(398m, values["P_CURC"]);
			Assert.AreEqual(activate, values["P_DTEF"]);
			Assert.AreEqual(deactivate, values["P_DTEX"]);
			Assert.AreEqual(activate, values["P_FOR_DATE"]);
			Assert.AreEqual(5000m, values["P_AGREE_SUM"]);
			Assert.IsNull(values["P_INSC"]);
			Assert.AreEqual(0m, values["P_EXPC"]);
			Assert.AreEqual(1m, values["P_TSPC"]);
			Assert.IsNull(values["P_THSS_VAL"]);
			// The rate comes back as the function's value, into PersentRate.
			Assert.AreEqual("PersentRate", parameters.Single(p => p._Param.IsOutput)._Pinfo.Name);
		}
	}
}
