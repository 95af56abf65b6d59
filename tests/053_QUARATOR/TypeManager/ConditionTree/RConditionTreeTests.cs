/*
 * Tests RConditionTree, a tree of condition nodes and object nodes read from XML. ToXml must write
 * it back with the same attributes and branches. MadePlTree must turn it into a PL/SQL block that
 * adds each live object in order. ShowTested and SingleResult must reflect which objects a test
 * run returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NUnit.Framework;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager.ConditionTree;

namespace QUARATOR.Tests.TypeManager.ConditionTree
{
    [TestFixture]
    public class RConditionTreeTests
    {
        /// <summary>
        /// One condition node holds two object nodes: IsIf 1 puts object 10 in its if branch and
        /// IsIf 0 puts object 11 in its else branch. The condition is escaped, so its inner text is
        /// the markup &lt;F/&gt;.
        /// </summary>
        private const string TreeXml =
            "<ConditionTree ID=\"15\" TypeID=\"700\" Name=\"Tree\" MinReturnCount=\"1\" MaxReturnCount=\"1\">" +
            "<Node ID=\"1\" Order=\"0\" IsIf=\"1\" TypeID=\"702\"><Condition>&lt;F/&gt;</Condition>" +
            "<ObjectNode ID=\"2\" Order=\"0\" IsIf=\"1\" TypeID=\"-700\" ObjectID=\"10\" ObjectType=\"55\" />" +
            "<ObjectNode ID=\"3\" Order=\"0\" IsIf=\"0\" TypeID=\"-700\" ObjectID=\"11\" ObjectType=\"55\" />" +
            "</Node></ConditionTree>";

        /// <summary>
        /// Two object nodes sit directly under the root, both in the if branch, with Order 0 and 1,
        /// so object 10 should be added before object 11.
        /// </summary>
        private const string ObjectsXml =
            "<ConditionTree ID=\"16\" TypeID=\"700\" Name=\"Objects\">" +
            "<ObjectNode ID=\"4\" Order=\"0\" IsIf=\"1\" TypeID=\"-700\" ObjectID=\"10\" ObjectType=\"55\" />" +
            "<ObjectNode ID=\"5\" Order=\"1\" IsIf=\"1\" TypeID=\"-700\" ObjectID=\"11\" ObjectType=\"55\" />" +
            "</ConditionTree>";

        private static RConditionTree Load(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return new RConditionTree(document.DocumentElement, true);
        }

        [Test]
        public void XmlIsReadIntoBranchesAndWrittenBackTheSameWay()
        {
            RConditionTree tree = Load(TreeXml);

            var condition = (RConditionNode)tree.RootNode.IfNodes.Single();
            Assert.AreEqual(10m, ((RObjectNode)condition.IfNodes.Single()).ObjectID);
            Assert.AreEqual(11m, ((RObjectNode)condition.ElseNodes.Single()).ObjectID);
            // There are two possible objects, one per branch, so there is no single result.
            Assert.IsNull(tree.SingleResult);

            XmlElement written = tree.ToXml(new XmlDocument());
            Assert.AreEqual("15", written.GetAttribute("ID"));
            Assert.AreEqual("1", written.GetAttribute("MaxReturnCount"));
            XmlElement node = (XmlElement)written.SelectSingleNode("Node");
            // The condition is compared as inner text, so it must come back as the same unescaped
            // markup it was read as.
            Assert.AreEqual("<F/>", node.SelectSingleNode("Condition").InnerText);
            XmlNodeList objects = node.SelectNodes("ObjectNode");
            Assert.AreEqual("10", ((XmlElement)objects[0]).GetAttribute("ObjectID"));
            Assert.AreEqual("1", ((XmlElement)objects[0]).GetAttribute("IsIf"));
            Assert.AreEqual("11", ((XmlElement)objects[1]).GetAttribute("ObjectID"));
            Assert.AreEqual("0", ((XmlElement)objects[1]).GetAttribute("IsIf"));
        }

        [Test]
        public void PlBlockAddsTheObjectsInOrderAndLeavesDeletedNodesOut()
        {
            RConditionTree tree = Load(ObjectsXml);
            string block = tree.MadePlTree();

            StringAssert.StartsWith("DECLARE", block);
            StringAssert.Contains("PROCEDURE TreeExec IS", block);
            int first = block.IndexOf("ConditionTree.ADD_OBJECT_REF_ARR(10, 55, ConditionTree.CONDITION_TREE_REZALT);");
            int second = block.IndexOf("ConditionTree.ADD_OBJECT_REF_ARR(11, 55, ConditionTree.CONDITION_TREE_REZALT);");
            // The check is greater than zero, not just found, because the block opens with DECLARE
            // before any call.
            Assert.That(first, Is.GreaterThan(0));
            Assert.That(second, Is.GreaterThan(first));
            StringAssert.Contains("--*usingVars=", block);

            // Deleting the node of object 10 must drop its call from a freshly built block.
            tree.RootNode.IfNodes[0].Deleted = true;
            StringAssert.DoesNotContain("ADD_OBJECT_REF_ARR(10,", tree.MadePlTree());
        }

        [Test]
        public void TestResultSelectsOnlyTheNodesOfReturnedObjects()
        {
            RConditionTree tree = Load(ObjectsXml);
            var returned = new RObject(10m, 55L);
            var other = new RObject(11m, 55L);
            tree.AvailableObjects = new List<IBDObjectReference> { returned, other };

            // ShowTested marks each node whose object is in the returned list, so object 11's node
            // stays unselected while both objects still count as used.
            RConditionTree.ShowTested(new List<RObject> { returned }, tree.RootNode);

            Assert.IsTrue(tree.RootNode.IfNodes[0].IsSelected);
            Assert.IsFalse(tree.RootNode.IfNodes[1].IsSelected);
            Assert.AreEqual(2, tree.UsedObjects.Count);
            Assert.IsNull(tree.SingleResult);

            // With the other node deleted, one live object node remains, and SingleResult is the
            // very instance from AvailableObjects.
            tree.RootNode.IfNodes[1].Deleted = true;
            Assert.AreSame(returned, tree.SingleResult);
        }
    }
}
