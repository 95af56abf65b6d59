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

        /// <summary>
        /// A field without a mask index after a read-only one stays editable, and a value without
        /// binary data after one with it is written back without that data.
        /// </summary>
        [Test]
        public void EachFieldKeepsItsOwnMaskAndBinaryData()
        {
            XmlDocument xsd = new XmlDocument();
            xsd.LoadXml(
                "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:x='XX'>" +
                "<xs:element name='Root'><xs:complexType><xs:sequence>" +
                "<xs:element name='AddInfo_1' type='bin_' x:incd='1' x:crnt='10' x:prnt='0' x:inds='1' x:imic='2' x:intm='Скан'/>" +
                "<xs:element name='AddInfo_2' type='str_' x:incd='2' x:crnt='20' x:prnt='0' x:inds='2' x:intm='Телефон'/>" +
                "</xs:sequence></xs:complexType></xs:element></xs:schema>");
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(
                "<Root mbst='1' mbid='7' ObjectName='Клиент' ObjectType='3'>" +
                "<AddInfo_1><Value incd='1' recn='0' prcn='0'><Info>a.pdf</Info><Binary_Data>AQID</Binary_Data></Value></AddInfo_1>" +
                "<AddInfo_1><Value incd='1' recn='1' prcn='0'><Info>b.pdf</Info></Value></AddInfo_1>" +
                "<AddInfo_2><Value incd='2' recn='0' prcn='0'><Info>111</Info></Value></AddInfo_2>" +
                "</Root>");
            XML_ reader = new XML_();
            XML_Arr fields = reader.Read(xml, xsd, false);

            Assert.IsFalse(fields.Get("1_0_0").isRed);
            Assert.IsTrue(fields.Get("2_0_0").isRed);

            XmlDocument output = reader.made_Output_XML(xml, xsd, fields);
            Assert.AreEqual("AQID", output.SelectSingleNode("//Value[@incd='1'][@recn='0']/Binary_Data").InnerText);
            Assert.AreEqual("", output.SelectSingleNode("//Value[@incd='1'][@recn='1']/Binary_Data").InnerText);
        }

        /// <summary>
        /// A long text typed in the editor with Windows line breaks is shown on one line.
        /// </summary>
        [Test]
        public void LongTextWithLineBreaksIsShownOnOneLine()
        {
            XML_Arr fields = new XML_().Read(Xml, Xsd, false);
            string text = string.Concat(Enumerable.Repeat("ab\r\n", 40));

            string shown = fields.Get("1_0_0").SetValue(text);

            StringAssert.StartsWith("ab ab ab ", shown);
            StringAssert.DoesNotContain("\n", shown);
        }

        /// <summary>
        /// Deleting an id that the list does not hold leaves the list as it was.
        /// </summary>
        [Test]
        public void DeletingAnAbsentIdKeepsTheList()
        {
            XML_Arr fields = new XML_().Read(Xml, Xsd, false);
            int count = fields.xml_types.Length;

            fields.Delete("9_0_0");
            Assert.AreEqual(count, fields.xml_types.Length);

            fields.Delete("2_1_0");
            Assert.AreEqual(count - 1, fields.xml_types.Length);
            Assert.IsNull(fields.Get("2_1_0"));
        }
    }

    [TestFixture]
    public class TextToolsTests
    {
        /// <summary>
        /// A match in which the chosen group takes no part is left as it is.
        /// </summary>
        [Test]
        public void MatchesWithoutTheGroupAreKept()
        {
            Assert.AreEqual("aX a", TextTools.RegExReplace(@"a(b)?", "X", "ab a", 1, 0));
            Assert.AreEqual("a[b] a", TextTools.RegExPasteForeAndBask(@"a(b)?", "[", "]", "ab a", 1, 0));
        }

        [Test]
        public void RowIsAddedToATable()
        {
            string[,] table = { { "1", "a" }, { "2", "b" } };

            string[,] result = TextTools.ADD(table, new[] { "3", "c" });

            Assert.AreEqual(3, result.GetLength(0));
            Assert.AreEqual(2, result.GetLength(1));
            Assert.AreEqual("b", result[1, 1]);
            Assert.AreEqual("c", result[2, 1]);
        }

        /// <summary>
        /// The word under the cursor and the line end are found from the start of the text, and
        /// the word ends before the space that follows it.
        /// </summary>
        [Test]
        public void WordAndLineEndAreFoundFromTheCursor()
        {
            Assert.AreEqual("ab", TextTools.Text_under("ab cd", 0));
            Assert.AreEqual("ab", TextTools.Text_under("ab cd", 1));
            Assert.AreEqual(2, TextTools.End_string("ab\ncd", 0));
        }
    }
}
