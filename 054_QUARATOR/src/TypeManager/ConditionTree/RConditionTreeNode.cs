/*
 * Models the nodes of an if/else condition tree and the ordered lists that hold each node's
 * children. Each node points to its parent condition node and carries an IsIf flag that the list
 * it sits in assigns whenever the node is added or placed. RNodeCollection keeps Order equal to
 * each node's index after every insert, move and removal, and the node movement methods depend on
 * that when they pass Order values to Move as indexes. Nodes move between lists by removal and
 * insertion: removal clears ParentNode, and insertion sets ParentNode and IsIf again.
 * RFunctionNode holds its expression under a root function built on first use, and can rebuild
 * that expression from stored XML.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Data;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.TypeManager.ConditionTree
{
    #region RBaseConditionTreeNode

    /// <summary>
    /// Base for every node kind in a condition tree; it holds the parent links, the branch flag and
    /// the Order that RNodeCollection maintains.
    /// </summary>
    public abstract class RBaseConditionTreeNode : RBaseViewObject
    {
        /// <summary>
        /// Backing field for IsIf; a node counts as being in an If branch until a list or the XML
        /// constructor sets it.
        /// </summary>
        protected bool bt = true;

        public RBaseConditionTreeNode()
        {
            // Every node starts with type 702; the RFunctionNode constructors replace it with -702
            // after this constructor has run.
            SetTypeID(702);
        }

        public RBaseConditionTreeNode(RConditionTree tree) : this()
        {
            ParentTree = tree;
        }

        public RBaseConditionTreeNode(RConditionTree tree, RConditionNode parentNode, bool isNew) : this(tree)
        {
            New = isNew;
            ParentNode = parentNode;
            New = isNew;
        }

        private bool _isSelected;

        public override bool ForEdit
        {
            // Editability comes from the owning tree, so ParentTree must be set before this is
            // read; assigning ForEdit throws.
            get { return ParentTree.ForEdit; }
            set { throw new NotImplementedException(); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        private RConditionNode _parentNode;

        public RConditionNode ParentNode
        {
            get { return _parentNode; }
            set
            {
                // ParentID is derived from this value, so its change and Changed are raised along
                // with ParentNode.
                _parentNode = value;
                NotifyPropertyChanged("ParentNode");
                NotifyPropertyChanged("ParentID");
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("", "ParentID")]
        public decimal ParentID
        {
            // A node with no parent, such as a root or a node just removed from a list, reports
            // -1.
            get { return ParentNode != null ? ParentNode.ID : new decimal(-1); }
        }

        [RSavedProperty("", "IsIf")]
        public bool IsIf
        {
            get { return bt; }
            set
            {
                bt = value;
                NotifyPropertyChanged("IsIf");
                NotifyPropertyChanged("Changed");
            }
        }

        protected int _order;

        [RSavedProperty("", "Order")]
        public int Order
        {
            get { return _order; }
            set
            {
                _order = value;
                NotifyPropertyChanged(() => Order);
            }
        }

        [RSavedProperty("", "TypeID")]
        public decimal TypeID
        {
            get { return (decimal) base.TypeID; }
        }

        private RConditionTree _parentTree;

        public RConditionTree ParentTree
        {
            get { return _parentTree;  }
            // ParentTree is set only through the constructors.
            private set { _parentTree = value; }
        }

        internal virtual void ResetAvailableVariables()
        {
        }

        #region Move functions

            /// <summary>
            /// Moving left needs a grandparent to receive the node, so a node sitting directly
            /// under the root cannot move left.
            /// </summary>
            internal virtual bool CanMoveLeft()
            {
                return ParentNode != null && ParentNode.ParentNode != null;
            }

            internal virtual void MoveLeft()
            {
                if (ParentNode != null && ParentNode.ParentNode != null)
                {
                    // The grandparent is read before Remove, because RemoveItem sets this node's
                    // ParentNode to null.
                    var pr = ParentNode.ParentNode;
                    if (IsIf)
                    {
                        ParentNode.IfNodes.Remove(this);
                        // The node goes first in the grandparent's list for the same kind of
                        // branch; InsertItem then sets its ParentNode and IsIf from that list and
                        // renumbers the list.
                        pr.IfNodes.Insert(0, this);
                    }
                    else
                    {
                        ParentNode.ElseNodes.Remove(this);
                        pr.ElseNodes.Insert(0, this);
                    }
                }
            }

            /// <summary>
            /// Returns true when an earlier sibling that is not deleted exists, whatever its type;
            /// MoveRight only acts when that sibling is an RConditionNode.
            /// </summary>
            internal bool CanMoveRight()
            {
                if (ParentNode != null)
                {
                    if (IsIf)
                    {
                        return ParentNode.IfNodes.GetPrev(this) != null;
                    }
                    else
                    {
                        return ParentNode.ElseNodes.GetPrev(this) != null;
                    }
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// ParentNode is dereferenced without a check, so callers test CanMoveRight first.
            /// </summary>
            internal virtual void MoveRight()
            {
                if (IsIf)
                {
                    // The as cast yields null for a previous sibling that is not a condition node,
                    // and the node then stays where it is.
                    var pr = ParentNode.IfNodes.GetPrev(this) as RConditionNode;
                    if (pr != null)
                    {
                        ParentNode.IfNodes.Remove(this);
                        // The node becomes the first child in the matching branch of the sibling
                        // it is moved under.
                        pr.IfNodes.Insert(0, this);
                    }
                }
                else
                {
                    var pr = ParentNode.ElseNodes.GetPrev(this) as RConditionNode;
                    if (pr != null)
                    {
                        ParentNode.ElseNodes.Remove(this);
                        pr.ElseNodes.Insert(0, this);
                    }
                }
            }

            internal virtual bool CanMoveUp()
            {
                if (ParentNode != null)
                {
                    if (IsIf)
                    {
                        return ParentNode.IfNodes.GetPrev(this) != null;
                    }
                    else
                    {
                        return ParentNode.ElseNodes.GetPrev(this) != null;
                    }
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// ParentNode is used without a null check; CanMoveUp guards the call.
            /// </summary>
            internal virtual void MoveUp()
            {
                if (IsIf)
                {
                    var pr = ParentNode.IfNodes.GetPrev(this);
                    if (pr != null)
                    {
                        // Moves the previous sibling into this node's slot, and ReorderNodes then
                        // renumbers. With Orders 0, 1, 2 and this node at 2, Move(1, 2) puts the
                        // former node 1 at index 2, so this node ends with Order 1.
                        ParentNode.IfNodes.Move(pr.Order, Order);
                    }
                }
                else
                {
                    RBaseConditionTreeNode pr = ParentNode.ElseNodes.GetPrev(this);
                    if (pr != null)
                    {
                        // Same as the If branch. With Orders 0, 1, 2 (deleted) and 3 and this node
                        // at 3, Move(1, 3) gives this node Order 2 and the former node 1 Order 3.
                        ParentNode.ElseNodes.Move(pr.Order, Order);
                    }
                }
            }

            internal virtual bool CanMoveDown()
            {
                if (ParentNode != null)
                {
                    if (IsIf)
                    {
                        return ParentNode.IfNodes.GetNext(this) != null;
                    }
                    else
                    {
                        return ParentNode.ElseNodes.GetNext(this) != null;
                    }
                }
                else
                {
                    return false;
                }
            }

            internal virtual void MoveDown()
            {
                if (IsIf)
                {
                    var pr = ParentNode.IfNodes.GetNext(this);
                    if (pr != null)
                    {
                        // Moves the next sibling into this node's slot, so this node shifts one
                        // place later once ReorderNodes has run.
                        ParentNode.IfNodes.Move(pr.Order, Order);
                    }
                }
                else
                {
                    RBaseConditionTreeNode pr = ParentNode.ElseNodes.GetNext(this);
                    if (pr != null)
                    {
                        ParentNode.ElseNodes.Move(pr.Order, Order);
                    }
                }
            }
        #endregion

        #region Save and Load

            protected override XmlNode VirtAppendToXML(XmlNode parent)
            {
                return base.VirtAppendToXML(parent);
            }

            protected override void VirtLoadFromXML(XmlNode parent)
            {
                base.VirtLoadFromXML(parent);
            }

            /// <summary>
            /// Passes null as the second argument to the base comparison.
            /// </summary>
            protected override ICompareResult VirtCompare(IComparableObject obj)
            {
                return base.VirtCompare(obj, null);
            }

            protected override void VirtSave(IRSaveProvider pConnection)
            {
                base.VirtSave(pConnection);
            }

            protected override void VirtDelete(IRSaveProvider provider)
            {
                base.VirtDelete(provider);
            }

            protected override void VirtLoad(IRSaveProvider pConnection)
            {
                base.VirtLoad(pConnection);
                // After the base load, the node is passed to SavedPropColl.SetDinProp.
                SavedPropColl.SetDinProp(this);
            }
        #endregion

        /// <summary>
        /// Walks up to the root, adding one wrapper per ancestor, nearest first. Each wrapper pairs
        /// an ancestor with the IsIf of the child on the path below it, so it records which branch
        /// of that ancestor the path runs through. The root itself is never added, because the walk
        /// stops at a node without a parent.
        /// </summary>
        internal void GetAllParent(List<RBaseConditionTreeNodeWrapper> res)
        {
            if (ParentNode == null)
            {
                return;
            }
            res.Add(new RBaseConditionTreeNodeWrapper(ParentNode, IsIf));
            ParentNode.GetAllParent(res);
        }
    }
    #endregion
    #region RNodeCollection
    /// <summary>
    /// Ordered list of the child nodes in one branch of a parent node. Inserts, moves, replacements
    /// and Add all set ParentNode and IsIf on the node, and inserts, moves and removals renumber
    /// Order.
    /// </summary>
    public class RNodeCollection : RBaseViewObjCollection<RBaseConditionTreeNode>
    {
        public RNodeCollection(RConditionTree parentTree, RConditionNode parentNode, bool isIfNode)
        {
            // The isIfNode argument is stored in IsElseNodeColection, and that value becomes the
            // IsIf of every node this list receives.
            IsElseNodeColection = isIfNode;
            _parentTree = parentTree;
            ParentNode = parentNode;
        }

        private ICollectionView _collectionView;

        public bool IsElseNodeColection { get; internal set; }

        /// <summary>
        /// The nodes are in place: read from XML or saved with the tree
        /// </summary>
        public bool IsLoaded
        {
            get { return IsLoad; }
            set { IsLoad = value; }
        }

        /// <summary>
        /// The view sorts by Order and is kept so ReorderNodes can refresh it. Before the view is
        /// created, reordering does not refresh anything.
        /// </summary>
        protected override ICollectionView VirtCreateView()
        {
            ICollectionView view = base.VirtCreateView();
            view.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
            _collectionView = view;
            return view;
        }

        private void addSortDiscr()
        {
            _collectionView = CollectionViewSource.GetDefaultView(this);
            _collectionView.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
        }

        private RConditionTree _parentTree;

        public RConditionTree ParentTree
        {
            get { return _parentTree; }
            private set { _parentTree = value; }
        }

        private RConditionNode _parentNode;

        public RConditionNode ParentNode
        {
            get { return _parentNode; }
            set { _parentNode = value; }
        }

        public decimal ParentID
        {
            // Reads ParentNode.ID directly, without the -1 default that a node's own ParentID
            // uses.
            get { return ParentNode.ID; }
        }

        public void InsertResult(IBDObjectReference insObject, int index)
        {
            // Only trees whose return domain is the object domain accept object results.
            testReturnTypeIsObject();
            // The tree receives the reference by ref before the node is built, so the node wraps
            // whatever reference the tree leaves in insObject.
            ParentTree.SendBeforeInsertObject(ref insObject);
            
            RObjectNode nd = MadeRObjectNode(insObject);
            // Indexes past the end are clamped so the node is appended; with Count 3 and index 10
            // it goes in at 3.
            int i = Math.Min(this.Count, index);
            Insert(i, nd);
        }

        public RObjectNode AddResult(IBDObjectReference insObject)
        {
            testReturnTypeIsObject();
            ParentTree.SendBeforeInsertObject(ref insObject);
            
            var nd = MadeRObjectNode(insObject);
            // New results go first; InsertItem then renumbers, so the existing nodes each move one
            // Order later.
            Insert(0, nd);
            return nd;
        }

        public void InsertNode(RObjectNode insObject, int index)
        {
            testReturnTypeIsObject();
            // Parent and branch flag are assigned here and again by InsertItem after the insert.
            insObject.ParentNode = ParentNode;
            insObject.IsIf = IsElseNodeColection;
            int i = Math.Min(this.Count, index);
            base.Insert(i, insObject);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The tree is notified before the base class raises CollectionChanged to the list's
            // own subscribers.
            ParentTree.SendNodeChanded(this, EventArgs.Empty);
            base.OnCollectionChanged(e);
        }

        private void testReturnTypeIsObject()
        {
            // The message says that a node of object type cannot be added when the tree's return
            // type is not object.
            if (ParentTree.ReturnDomain != RDomainPull.ObjectDomain)
            {
                throw new NotImplementedException("Нельзя добавлять узел типа объект если возвращаемый деревом тип не объект");
            }
        }

        public RFunctionNode AddFunction(RVariable function)
        {
            // Accepted only when the tree returns Boolean, String, Number or Date and the
            // function's domain is comparable with that same domain; a tree with any other return
            // domain always takes the throwing branch.
            if ((ParentTree.ReturnDomain == RDomainPull.BooleanDomain && function.Domain.IsComparableWith(RDomainPull.BooleanDomain)) ||
                (ParentTree.ReturnDomain == RDomainPull.StringDomain && function.Domain.IsComparableWith(RDomainPull.StringDomain)) ||
                (ParentTree.ReturnDomain == RDomainPull.NumberDomain && function.Domain.IsComparableWith(RDomainPull.NumberDomain)) ||
                (ParentTree.ReturnDomain == RDomainPull.DateDomain && function.Domain.IsComparableWith(RDomainPull.DateDomain)))
            {
                // The new node is marked new and given this list's branch flag, and the function
                // becomes argument 0 of its root function.
                var insObject = new RFunctionNode(ParentTree, ParentNode, true) {IsIf = IsElseNodeColection};
                insObject.RootFunction.ReplaceArg(function, 0);
                // Resolves to this class's Add, which sets ParentNode and IsIf again after the
                // base add.
                Add(insObject);
                return insObject;
            }
            else
            {
                throw new NotImplementedException(String.Format("Нельзя добавлять  функцию возвращающую '{0}' если тип  дерева '{1}'", 
                                                                function.Domain.Name, ParentTree.ReturnDomain.Name));
            }
            
        }

        RObjectNode MadeRObjectNode(IBDObjectReference insObject)
        {
            // Built as a new node under this list's parent, carrying the list's branch flag and
            // the given reference.
            return new RObjectNode(ParentTree, ParentNode, true)
            {
                IsIf = IsElseNodeColection,
                NodeObject = insObject
            };
        }

        internal RObjectNode FindObjectNode(IObject obj)
        {
            foreach (RBaseConditionTreeNode node in this)
            {
                // Every node in the list must be an RObjectNode, or this cast throws.
                var objNode = (RObjectNode) node;
                // Matches on both object ID and type; deleted nodes are matched too, and the first
                // match wins, with null returned if none matches.
                if (objNode.ObjectID == obj.ID && objNode.ObjectType == obj.TypeID)
                {
                    return objNode;
                }
            }
            return null;
        }

        public override bool Validate()
        {
            return base.Validate();
        }

        public override void Save(IRSaveProvider pConnection)
        {
            base.Save(pConnection);
            // After a save, the list counts as loaded.
            IsLoaded = true;
        }

        public int NotDeletedCount
        {
            get
            {
                // Counts only nodes whose Deleted flag is false.
                int res = 0;
                foreach (RBaseConditionTreeNode node in this)
                {
                    if (!node.Deleted)
                    {
                        res++;
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Returns the nearest earlier node that is not deleted, or null if there is none. Orders
        /// 0, 1, 2 (deleted) and 3 with n at 3 give node 1.
        /// </summary>
        internal RBaseConditionTreeNode GetPrev(RBaseConditionTreeNode n)
        {
            RBaseConditionTreeNode pr = null;

            // Scans from the end, so the first match found is the latest node ordered before n.
            for (int i = this.Count; i > 0; i--)
            {
                RBaseConditionTreeNode node = this[i - 1];
                if (pr == null)
                {
                    // Compares Order values rather than positions, which matches the list order
                    // because ReorderNodes keeps them equal.
                    if (!node.Deleted && node.Order < n.Order)
                    {
                        pr = node;
                        break;
                    }
                }
            }
            return pr;
        }

        /// <summary>
        /// Mirror of GetPrev: the first node that is not deleted and whose Order is greater than
        /// n's, or null if there is none.
        /// </summary>
        internal RBaseConditionTreeNode GetNext(RBaseConditionTreeNode n)
        {
            RBaseConditionTreeNode nx = null;

            foreach (RBaseConditionTreeNode node in this)
            {
                if (nx == null)
                {
                    if (!node.Deleted && node.Order > n.Order)
                    {
                        nx = node;
                        break;
                    }
                }
            }
            return nx;
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            // After the move, renumbering makes each Order equal to its new index again.
            base.MoveItem(oldIndex, newIndex);
            ReorderNodes();
        }

        /// <summary>
        /// Inserts first and then sets ParentNode and IsIf, so a node moved in from another list
        /// takes on this list's parent. ReorderNodes then gives every node its index as Order.
        /// </summary>
        protected override void InsertItem(int index, RBaseConditionTreeNode item)
        {
            base.InsertItem(index, item);
            item.ParentNode = ParentNode;
            item.IsIf = IsElseNodeColection;
            ReorderNodes();
        }

        /// <summary>
        /// Rewrites Order to equal each node's index, so Order and position stay in step after
        /// every insert or move. MoveUp and MoveDown pass Order values to Move as indexes, and the
        /// sorted view reads Order, so both depend on this. Removal calls it as well.
        /// </summary>
        private void ReorderNodes()
        {
            for (int i = 0; i < Count; i++)
            {
                var node = this[i];
                node.Order = i;
            }
            if (_collectionView != null)
            {
                _collectionView.Refresh();
            }
        }

        /// <summary>
        /// A replacement takes this list's parent and branch flag, but the list is not renumbered,
        /// so the new item keeps the Order it came with.
        /// </summary>
        protected override void SetItem(int index, RBaseConditionTreeNode item)
        {
            base.SetItem(index, item);
            item.ParentNode = ParentNode;
            item.IsIf = IsElseNodeColection;
        }

        /// <summary>
        /// After base.Add, ParentNode and IsIf are assigned again on the added node.
        /// </summary>
        public void Add(RBaseConditionTreeNode node)
        {
            base.Add(node);
            node.ParentNode = ParentNode;
            node.IsIf = IsElseNodeColection;
        }

        protected override void RemoveItem(int index)
        {
            // The parent link is cleared before removal, so a node moved to another list is
            // detached until that list's InsertItem sets its new parent.
            RBaseConditionTreeNode node = this[index];
            node.ParentNode = null;
            base.RemoveItem(index);
            // Closes the gap in the numbering: removing index 0 from Orders 0, 1, 2 leaves the
            // remaining nodes at 0 and 1.
            ReorderNodes();
        }
    }
    #endregion
    #region RBaseConditionTreeNodeWrapper

    /// <summary>
    /// One step of the path that GetAllParent builds: an ancestor condition node and which of its
    /// branches the path runs through.
    /// </summary>
    class RBaseConditionTreeNodeWrapper
    {
        internal bool IsIf { get; private set; }

        internal RConditionNode ConditionTreeNode { get; private set; }

        internal RBaseConditionTreeNodeWrapper(RConditionNode conditionTreeNode, bool isIf)
        {
            ConditionTreeNode = conditionTreeNode;
            IsIf = isIf;
        }
    }
    #endregion
    #region RFunctionNode

    /// <summary>
    /// A leaf node whose content is an expression held as argument 0 of a root function; it uses
    /// type ID -702.
    /// </summary>
    public class RFunctionNode : RBaseConditionTreeNode
    {
        /// <summary>
        /// Built on demand by RootFunction or assigned from outside; XMLCondition reads this field
        /// directly so that it does not create a root.
        /// </summary>
        protected RFunction _rootFunction;
        /// <summary>
        /// XML text kept from loading; XMLCondition returns it when the tree is not editable, and
        /// ResetAvailableVariables rebuilds the root from it.
        /// </summary>
        private string _xmlCondition;

        public virtual RFunction RootFunction
        {
            get
            {
                // The first read builds a placeholder root: a non-params operator named BaseString
                // with one EmptyString parameter, both in the tree's return domain. This needs
                // ParentTree to be set.
                if (_rootFunction == null)
                {
                    RFunctionDescription func = null;
                    func = new RFunctionDescription(-1, @"BaseString", "BaseString", base.ParentTree.ReturnDomain);
                    func.Parameters.Add(new RFunctionDescription(-1, @"EmptyString", "EmptyString", base.ParentTree.ReturnDomain));
                    func.IsParams = false;
                    func.FunctionType = FunctionPresentationType.Operator;

                    _rootFunction = new RCommonFunction(func);
                    // The new root is marked loaded and is given the tree's variables and
                    // functions, so expressions placed in it can refer to them.
                    _rootFunction._IsLoad = true;
                    _rootFunction.AvailableVariables = base.ParentTree.AvailableVariables;
                    _rootFunction.AvailableFunctions = base.ParentTree.AvailableFunctions;
                    NotifyPropertyChanged(()=>Condition);
                    return _rootFunction;
                }
                return _rootFunction;
            }
            set
            {
                _rootFunction = value;
                NotifyPropertyChanged(()=>Condition);
                NotifyPropertyChanged("RootFunction");
            }
        }
        [RSavedProperty("", "XMLCondition")]
        public virtual string XMLCondition
        {
            get
            {
                // Editable trees, and nodes with no stored XML, serialize the live expression;
                // otherwise the stored text is returned unchanged.
                if (ParentTree.ForEdit || String.IsNullOrEmpty(_xmlCondition))
                {
                    // With no root yet, or a root without arguments, the result is an empty
                    // string.
                    if (_rootFunction != null && _rootFunction.Arguments != null &&
                        _rootFunction.Arguments.Count > 0)
                    {
                        return _rootFunction.Arguments[0].GetXmlSerialaze().ToString();
                    }
                    return String.Empty;
                }
                else
                {
                    return _xmlCondition;
                }
            }
            set
            {
                // Null, empty or whitespace values are ignored, so the stored XML cannot be
                // cleared through this setter.
                if (!String.IsNullOrWhiteSpace(value))
                {
                    _xmlCondition = value;
                }
            }
        }

        /// <summary>
        /// Rebuilds argument 0 from XML text and refreshes Condition; blank text leaves the node as
        /// it is.
        /// </summary>
        private void SetRoot(string value)
        {
            if (String.IsNullOrWhiteSpace(value))
            {
                return;
            }
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(value);
                XmlNode node = doc.DocumentElement;
                // Reading RootFunction builds the placeholder root if none exists yet, and the
                // parsed function replaces its argument 0 with the root as its parent.
                RootFunction.Arguments[0] = RFunction.CreateFunction(node, RootFunction);
                Condition = RootFunction.Arguments[0].GetExpression(null, LanguagesOfScript.All, false);
            }
            catch (Exception exc)
            {
                // Parse and build errors are logged together with the XML text and are not
                // rethrown, so the previous expression stays in place.
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка чтения узла XML " + value, exc));
            }
        }

        private string _condition;

        [RSavedProperty("", "Condition")]
        public virtual string Condition
        {
            get
            {
                try
                {
                    // Every read recomputes the text from argument 0, so a value assigned through
                    // the setter lasts only until the next read.
                    _condition = RootFunction.Arguments[0].GetExpression(null, LanguagesOfScript.All, false);
                }
                catch (Exception exc)
                {
                    // When the recompute fails, the error is logged and the last cached text is
                    // returned.
                    REnvironment.Current.Protocol.PutExceptionMessage(exc);
                }
                return _condition;
            }
            set
            {
                if (_condition != value)
                {
                    _condition = value;
                    NotifyPropertyChanged("Condition");
                }
            }
        }

        public override bool NeedToSave
        {
            get { return base.NeedToSave; }
        }

        /// <summary>
        /// Under an else node, the parent becomes that node's BaseNode and the branch flag is taken
        /// from it; with no parent, IsIf stays true.
        /// </summary>
        public RFunctionNode(RConditionTree tree, RElseNode parentNode, bool isNew)
            : base(tree, parentNode == null ? null : parentNode.BaseNode, isNew)
        {
            SetTypeID(-702);
            IsIf = parentNode == null ? true : parentNode.IsIf;
        }

        public RFunctionNode(RConditionTree tree, RConditionNode parentNode, bool isNew)
            : base(tree, parentNode, isNew)
        {
            SetTypeID(-702);
        }

        /// <summary>
        /// Creates a node with no parent, attached only to the tree.
        /// </summary>
        internal RFunctionNode(RConditionTree tree): base(tree)
        {
            SetTypeID(-702);
        }

        /// <summary>
        /// Loads from an XML element that must carry ID, Order, IsIf and TypeID attributes; a
        /// missing one makes the attribute lookup null and the Value read throws.
        /// </summary>
        public RFunctionNode(XmlNode xml, RConditionTree tree, RConditionNode parentNode)
            : base(tree, parentNode, true)
        {
            ID = Convert.ToDecimal(xml.Attributes["ID"].Value);
            Order = Convert.ToInt32(xml.Attributes["Order"].Value);
            // Only the text "1" means If; any other value puts the node in an Else branch.
            IsIf = xml.Attributes["IsIf"].Value == "1";
            SetTypeID(Convert.ToInt32(xml.Attributes["TypeID"].Value));

            // Only the text of Condition child elements is kept, with the last one winning. It is
            // not parsed here; SetRoot parses it when ResetAvailableVariables runs.
            XmlNodeList nodeList = xml.ChildNodes;
            if (nodeList != null && nodeList.Count > 0)
            {
                foreach (XmlNode child in nodeList)
                {
                    if (child.Name == "Condition")
                    {
                        XMLCondition = child.InnerText;
                    }
                }
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Only new or changed nodes are passed to SavedPropColl.SetDinProp before the base
            // save.
            if (New || Changed)
            {
                SavedPropColl.SetDinProp(this);
            }
            base.VirtSave(pConnection);
        }

        public virtual List<IVariableDescription> GetUsingVariables(LanguagesOfScript language)
        {
            var res = new List<IVariableDescription>();

            // Copies the root function's variables for the given language into a new list,
            // building the placeholder root first if there is none.
            res.AddRange(RootFunction.GetUsedVariables(language));
            return res;
        }

        public override bool OldValidate()
        {
            // The result is the root function's own validation, and its Error text decides whether
            // this node records or clears its RootFunction error.
            var res = RootFunction.OldValidate();
            if (String.IsNullOrEmpty(RootFunction.Error))
            {
                RemoveError("RootFunction");
            }
            else
            {
                AddError("RootFunction", "", useException: true, errorString: RootFunction.Error);
            }
            return res;
        }

        internal override void ResetAvailableVariables()
        {
            // Variables are assigned before the rebuild, so the expression parsed from the stored
            // XML is built under the tree's current variables.
            RootFunction.AvailableVariables = ParentTree.AvailableVariables;
            SetRoot(_xmlCondition);
        }

        internal virtual void ResetAvailableFunctions(ICollection<IFunctionDescription> availableFunctions)
        {
            // Hands the new function set to the root function, creating the placeholder root first
            // if none exists.
            RootFunction.ResetAvailableFunctions(availableFunctions);
        }

        public override bool SimpleEquals(object obj)
        {
            bool res = false;
            // Equal only for nodes of the same runtime type with the same root function Name and
            // the same Order; reading RootFunction builds the placeholder root on either node that
            // has none.
            if (obj != null && GetType() == obj.GetType())
            {
                var node = obj as RFunctionNode;
                if (node.RootFunction.Name == RootFunction.Name && node.Order==Order)
                {
                    res = true;
                }
            }
            return res;
        }
    }
    #endregion
}
