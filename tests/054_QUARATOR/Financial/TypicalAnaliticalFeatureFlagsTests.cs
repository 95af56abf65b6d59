using System.Xml;
using NUnit.Framework;
using QUARATOR.Financial.TypicalAnaliticalFeatures;

namespace QUARATOR.Tests.Financial
{
    /// <summary>
    /// A typical analytical feature keeps its yes/no properties as positions of one stored flag
    /// string, read on load and written back when a property is set.
    /// </summary>
    [TestFixture]
    public class TypicalAnaliticalFeatureFlagsTests
    {
        private static RTypicalAnaliticalFeature LoadFeature(string flag)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<TypicalAnaliticalFeature><Name>Терминал</Name><Flag>" + flag + "</Flag></TypicalAnaliticalFeature>");

            RTypicalAnaliticalFeature feature = new RTypicalAnaliticalFeature(10m, 2m, "TERM");
            feature.LoadFromXML(doc.DocumentElement);
            return feature;
        }

        [Test]
        public void UsedInCommissionRatesReadsBackAsSet()
        {
            RTypicalAnaliticalFeature feature = LoadFeature("0");

            feature.IsAPUsedInComissionRates = true;

            Assert.IsTrue(feature.IsAPUsedInComissionRates);
            Assert.AreEqual("1", feature.Flag);

            feature.IsAPUsedInComissionRates = false;

            Assert.IsFalse(feature.IsAPUsedInComissionRates);
            Assert.AreEqual("0", feature.Flag);
        }
    }
}
