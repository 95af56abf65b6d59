using System.Linq;
using System.Windows.Forms;
using System.Xml;
using AddInfo;
using my;
using NUnit.Framework;

namespace QUARATOR.Tests.AddInfo
{
    /// <summary>
    /// The editor's job as WindInt runs it, less the host window: the schema and the document are read into
    /// the field structure, shown as a tree, a field is changed and the document is rebuilt for GetXML.
    /// </summary>
    [TestFixture]
    public class AddInfoTreeTests
    {
        private const string Xsd =
            "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:x='XX'>" +
            "<xs:element name='Root'><xs:complexType><xs:sequence>" +
            "<xs:element name='AddInfo_1' type='str_' x:incd='1' x:crnt='10' x:prnt='0' x:inds='1' x:intm='Фамилия'/>" +
            "<xs:element name='AddInfo_2' type='str_' x:incd='2' x:crnt='20' x:prnt='10' x:inds='2' x:intm='Телефон'/>" +
            "</xs:sequence></xs:complexType></xs:element></xs:schema>";

        private const string Xml =
            "<Root mbst='1' mbid='7' ObjectName='Клиент' ObjectType='3'>" +
            "<AddInfo_1><Value incd='1' recn='0' prcn='0'><Info>Иванов</Info></Value></AddInfo_1>" +
            "<AddInfo_2><Value incd='2' recn='0' prcn='0'><Info>111</Info></Value></AddInfo_2>" +
            "<AddInfo_2><Value incd='2' recn='1' prcn='0'><Info>222</Info></Value></AddInfo_2>" +
            "</Root>";

        [Test]
        public void ReadShowEditAndWriteBack()
        {
            XmlDocument xml = new XmlDocument();
            XmlDocument xsd = new XmlDocument();
            xml.LoadXml(Xml);
            xsd.LoadXml(Xsd);
            XML_ reader = new XML_();
            XML_Arr fields = reader.Read(xml, xsd, false);

            Assert.AreEqual("Клиент", fields.ObjectName);
            Assert.AreEqual(0, fields.Get("2_1_0").B88PRCN);
            Assert.AreEqual("222", fields.Get("2_1_0").GetValue());

            using (XmlTreeView view = new XmlTreeView(fields))
            {
                TreeView tree = view.Controls.OfType<TreeView>().Single();
                Assert.AreEqual(1, tree.Nodes.Count);
                Assert.AreEqual("Фамилия: Иванов", tree.Nodes[0].Text);
                CollectionAssert.AreEqual(new[] { "Телефон: 111", "Телефон: 222" },
                    tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                Assert.IsFalse(view.SaveChange);
            }

            fields.Get("2_1_0").SetValue("333");
            XmlDocument output = reader.made_Output_XML(xml, xsd, fields);

            XmlNodeList values = output.SelectNodes("//Value[@incd='2']");
            Assert.AreEqual(2, values.Count);
            Assert.AreEqual("333", output.SelectSingleNode("//Value[@incd='2'][@recn='1']/Info").InnerText);
            Assert.AreEqual("0", output.SelectSingleNode("//Value[@incd='2'][@recn='1']").Attributes["prcn"].Value);
        }
    }
}
