using System.Xml;
using NUnit.Framework;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// A metric and a typical named list of choice are exported to XML and read back from it; what
    /// the export writes must come back on import.
    /// </summary>
    [TestFixture]
    public class ChoiceListXmlTests
    {
        [Test]
        public void MetricXmlNamesItsChoiceList()
        {
            RMetric metric = new RMetric { New = true, Name = "M1" };
            metric.ChoiceTree = new RNamedListOfChoice(5) { New = true };

            XmlDocument document = new XmlDocument();
            document.LoadXml(metric.Xml);

            XmlNode choice = document.DocumentElement.SelectSingleNode("ChoiceTreeID");
            Assert.IsNotNull(choice);
            Assert.AreEqual("5", choice.InnerText);
        }

        [Test]
        public void TypicalListKeepsItsMetaTypeThroughXml()
        {
            RTypicalNamedListOfChoice list = new RTypicalNamedListOfChoice { New = true, Name = "T1", IdMetaType = 3 };

            XmlDocument document = new XmlDocument();
            document.LoadXml(list.Xml);
            RTypicalNamedListOfChoice loaded = new RTypicalNamedListOfChoice { New = true };
            loaded.LoadFromXML(document.DocumentElement);

            Assert.AreEqual("T1", loaded.Name);
            Assert.AreEqual(3m, loaded.IdMetaType);
        }
    }
}
