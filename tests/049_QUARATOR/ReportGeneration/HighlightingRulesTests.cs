using System.Linq;
using System.Text;
using System.Xml.Linq;
using NUnit.Framework;
using ReportResources = QUARATOR.ReportGeneration.Properties.Resources;

namespace QUARATOR.Tests.ReportGeneration
{
    /// <summary>
    /// The report editor's highlighting rules: read from the assembly's resources as code page 1251,
    /// a syntax definition with the rule set that the report's parameter names are added to.
    /// </summary>
    [TestFixture]
    public class HighlightingRulesTests
    {
        [Test]
        public void TheRulesAreASyntaxDefinitionWithAMainRuleSet()
        {
            string rules = Encoding.GetEncoding(1251).GetString(ReportResources.sql);

            XElement root = XDocument.Parse(rules).Root;

            Assert.AreEqual("SyntaxDefinition", root.Name.LocalName);
            Assert.IsNotNull(root.Elements(root.Name.Namespace + "RuleSet").FirstOrDefault(r => r.Attribute("name") == null));
        }
    }
}
