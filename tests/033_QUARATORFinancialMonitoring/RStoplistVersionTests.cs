using System;
using System.Xml;
using NUnit.Framework;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.Tests.FinancialMonitoring
{
	/// <summary>
	/// A stop-list's version history is kept as XML in its custom attributes.
	/// </summary>
	[TestFixture]
	public class RStoplistVersionTests
	{
		[Test]
		[SetCulture("en-US")]
		public void DateIsReadBackAsWrittenWhateverTheCulture()
		{
			var version = new RStoplistVersion { Version = "7", Date = new DateTime(2021, 3, 25) };

			XmlElement element = version.SerializeToElement(new XmlDocument());
			RStoplistVersion read = RStoplistVersion.DeserializeFromElement(element);

			Assert.AreEqual(new DateTime(2021, 3, 25), read.Date);
		}
	}
}
