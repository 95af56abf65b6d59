using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree.Service;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>
    /// Condition tree: a chain of conditions whose branches end in objects (or, for value trees,
    /// in expressions). It is evaluated on the server as one PL/SQL block built from its nodes:
    /// each condition becomes an IF, each object node adds the object to the result array, each
    /// function node adds its value.
    /// </summary>
    public class RConditionTree : RBaseViewObject, IConditionTree
    {
        /// <summary>
        /// Type of the condition tree object
        /// </summary>
        public const int ConditionTreeTypeID = 700;

        /// <summary>
        /// Prefix of the bind names given to the variables the tree uses
        /// </summary>
        private const string BindPrefix = "B";

        private RRootNode _rootNode;
        private ICollection<IVariableDescription> _availableVariables;
        private ICollection<IFunctionDescription> _availableFunctions;
        private ICollection<IBDObjectReference> _availableObjects;
        private IDomain _returnDomain;
        private int? _maxReturnCount;
        private int _minReturnCount;
        private bool _forEdit;
        private string _comment;
        private bool _isStandard;

        #region Constructors

        public RConditionTree()
        {
            SetTypeID(ConditionTreeTypeID);
            NeedUserValidate = true;
            EnableEmpty = true;
            _minReturnCount = 0;
        }

        public RConditionTree(decimal id, bool isNew, ICollection<IVariableDescription> availableVariables)
            : this()
        {
            ID = id;
            New = isNew;
            _availableVariables = availableVariables;
        }

        public RConditionTree(object model, decimal id, bool isNew, ICollection<IVariableDescription> availableVariables,
            int? maxObjectCount, int minObjectCount, FunctionTags functionTags)
            : this(id, isNew, availableVariables)
        {
            Model = model;
            _maxReturnCount = maxObjectCount;
            _minReturnCount = minObjectCount;
            AvaiableFunctionTags = functionTags;
        }

        /// <summary>
        /// Builds the tree from its XML: the attributes of the ConditionTree element and the "Node"
        /// and "ObjectNode" elements of its first level.
        /// </summary>
        public RConditionTree(XmlNode xml, bool isNew)
            : this()
        {
            New = isNew;
            ReadXml(xml);
        }

        public RConditionTree(XmlNode xml, bool isNew, ICollection<IBDObjectReference> availableObjects)
            : this(xml, isNew)
        {
            _availableObjects = availableObjects;
        }

        #endregion

        #region Events

        /// <summary>
        /// A node collection of the tree has changed
        /// </summary>
        public event EventHandler NodeChanded;

        /// <summary>
        /// An object is about to be put into the tree; a handler may replace it
        /// </summary>
        public event BeforeInsertObjectEventHandler BeforeInsertObject;

        public void SendNodeChanded(object sender, EventArgs e)
        {
            NotifyPropertyChanged("SingleResult");
            var handler = NodeChanded;
            if (handler != null)
                handler(sender, e);
        }

        public void SendBeforeInsertObject(ref IBDObjectReference insObject)
        {
            var handler = BeforeInsertObject;
            if (handler != null)
                handler(this, ref insObject);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Object that holds the tree (a view model or a provider)
        /// </summary>
        public object Model { get; private set; }

        /// <summary>
        /// Object the tree belongs to
        /// </summary>
        public object Owner { get; set; }

        /// <summary>
        /// Tags of the functions the tree offers
        /// </summary>
        public FunctionTags AvaiableFunctionTags { get; set; }

        /// <summary>
        /// The root of the tree; its If branch holds the first level of nodes
        /// </summary>
        public RRootNode RootNode
        {
            get
            {
                if (_rootNode == null)
                    _rootNode = new RRootNode(this);
                return _rootNode;
            }
        }

        /// <summary>
        /// Nodes shown by the tree view: the root alone
        /// </summary>
        public IList<RConditionNode> Nodes
        {
            get { return new List<RConditionNode> { RootNode }; }
        }

        public override bool ForEdit
        {
            get { return _forEdit; }
            set
            {
                _forEdit = value;
                NotifyPropertyChanged("ForEdit");
            }
        }

        [RSavedProperty("", "Comment")]
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Identifier and object type of the object the tree belongs to, saved with the tree
        /// </summary>
        [RSavedProperty("", "SourceID")]
        public decimal SourceID { get; set; }

        [RSavedProperty("", "SourceType")]
        public decimal SourceType { get; set; }

        [RSavedProperty("", "IsStandard")]
        public bool IsStandard
        {
            get { return _isStandard; }
            set
            {
                _isStandard = value;
                NotifyPropertyChanged("IsStandard");
            }
        }

        public IDomain ReturnDomain
        {
            get { return _returnDomain; }
            set
            {
                _returnDomain = value;
                NotifyPropertyChanged("ReturnDomain");
            }
        }

        /// <summary>
        /// Identifier of the returned domain, as it is stored
        /// </summary>
        [RSavedProperty("", "ReturnDomainID")]
        public long ReturnDomainID
        {
            get { return _returnDomain == null ? 0 : Convert.ToInt64(_returnDomain.ID); }
            set { _returnDomain = RDomainPull.GetDomain(value); }
        }

        /// <summary>
        /// Largest number of results; null for no limit
        /// </summary>
        [RSavedProperty("", "MaxReturnCount")]
        public int? MaxReturnCount
        {
            get { return _maxReturnCount; }
            set
            {
                _maxReturnCount = value;
                NotifyPropertyChanged("MaxReturnCount");
            }
        }

        [RSavedProperty("", "MinReturnCount")]
        public int MinReturnCount
        {
            get { return _minReturnCount; }
            set
            {
                _minReturnCount = value;
                NotifyPropertyChanged("MinReturnCount");
            }
        }

        /// <summary>
        /// The result of a tree that holds a single unconditional node: the object of an object
        /// node, or the condition of a function node; null for any other tree
        /// </summary>
        public object SingleResult
        {
            get
            {
                List<RBaseConditionTreeNode> nodes = RootNode.IfNodes.Where(n => !n.Deleted).ToList();
                if (nodes.Count != 1 || nodes[0] is RConditionNode)
                    return null;
                RObjectNode objectNode = nodes[0] as RObjectNode;
                if (objectNode != null)
                    return objectNode.NodeObject;
                RFunctionNode function = nodes[0] as RFunctionNode;
                return function == null ? null : function.Condition;
            }
        }

        /// <summary>
        /// An empty tree is valid
        /// </summary>
        public bool EnableEmpty { get; set; }

        /// <summary>
        /// Save checks the tree first
        /// </summary>
        public bool NeedUserValidate { get; set; }

        public bool IsEmpty
        {
            get { return RootNode.IfNodes.NotDeletedCount == 0; }
        }

        /// <summary>
        /// PL/SQL block made by the last MadePlTree
        /// </summary>
        public string PLSQLBlock { get; private set; }

        public ICollection<IVariableDescription> AvailableVariables
        {
            get { return _availableVariables; }
            set
            {
                _availableVariables = value;
                NotifyPropertyChanged("AvailableVariables");
            }
        }

        public ICollection<IFunctionDescription> AvailableFunctions
        {
            get { return _availableFunctions; }
            set
            {
                _availableFunctions = value;
                NotifyPropertyChanged("AvailableFunctions");
            }
        }

        public ICollection<IBDObjectReference> AvailableObjects
        {
            get { return _availableObjects; }
            set
            {
                _availableObjects = value;
                NotifyPropertyChanged("AvailableObjects");
            }
        }

        /// <summary>
        /// Objects of the object nodes that are not deleted
        /// </summary>
        public ICollection<IBDObjectReference> UsedObjects
        {
            get
            {
                var result = new List<IBDObjectReference>();
                foreach (RObjectNode node in GetObjectNodes(RootNode))
                {
                    if (node.NodeObject != null)
                        result.Add(node.NodeObject);
                }
                return result;
            }
        }

        #endregion

        #region Initialization

        public void Init(ICollection<IVariableDescription> availableVariables,
                    ICollection<IFunctionDescription> availableFunctions,
                    ICollection<IBDObjectReference> availableObjects,
                    IBDObjectReference owner, int minReturnCount = 1, int? maxReturnCount = null)
        {
            AvailableVariables = availableVariables;
            AvailableFunctions = availableFunctions;
            AvailableObjects = availableObjects;
            Owner = owner;
            MinReturnCount = minReturnCount;
            // With no maximum given the tree keeps its own
            if (maxReturnCount.HasValue)
                MaxReturnCount = maxReturnCount;
            ResetAvailableVariables();
            ResetAvailableObjects();
        }

        /// <summary>
        /// Hands the tree's variables to its nodes, which read their conditions again
        /// </summary>
        public void ResetAvailableVariables()
        {
            foreach (RBaseConditionTreeNode node in RootNode.IfNodes)
                node.ResetAvailableVariables();
        }

        /// <summary>
        /// Points the object nodes at the tree's available objects
        /// </summary>
        public void ResetAvailableObjects()
        {
            RootNode.ResetAvailableObjects();
        }

        /// <summary>
        /// Replaces the objects of the object nodes that were copied along with the tree
        /// </summary>
        public void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects)
        {
            RootNode.RecoveryUsedObjects(allLoadedObjects, null);
        }

        #endregion

        #region Variables

        public virtual ICollection<IVariableDescription> GetUsingVariables(LanguagesOfScript language)
        {
            return RootNode.GetUsingVariables(language);
        }

        public ICollection<string> GetUsingVariableNames(LanguagesOfScript language)
        {
            return GetUsingVariables(language).Select(v => v.Name).Distinct().ToList();
        }

        /// <summary>
        /// Gives each variable a bind name (B1, B2, ...) in the order of use; a variable used twice
        /// keeps its first name.
        /// </summary>
        public Dictionary<string, IVariableDescription> MadeBindNames(ICollection<IVariableDescription> usingVariables)
        {
            var result = new Dictionary<string, IVariableDescription>();
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IVariableDescription variable in usingVariables)
            {
                if (variable == null || !names.Add(variable.Name))
                    continue;
                result.Add(BindPrefix + (result.Count + 1).ToString(CultureInfo.InvariantCulture), variable);
            }
            return result;
        }

        /// <summary>
        /// Appends the list of bind names and their variables after the block, as
        /// "--*usingVars=B1:NAME;B2:NAME2", so the server knows which value goes to which bind.
        /// </summary>
        public static void ApendUsingVars(Dictionary<string, IVariableDescription> usingVariablesBindNames, StringBuilder block)
        {
            block.Append("--*usingVars=");
            block.Append(String.Join(";", usingVariablesBindNames.Select(p => p.Key + ":" + p.Value.Name)));
            block.AppendLine();
        }

        #endregion

        #region PL/SQL

        /// <summary>
        /// Makes the PL/SQL block that evaluates the tree
        /// </summary>
        public virtual String MadePlTree()
        {
            Dictionary<string, IVariableDescription> bindNames = MadeBindNames(GetUsingVariables(LanguagesOfScript.PL));
            var block = new StringBuilder(500);
            block.AppendLine("DECLARE");
            List<string> procedure = MakeProcedure("TreeExec", Name, "", "", bindNames);
            block.AppendLine(procedure[0]);
            block.AppendLine("BEGIN");
            block.AppendLine(procedure[1]);
            block.AppendLine("END;");
            ApendUsingVars(bindNames, block);
            PLSQLBlock = block.ToString();
            return PLSQLBlock;
        }

        /// <summary>
        /// Makes a procedure that walks the tree: [0] is its text, [1] its call.
        /// </summary>
        /// <param name="name">Procedure name</param>
        /// <param name="description">Comment put at its head</param>
        /// <param name="varBlock">Declarations added to the procedure's own</param>
        /// <param name="addProcParam">Parameters of the procedure, each followed by a comma</param>
        /// <param name="usingVariablesBindNames">Bind names of the variables</param>
        public List<string> MakeProcedure(string name, string description, string varBlock, string addProcParam,
            Dictionary<string, IVariableDescription> usingVariablesBindNames)
        {
            string parameters = (addProcParam ?? String.Empty).Trim().TrimEnd(',');
            var text = new StringBuilder(500);
            text.Append("PROCEDURE ").Append(name);
            if (parameters.Length > 0)
                text.Append("(").Append(parameters).Append(")");
            text.AppendLine(" IS");
            if (!String.IsNullOrEmpty(description))
                text.Append("-- ").AppendLine(description.Replace(Environment.NewLine, " "));
            text.AppendLine("REZ NUMBER := ConditionTree.CONDITION_TREE_REZALT;");
            if (!String.IsNullOrEmpty(varBlock))
                text.AppendLine(varBlock);
            text.AppendLine("BEGIN");
            AppendNodes(text, RootNode.IfNodes, usingVariablesBindNames);
            text.AppendLine("NULL;");
            text.Append("END ").Append(name).Append(";");
            return new List<string> { text.ToString(), name + ";" };
        }

        /// <summary>
        /// Writes the nodes of one branch in their order; deleted nodes are left out
        /// </summary>
        private void AppendNodes(StringBuilder text, IEnumerable<RBaseConditionTreeNode> nodes,
            Dictionary<string, IVariableDescription> bindNames)
        {
            foreach (RBaseConditionTreeNode node in nodes.Where(n => !n.Deleted).OrderBy(n => n.Order))
            {
                RConditionNode condition = node as RConditionNode;
                RObjectNode objectNode = node as RObjectNode;
                RFunctionNode function = node as RFunctionNode;
                if (condition != null)
                {
                    text.Append("IF ").Append(GetPlExpression(condition, bindNames)).AppendLine(" THEN");
                    AppendNodes(text, condition.IfNodes, bindNames);
                    text.AppendLine("NULL;");
                    text.AppendLine("ELSE");
                    AppendNodes(text, condition.ElseNodes, bindNames);
                    text.AppendLine("NULL;");
                    text.AppendLine("END IF;");
                }
                else if (objectNode != null)
                {
                    GetPlValue(text, objectNode);
                }
                else if (function != null)
                {
                    text.AppendFormat("ConditionTree.ADD_STRING_ARR({0},REZ);", GetPlExpression(function, bindNames)).AppendLine();
                }
            }
        }

        private static string GetPlExpression(RFunctionNode node, Dictionary<string, IVariableDescription> bindNames)
        {
            return node.RootFunction.Arguments[0].GetExpression(bindNames, LanguagesOfScript.PL, true);
        }

        /// <summary>
        /// Writes what an object node adds to the result
        /// </summary>
        protected virtual void GetPlValue(StringBuilder rez, RObjectNode objectNode)
        {
            rez.AppendFormat(CultureInfo.InvariantCulture, "ConditionTree.ADD_OBJECT_REF_ARR({0}, {1}, ConditionTree.CONDITION_TREE_REZALT);",
                objectNode.ObjectID, objectNode.ObjectType).AppendLine();
        }

        #endregion

        #region Execution

        public IList<IBDObjectReference> Execute(IList<INamedValue> attributeValues)
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                return Execute(provider, attributeValues);
            }
        }

        /// <summary>
        /// Evaluates the tree on the server with the given values of its variables and returns the
        /// objects of the object nodes it reaches, in the order the server gives them.
        /// </summary>
        public IList<IBDObjectReference> Execute(IRSaveProvider provider, IList<INamedValue> attributeValues)
        {
            var result = new List<IBDObjectReference>();
            if (IsEmpty)
                return result;
            string block = MadePlTree();
            string values = SerializeValues(GetUsingVariables(LanguagesOfScript.PL), attributeValues);
            DataTable table = new RConditionTreeExecuteService(block, values).ReadCollection(provider);
            List<RObjectNode> objectNodes = GetObjectNodes(RootNode).ToList();
            foreach (DataRow row in table.Rows)
            {
                decimal id = Convert.ToDecimal(row["OBJID"]);
                long typeID = Convert.ToInt64(row["TYPEID"]);
                RObjectNode node = objectNodes.FirstOrDefault(n => n.ObjectID == id && n.ObjectType == typeID);
                if (node != null && node.NodeObject != null)
                    result.Add(node.NodeObject);
            }
            return result;
        }

        /// <summary>
        /// Writes the values of the used variables as "NAME:value" pairs joined by ';'; dates as
        /// dd.MM.yyyy, numbers with a point. A used variable with no value is written empty.
        /// </summary>
        internal static string SerializeValues(ICollection<IVariableDescription> usingVariables, IList<INamedValue> values)
        {
            var pairs = new List<string>();
            foreach (string name in usingVariables.Select(v => v.Name).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                INamedValue value = values == null ? null : values.FirstOrDefault(v => String.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
                pairs.Add(name + ":" + FormatValue(value == null ? null : value.Value));
            }
            return String.Join(";", pairs);
        }

        private static string FormatValue(object value)
        {
            IDataWrapper wrapper = value as IDataWrapper;
            if (wrapper != null)
                value = wrapper.IsNull ? null : wrapper.GetValue();
            if (value == null || value == DBNull.Value)
                return String.Empty;
            if (value is DateTime)
                return ((DateTime)value).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
            if (value is bool)
                return (bool)value ? "1" : "0";
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        /// <summary>
        /// Runs the tree with the test values and marks the object nodes it returns
        /// </summary>
        public virtual List<RObject> Test(RTestValues test)
        {
            var result = new List<RObject>();
            ICollection<IVariableDescription> usingVariables = GetUsingVariables(LanguagesOfScript.PL);
            var values = new List<INamedValue>();
            foreach (RVariable variable in test)
            {
                if (usingVariables.Any(v => String.Equals(v.Name, variable.Name, StringComparison.OrdinalIgnoreCase)))
                    values.Add(variable);
            }
            try
            {
                foreach (IBDObjectReference obj in Execute(values))
                {
                    RObject rObject = obj as RObject;
                    if (rObject != null)
                        result.Add(rObject);
                }
                ShowTested(result, RootNode);
            }
            catch (Exception ex)
            {
                REnvironment.Current.Protocol.PutDebugMessage(String.Format(" PL блок\n  {0}", PLSQLBlock));
                REnvironment.Current.ShowExceptionMessage("Ошибка выполнения дерева", ex);
            }
            return result;
        }

        /// <summary>
        /// Selects the object nodes under the node whose objects are in the result, and clears
        /// the selection of the others
        /// </summary>
        public static void ShowTested(List<RObject> result, RConditionNode node)
        {
            foreach (RObjectNode objectNode in GetObjectNodes(node))
            {
                objectNode.IsSelected = objectNode.NodeObject != null &&
                    result.Any(r => r != null && r.ID == objectNode.NodeObject.ID && r.TypeID == objectNode.NodeObject.TypeID);
            }
        }

        private static IEnumerable<RObjectNode> GetObjectNodes(RConditionNode node)
        {
            IEnumerable<RBaseConditionTreeNode> children = node is RRootNode
                ? node.IfNodes.Cast<RBaseConditionTreeNode>()
                : node.IfNodes.Cast<RBaseConditionTreeNode>().Concat(node.ElseNodes.Cast<RBaseConditionTreeNode>());
            foreach (RBaseConditionTreeNode child in children)
            {
                if (child.Deleted)
                    continue;
                RObjectNode objectNode = child as RObjectNode;
                if (objectNode != null)
                    yield return objectNode;
                RConditionNode condition = child as RConditionNode;
                if (condition != null)
                {
                    foreach (RObjectNode inner in GetObjectNodes(condition))
                        yield return inner;
                }
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks that the tree is filled when it must be, and that the number of objects it can
        /// return keeps within the limits; what is wrong goes to the errors of the tree
        /// </summary>
        public override void ValidateProp()
        {
            RemoveError("ConditionTree");
            if (IsEmpty)
            {
                if (!EnableEmpty)
                    AddError("ConditionTree", "Empty", useException: false, errorString: "Дерево не заполнено");
            }
            else if (ReturnDomain == null || ReturnDomain.IsObject)
            {
                if (RootNode.RealMinObjCount < MinReturnCount)
                    AddError("ConditionTree", "MinReturnCount", useException: false,
                        errorString: String.Format("Дерево может вернуть меньше {0} объектов", MinReturnCount));
                if (MaxReturnCount.HasValue && RootNode.RealMaxObjCount > MaxReturnCount.Value)
                    AddError("ConditionTree", "MaxReturnCount", useException: false,
                        errorString: String.Format("Дерево может вернуть больше {0} объектов", MaxReturnCount.Value));
            }
            NotifyPropertyChanged("Error");
        }

        /// <summary>
        /// True when neither the tree nor its nodes have errors
        /// </summary>
        public override bool OldValidate()
        {
            ValidateProp();
            bool nodesValid = RootNode.OldValidate();
            return base.OldValidate() && nodesValid;
        }

        #endregion

        #region Save and Load

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            try
            {
                base.VirtLoad(pConnection);
            }
            catch (RDBNotFoundException ex)
            {
                throw new RConditionTreeNotFoundException(ID, ex);
            }
            SavedPropColl.SetDinProp(this);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (NeedUserValidate && !Deleted && !OldValidate())
                throw new RGeneralException(Error);
            if (New || Changed)
                SavedPropColl.SetDinProp(this);
            base.VirtSave(pConnection);
            if (!Deleted)
                RootNode.Save(pConnection);
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            RootNode.IfNodes.Delete(provider);
            base.VirtDelete(provider);
        }

        public override bool NeedToSave
        {
            get { return base.NeedToSave || RootNode.NeedToSave; }
        }

        /// <summary>
        /// Reads the attributes of the ConditionTree element and its first level of nodes
        /// </summary>
        private void ReadXml(XmlNode xml)
        {
            ID = Convert.ToDecimal(Attribute(xml, "ID") ?? "0", CultureInfo.InvariantCulture);
            Name = Attribute(xml, "Name");
            _comment = Attribute(xml, "Comment");
            _isStandard = Attribute(xml, "IsStandard") == "1";
            string domain = Attribute(xml, "ReturnDomainID");
            if (!String.IsNullOrEmpty(domain))
                _returnDomain = RDomainPull.GetDomain(Convert.ToInt64(domain, CultureInfo.InvariantCulture));
            string min = Attribute(xml, "MinReturnCount");
            if (!String.IsNullOrEmpty(min))
                _minReturnCount = Convert.ToInt32(min, CultureInfo.InvariantCulture);
            string max = Attribute(xml, "MaxReturnCount");
            _maxReturnCount = String.IsNullOrEmpty(max) ? (int?)null : Convert.ToInt32(max, CultureInfo.InvariantCulture);
            foreach (XmlNode child in xml.ChildNodes)
            {
                RBaseConditionTreeNode node = null;
                if (child.Name == "Node")
                {
                    if (Attribute(child, "TypeID") == "702")
                        node = new RConditionNode(child, this, RootNode);
                    else
                        node = new RFunctionNode(child, this, RootNode);
                }
                else if (child.Name == "ObjectNode")
                {
                    node = new RObjectNode(child, this, RootNode);
                }
                if (node != null)
                    RootNode.IfNodes.Add(node);
            }
        }

        private static string Attribute(XmlNode xml, string name)
        {
            XmlAttribute attribute = xml.Attributes == null ? null : xml.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>
        /// Writes the tree in the form the XML constructor reads
        /// </summary>
        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement tree = document.CreateElement("ConditionTree");
            tree.SetAttribute("ID", ID.ToString(CultureInfo.InvariantCulture));
            tree.SetAttribute("TypeID", ConditionTreeTypeID.ToString(CultureInfo.InvariantCulture));
            tree.SetAttribute("Name", Name ?? String.Empty);
            tree.SetAttribute("Comment", Comment ?? String.Empty);
            tree.SetAttribute("IsStandard", IsStandard ? "1" : "0");
            tree.SetAttribute("ReturnDomainID", ReturnDomainID.ToString(CultureInfo.InvariantCulture));
            tree.SetAttribute("MinReturnCount", MinReturnCount.ToString(CultureInfo.InvariantCulture));
            if (MaxReturnCount.HasValue)
                tree.SetAttribute("MaxReturnCount", MaxReturnCount.Value.ToString(CultureInfo.InvariantCulture));
            WriteNodes(tree, RootNode.IfNodes);
            return tree;
        }

        private static void WriteNodes(XmlElement parent, IEnumerable<RBaseConditionTreeNode> nodes)
        {
            XmlDocument document = parent.OwnerDocument;
            foreach (RBaseConditionTreeNode node in nodes.Where(n => !n.Deleted).OrderBy(n => n.Order))
            {
                RObjectNode objectNode = node as RObjectNode;
                RFunctionNode function = node as RFunctionNode;
                if (objectNode == null && function == null)
                    continue;
                XmlElement element = document.CreateElement(objectNode != null ? "ObjectNode" : "Node");
                element.SetAttribute("ID", node.ID.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("Order", node.Order.ToString(CultureInfo.InvariantCulture));
                element.SetAttribute("IsIf", node.IsIf ? "1" : "0");
                element.SetAttribute("TypeID", node.TypeID.ToString(CultureInfo.InvariantCulture));
                if (objectNode != null)
                {
                    element.SetAttribute("ObjectID", objectNode.ObjectID.ToString(CultureInfo.InvariantCulture));
                    element.SetAttribute("ObjectType", objectNode.ObjectType.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    XmlElement condition = document.CreateElement("Condition");
                    condition.InnerText = function.XMLCondition;
                    element.AppendChild(condition);
                    RConditionNode conditionNode = node as RConditionNode;
                    if (conditionNode != null)
                    {
                        WriteNodes(element, conditionNode.IfNodes);
                        WriteNodes(element, conditionNode.ElseNodes);
                    }
                }
                parent.AppendChild(element);
            }
        }

        #endregion
    }

    /// <summary>
    /// Handler that may replace an object before it is put into a condition tree
    /// </summary>
    public delegate void BeforeInsertObjectEventHandler(object sender, ref IBDObjectReference insObject);
}
