using System.Collections.Generic;
using System.Text;
using NUnit.Framework;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.ExternalSystem.Applications.ViewModels
{
	/// <summary>
	/// The lists that the send-file report receives from the collected files ("MBID=7,9"): each
	/// value once, in the order first seen, comma-separated after the key.
	/// </summary>
	[TestFixture]
	public class ReportParameterListTests
	{
		[Test]
		public void EachValueIsListedOnceAfterTheKey()
		{
			StringBuilder mbid = new StringBuilder("MBID=");
			Dictionary<string, string> used = new Dictionary<string, string>();

			foreach (string sender in new[] { "7", "9", "7", "12" })
			{
				RReceivingExchangeFileCollection.AddParamValue(mbid, used, sender);
			}

			Assert.AreEqual("MBID=7,9,12", mbid.ToString());
		}

		[Test]
		public void TheSeparatorGoesOnlyBetweenParts()
		{
			StringBuilder parameters = new StringBuilder();

			RReceivingExchangeFileCollection.AppendSeparator(parameters, "MBID=7", ';');
			RReceivingExchangeFileCollection.AppendSeparator(parameters, "EFTP=3", ';');

			Assert.AreEqual("MBID=7;EFTP=3", parameters.ToString());
		}
	}
}
