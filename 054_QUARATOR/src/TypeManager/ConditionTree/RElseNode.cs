/*
 * Represents one branch of a condition node. IsIf chooses whether the branch stands for the base
 * node's If children or its Else children, and CanAdd and ChildNodes pass through to that side.
 * Deleting the branch marks its children deleted. XML save writes the branch's properties and then
 * that child collection, and XML load reads them back in the same order.
 */
using QUARATOR.Core;
using QUARATOR.Common;
using System.Linq.Expressions;
using QUARATOR.Business.TypeManager.Report;
using System.Xml;
namespace QUARATOR.TypeManager.ConditionTree
{
    public class RElseNode : RBaseConditionTreeNode
    {
        private bool _isIf;
        [RSavedProperty("IsIf")]
        public bool IsIf { get { return _isIf; } internal set { _isIf = value; } }
        private RConditionNode _baseNode;
        public RConditionNode BaseNode
        {
            get { return _baseNode; }
            set { _baseNode = value;}
        }

        public bool CanAdd
        {
            get
            {
                // Neither the branch nor its children are stored here. Both properties ask
                // BaseNode each time, so the result follows the base node and needs BaseNode to be
                // set.
                return IsIf ? BaseNode.CanAddInIfNode : BaseNode.CanAddInElseNode;
            }
        }

        public RNodeCollection ChildNodes
        {
            get
            {
                return IsIf ? BaseNode.IfNodes : BaseNode.ElseNodes;
            }
        }

        public RElseNode(RConditionTree tree, bool IsNew, RConditionNode baseNode, bool iif):base(tree, baseNode, IsNew)
        {
            BaseNode = baseNode;
            _isIf = iif;
        }

        protected override void OnDeletedChanged()
        {
            base.OnDeletedChanged();
            // Children are marked deleted only when the branch becomes deleted. Clearing Deleted
            // later does not mark them back.
            if (Deleted)
            {
                ChildNodes.MarkDeleted();
            }
        }

        protected override System.Xml.XmlNode VirtAppendToXML(System.Xml.XmlNode parent)
        {
            AppendToXMLVGKProperties(parent);
            // The collection is passed as a lambda, so ChildNodes is resolved through IsIf and
            // BaseNode when AppendCollection runs.
            parent.AppendCollection(() => ChildNodes);
            return parent;
        }

        protected override void VirtLoadFromXML(System.Xml.XmlNode parent)
        {
            LoadPropertiesFromXml(parent, false);
            parent.LoadCollection(() => ChildNodes);
        }

        protected override QUARATOR.Business.Core.ICompareResult VirtCompare(QUARATOR.Business.Core.IComparableObject obj)
        {
            return base.VirtCompare(obj);
        }
    }
}
