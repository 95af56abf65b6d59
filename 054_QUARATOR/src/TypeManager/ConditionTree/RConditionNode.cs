/*
 * Represents one if/else step of a condition tree: a root function decides between the nodes in
 * IfNodes and those in ElseNodes. Either list can hold object nodes, function nodes or nested
 * conditions. Counting reachable objects, collecting used variables, refreshing functions and
 * variables, validation, error gathering, saving and deleting all recurse through both lists. The
 * node can be built from a "Node" XML element by its constructor, or loaded from the export format
 * through VirtLoadFromXML. ChildNodes is a separate view that holds at most two live RElseNode
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataAccess.Service;
using QUARATOR.Interfaces.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>Узел дерева условий </summary>
    public class RConditionNode : RFunctionNode
    {
        /// <summary>
        /// Created lazily by IfNodes; it is protected so that RRootNode can replace it when loading
        /// from XML.
        /// </summary>
        protected RNodeCollection _ifNodes;
        private RNodeCollection _elseNodes;
        /// <summary>
        /// Holds the RElseNode view; it is created on first ChildNodes access, together with a
        /// handler that caps live entries at two.
        /// </summary>
        private ObservableCollection<RElseNode> _childNodes;

        public override RFunction RootFunction
        {
            // Built once from the tree's available functions and variables, then reused for as
            // long as _rootFunction is set.
            get
            {
                if (_rootFunction == null)
                {
                    _rootFunction = RFunction.GetRootFunction(ParentTree.AvailableFunctions, ParentTree.AvailableVariables);
                    return _rootFunction;
                }
                else
                {
                    return _rootFunction;
                }
            }
        }

        public override bool NeedToSave
        {
            // Collections that were never created are treated as unchanged, so this check does not
            // create them.
            get
            {
                bool IfResult = _ifNodes != null && IfNodes.Changed;
                bool ElseResult = _elseNodes != null && ElseNodes.Changed;
                if (base.NeedToSave || ElseResult)
                {
                    return true;
                }

                else
                {
                    return IfResult;
                }
            }
        }


        /// <summary>
        /// Largest number of objects the node can return, taken as the larger of the if and else
        /// totals. Example: IfNodes with one object and ElseNodes with a condition whose branches
        /// hold two and one objects gives max(1, max(2, 1)) = 2.
        /// </summary>
        public int RealMaxObjCount { get { return Math.Max(RealMaxObjectsIf, RealMaxObjectsElse); } }
        private int RealMaxObjectsIf
        {
            get
            {
                int count = 0;
                foreach (RBaseConditionTreeNode child in IfNodes)
                {
                    count += maxObject(child);
                }
                return count;
            }
        }

        private int RealMaxObjectsElse
        {
            get
            {                
                int count = 0;
                foreach (RBaseConditionTreeNode child in this.ElseNodes)
                {
                    count += maxObject(child);
                }
                return count;
            }
        }

        /// <summary>
        /// Deleted nodes count zero. The exact-type check makes an object node or a plain function
        /// node count one, while a condition, though it is an RFunctionNode subclass, is counted
        /// through its own RealMaxObjCount.
        /// </summary>
        private int maxObject(RBaseConditionTreeNode node)
        {
            int count = 0;
            if (node.Deleted)
                return 0;

            Type magicType = node.GetType();
            if (magicType == typeof(RObjectNode) || magicType == typeof(RFunctionNode))
            {
                ++count;
            }
            else
            {
                RConditionNode tempNode = node as RConditionNode;
                if (tempNode != null)
                {
                    count += tempNode.RealMaxObjCount;
                }
            }
            return count;
        }

        /// <summary>
        /// Smallest number of objects returned: each branch sums its children and the smaller
        /// branch wins. Example: two objects under if and one under else gives 1.
        /// </summary>
        public virtual int RealMinObjCount
        {
            get
            {
                var ifcount = 0;
                var elsecount = 0;
                foreach (RBaseConditionTreeNode child in this.IfNodes)
                {
                    ifcount += minObject(child);
                }

                foreach (RBaseConditionTreeNode child in this.ElseNodes)
                {
                    elsecount += minObject(child);
                }
                return Math.Min(ifcount, elsecount);
            }
        }
        /// <summary>
        /// Same rules as maxObject, but a nested condition adds its minimum instead.
        /// </summary>
        protected int minObject(RBaseConditionTreeNode node)
        {
            int count = 0;
            if (node.Deleted)
                return 0;

            Type magicType = node.GetType();
            if (magicType == typeof(RObjectNode) || magicType == typeof(RFunctionNode))
            {
                ++count;
            }
            else
            {
                RConditionNode tempNode = node as RConditionNode;
                if (tempNode != null)
                {
                    count += tempNode.RealMinObjCount;
                }
            }
            return count;
        }

        /// <summary>
        /// Without MaxReturnCount any addition is allowed. With it, the if branch may grow only
        /// while its maximal count is below the limit, so a count of 2 with a limit of 2 gives
        /// false.
        /// </summary>
        public bool CanAddInIfNode
        {
            get
            {
                if (ParentTree.MaxReturnCount.HasValue)
                {
                    if (RealMaxObjectsIf < ParentTree.MaxReturnCount && ParentTree.MaxReturnCount.HasValue)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Same rule as CanAddInIfNode, applied to the else branch.
        /// </summary>
        public bool CanAddInElseNode
        {
            get
            {
                if (ParentTree.MaxReturnCount.HasValue)
                {
                    if (RealMaxObjectsElse < ParentTree.MaxReturnCount && ParentTree.MaxReturnCount.HasValue)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return true;
                }
            }
        }

        [LoadedCollection]
        public RNodeCollection IfNodes
        {
            get
            {
                if (this._ifNodes == null)
                {
                    // Created on demand with the if flag set.
                    _ifNodes = new RNodeCollection(ParentTree, this, true);
                }

                // The value read from IsLoaded is unused, so only the getter's own effect matters;
                // the read is skipped when this node or its tree is new.
                if (!ParentTree.New && !this.New)
                {
                    bool IsLoaded = _ifNodes.IsLoaded;
                }

                return _ifNodes;
            }
        }

        [LoadedCollection]
        public RNodeCollection ElseNodes
        {
            get
            {
                if (_elseNodes == null)
                {
                    _elseNodes = new RNodeCollection(ParentTree, this, false);
                }
                // Unlike IfNodes, this checks only this node's New flag.
                if (!this.New)
                {
                    bool IsLoaded = _elseNodes.IsLoaded;
                }
                return _elseNodes;
            }
        }

        /// <summary>
        /// Appends a non-if RElseNode; _childNodes has to exist already, and reading ChildNodes
        /// makes sure of that.
        /// </summary>
        public RElseNode AddElseNode()
        {
            RElseNode node = new RElseNode(ParentTree, true, this, false);
            _childNodes.Add(node);
            return node;
        }

        /// <summary>
        /// Returns false once a live else entry is present, which keeps the view to one else entry
        /// when callers check first.
        /// </summary>
        public bool CanAddElseNode()
        {
            foreach (var node in ChildNodes)
            {
                if (!node.IsIf && !node.Deleted)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// On first use the view gets an if entry, and also an else entry when ElseNodes is not
        /// empty.
        /// </summary>
        public ObservableCollection<RElseNode> ChildNodes
        {
            get
            {
                if (_childNodes == null)
                {
                    _childNodes = new ObservableCollection<RElseNode>();
                    _childNodes.CollectionChanged += _childNodes_CollectionChanged;
                    RElseNode node = new RElseNode(ParentTree, true, this, true);
                    _childNodes.Add(node);
                    if (ElseNodes.Count > 0) AddElseNode();
                }
                return _childNodes;
            }
        }

        /// <summary>
        /// The handler runs after the collection has changed, so an entry that breaks the limit of
        /// two live nodes is already in the list when the exception is thrown.
        /// </summary>
        void _childNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int i = 0;
            foreach (var node in _childNodes)
            {
                if (!node.Deleted)
                    i++;
            }

            if (i > 2)
                throw new Exception("Не может быть больше 2 узлов");
        }

        #region .ctors
        /// <summary>
        /// Type ID 702 marks a condition node; the XML constructor uses the same value to tell
        /// conditions from function nodes.
        /// </summary>
        public RConditionNode(RConditionTree tree, RElseNode parentNode, bool isNew)
            : base(tree, parentNode.BaseNode, isNew)
        {
            this.SetTypeID(702);

            // The if/else side is taken from the RElseNode that the node is created under.
            this.IsIf = parentNode != null ? parentNode.IsIf : true;
        }

        public RConditionNode(RConditionTree tree, RConditionNode parentNode, bool isNew)
            : base(tree, parentNode, isNew)
        {
            this.SetTypeID(702);            
        }

        internal RConditionNode(RConditionTree tree)
            : base(tree)
        {
            this.SetTypeID(702);   
        }

        /// <summary>
        /// Reads the ID, Order, IsIf and TypeID attributes, and IsIf is true only for the text "1".
        /// If an attribute is missing, the indexer returns null and reading Value throws.
        /// </summary>
        public RConditionNode(XmlNode xml, RConditionTree tree, RConditionNode parentNode)
            : base(xml, tree, parentNode)
        {
            this.ID = Convert.ToDecimal(xml.Attributes["ID"].Value);
            this.Order = Convert.ToInt32(xml.Attributes["Order"].Value);
            this.IsIf = xml.Attributes["IsIf"].Value == "1";

            this.SetTypeID(Convert.ToInt32(xml.Attributes["TypeID"].Value));

            XmlNodeList list = xml.ChildNodes;
            if (list != null && list.Count > 0)
            {
                RBaseConditionTreeNode resultNode = null;
                string type;
                foreach (XmlNode node in list)
                {
                    resultNode = null;
                    // A "Node" child with TypeID "702" becomes a nested condition and any other
                    // TypeID a function node; "ObjectNode" children become object nodes.
                    if (node.Name == "Node")
                    {
                        type = node.Attributes["TypeID"].Value;
                        if (type == "702")
                        {
                            resultNode = new RConditionNode(node, this.ParentTree, this);
                        }
                        else
                        {
                            resultNode = new RFunctionNode(node, this.ParentTree, this);
                        }
                    }
                    else if (node.Name == "ObjectNode")
                    {
                        resultNode = new RObjectNode(node, this.ParentTree, this);
                    }

                    if (resultNode != null)
                    {
                        // The child's own IsIf flag decides which branch receives it.
                        if (resultNode.IsIf)
                            this.IfNodes.Add(resultNode);
                        else
                            this.ElseNodes.Add(resultNode);
                    }
                    // The "Condition" element carries the condition text rather than a child node.
                    if (node.Name == "Condition")
                        this.XMLCondition = node.InnerText;
                }
            }


        }
        #endregion

        /// <summary>
        /// Children are deleted before the node itself.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            IfNodes.Delete(provider);
            ElseNodes.Delete(provider);
            base.VirtDelete(provider);
        }

        /// <summary>
        /// The node's own record is written before its children, whose records refer to it by
        /// ParentID; dynamic properties are recorded after all saves.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);

            IfNodes.Save(pConnection);
            ElseNodes.Save(pConnection);

            SavedPropColl.SetDinProp(this);
        }

        /// <summary>
        /// Starts with the root function's variables and appends those of each live child; the list
        /// is not deduplicated.
        /// </summary>
        public override List<IVariableDescription> GetUsingVariables(QUARATOR.Business.TypeManager.LanguagesOfScript language)
        {
            List<IVariableDescription> retult = new List<IVariableDescription>();

            retult.AddRange(RootFunction.GetUsedVariables(language));

            foreach (RBaseConditionTreeNode child in IfNodes)
            {
                if (!child.Deleted)
                    GetVariables(language, child, retult);
            }

            foreach (RBaseConditionTreeNode child in ElseNodes)
            {
                if (!child.Deleted)
                    GetVariables(language, child, retult);
            }

            return retult;
        }

        protected static void GetVariables(QUARATOR.Business.TypeManager.LanguagesOfScript language, RBaseConditionTreeNode node, List<IVariableDescription> rez)
        {
            // Conditions are tested first because RConditionNode derives from RFunctionNode, and
            // the return keeps the function branch from adding them a second time.
            RConditionNode cNode = node as RConditionNode;
            if (cNode != null)
            {
                rez.AddRange(cNode.GetUsingVariables(language));
                return;
            }

            RFunctionNode fNode = node as RFunctionNode;
            if (fNode != null)
            {
                rez.AddRange(fNode.GetUsingVariables(language));
            }
        }

        /// <summary>
        /// Refreshes the root function, then the live children, then the base node.
        /// </summary>
        internal override void ResetAvailableVariables()
        {
            RootFunction.ResetAvaiableVariables();
            foreach (RBaseConditionTreeNode child in IfNodes)
            {
                if (!child.Deleted)
                    child.ResetAvailableVariables();
            }
            foreach (RBaseConditionTreeNode child in ElseNodes)
            {
                if (!child.Deleted)
                    child.ResetAvailableVariables();
            }
            base.ResetAvailableVariables();
        }

        /// <summary>
        /// Recurses into conditions in both branches, deleted ones included; for object nodes it
        /// only reads NodeObject, so the getter's effect is the only result.
        /// </summary>
        internal void ResetAvailableObjects()
        {
            RConditionNode cNode;
            RObjectNode oNode;
            foreach (RBaseConditionTreeNode child in IfNodes)
            {
                cNode = child as RConditionNode;
                if (cNode != null)
                {
                    cNode.ResetAvailableObjects();
                }

                oNode = child as RObjectNode;
                if (oNode != null)
                {
                    var var = oNode.NodeObject;
                }
            }
            foreach (RBaseConditionTreeNode child in ElseNodes)
            {
                cNode = child as RConditionNode;
                if (cNode != null)
                {
                    cNode.ResetAvailableObjects();
                }

                oNode = child as RObjectNode;
                if (oNode != null)
                {
                    var var = oNode.NodeObject;
                }
            }
        }

        /// <summary>
        /// Only nested conditions are refreshed here; object and function children are left alone.
        /// </summary>
        internal override void ResetAvailableFunctions(System.Collections.Generic.ICollection<IFunctionDescription> availableFunctions)
        {
            RootFunction.ResetAvailableFunctions(availableFunctions);
            RConditionNode child;

            foreach (RBaseConditionTreeNode treeNode in IfNodes)
            {
                if (!treeNode.Deleted)
                {
                    child = treeNode as RConditionNode;
                    if (child != null) child.ResetAvailableFunctions(availableFunctions);
                }
            }

            foreach (RBaseConditionTreeNode treeNode in ElseNodes)
            {
                if (!treeNode.Deleted)
                {
                    child = treeNode as RConditionNode;
                    if (child != null) child.ResetAvailableFunctions(availableFunctions);
                }
            }

            base.ResetAvailableFunctions(availableFunctions);
        }

        /// <summary>
        /// A collection that was never created counts as valid. The root function is validated even
        /// when a branch fails, because its result is computed before the check.
        /// </summary>
        public override bool OldValidate()
        {
            bool ifRes = (_ifNodes == null ? true : IfNodes.Validate());
            bool elseRes = (_elseNodes == null ? true : ElseNodes.Validate());
            bool rootRes = RootFunction.OldValidate();

            if (ifRes && elseRes)
                return rootRes;

            return false;
        }

        /// <summary>
        /// Child errors get a property path made of this node's name followed by "IfNodes.",
        /// "ElseNodes." or "Condition.", with no separator in between. For a node named N1, an if
        /// error on Value becomes "N1IfNodes.Value".
        /// </summary>
        public override List<RErrorData> GetErrorsAndWarnings()
        {
            List<RErrorData> result = base.GetErrorsAndWarnings();
            foreach (RErrorData error in IfNodes.ErrorsAndWarnings)
            {
                RErrorData errorData = new RErrorData(error.Code, error.IsError, error.Text, this.Name + "IfNodes." + error.PropertyName, this.GetType().Name);
                result.Add(errorData);
            }
            foreach (RErrorData error in ElseNodes.ErrorsAndWarnings)
            {
                RErrorData errorData = new RErrorData(error.Code, error.IsError, error.Text, this.Name + "ElseNodes." + error.PropertyName, this.GetType().Name);
                result.Add(errorData);
            }

            foreach (var error in RootFunction.GetErrorsAndWarnings())
            {
                RErrorData errorData = new RErrorData(error.Code, error.IsError, error.Text, this.Name + "Condition." + error.PropertyName + Environment.NewLine, this.GetType().Name);
                result.Add(errorData);
            }

            return result;
        }




        #region Экспорт/Импорт XML
        /// <summary>
        /// Добавляем узел в XML и заполняем его значимые характеристики из базы 
        /// </summary>
        /// <param name="parent">Дерево, куда добавлем значимые характеристики</param>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            // The element name is the runtime type name, which matches the names that xmlLoadNodes
            // switches on.
            string objectType = this.GetType().Name;

            XmlElement xml_conditioNode = parent.OwnerDocument.CreateElement(objectType);
            parent.AppendChild(xml_conditioNode);

            this.AppendToXMLVGKProperties(xml_conditioNode, null, false);

            xml_conditioNode.AppendCollection(() => IfNodes);

            xml_conditioNode.AppendCollection(() => ElseNodes);

            return xml_conditioNode;
        }
        protected override void VirtLoadFromXML(XmlNode parent)
        {
            base.LoadPropertiesFromXml(parent, false);

            // Fresh collections flagged IsLoaded replace any existing ones before the XML sections
            // are read into them.
            _ifNodes = new RNodeCollection(ParentTree, this, true);
            _ifNodes.IsLoaded = true;
            _elseNodes = new RNodeCollection(ParentTree, this, false);
            _elseNodes.IsLoaded = true;

            xmlLoadNodes(parent, "IfNodes", IfNodes);
            xmlLoadNodes(parent, "ElseNodes", ElseNodes);
        }

        /// <summary>
        /// A missing section leaves the collection untouched. Whitespace nodes are skipped and any
        /// other unknown element name throws. Each child is created as non-new, with this node as
        /// parent, before it loads its own content.
        /// </summary>
        protected void xmlLoadNodes(XmlNode parent, string nodeName, RNodeCollection nodeCollection)
        {
            XmlNode function = parent.SelectSingleNode(nodeName);
            if (null == function)
                return;
            RBaseConditionTreeNode node;
            foreach (XmlNode child in function.ChildNodes)
            {
                switch (child.Name)
                {
                    case "#whitespace":
                        continue;
                    case "RObjectNode":
                        node = new RObjectNode(ParentTree, this, false);
                        break;
                    case "RConditionNode":
                        node = new RConditionNode(ParentTree, this, false);
                        break;
                    case "RFunctionNode":
                        node = new RFunctionNode(ParentTree, this, false);
                        break;
                    default:
                        throw new Exception("Неизвестный тип узла " + child.Name);
                }
                node.LoadFromXML(child);
                nodeCollection.Add(node);
            }
        }

        /// <summary>
        /// Compares without extra context by passing null to the two-argument overload.
        /// </summary>
        protected override ICompareResult VirtCompare(IComparableObject obj)
        {
            return VirtCompare(obj, null);
        }
        #endregion Экспорт/Импорт XML


        /// <summary>
        /// Nodes are equal only when they have the same runtime type, the same root function name
        /// and the same Order; branch contents are not compared.
        /// </summary>
        public override bool SimpleEquals(object obj)
        {
            bool result = false;
            if (obj != null)
            {
                Type thisType = this.GetType();

                if (thisType == obj.GetType())
                {
                    RConditionNode compareNode = obj as RConditionNode;

                    if (compareNode.RootFunction.Name == this.RootFunction.Name && compareNode.Order == Order)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Passes the request to every child in both branches, deleted ones included.
        /// </summary>
        public override void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov)
        {
            foreach (RBaseConditionTreeNode node in IfNodes)
            {
                node.RecoveryUsedObjects(allLoadedObjects, prov);
            }
            foreach (RBaseConditionTreeNode node in ElseNodes)
            {
                node.RecoveryUsedObjects(allLoadedObjects, prov);
            }
        }

        public override string ToString()
        {
            return Condition;
        }
    }
}
