/*
 * Models one node of a tree owned by a TreeList. Each TreeNode holds a tag object, its expansion
 * and selection flags, and its children in a NodeCollection, which keeps every child's Parent and
 * Index consistent on insert and remove. When a node has a ChildrenSource, that source's
 * collection events become TreeList calls that insert new child nodes at computed row positions,
 * drop the rows of removed children, or rebuild all children on other changes. NextNode,
 * BottomNode and NextVisibleNode walk siblings and ancestors in pre-order, and AllVisibleChildren
 * uses them to list only the descendants reached through expanded nodes. Notifications for
 * IsExpandable, HasChildren and the parent's IsAnyChildExpandable are raised whenever children or
 * expansion change, so bound views re-read them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;
using QUARATOR.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// 树节点
    /// </summary>
    public sealed class TreeNode : RDisposableObject
    {
        /// <summary>
        /// Owning tree. Every child-collection event and expansion change is forwarded to it, so it
        /// must stay set until disposal clears it.
        /// </summary>
        private TreeList _tree;
        /// <summary>
        /// Set only by NodeCollection when this node is inserted into or removed from another
        /// node's children.
        /// </summary>
        private TreeNode _parent;
        /// <summary>
        /// Observable source whose collection changes are mirrored into Children. The setter shows
        /// how the handlers are attached.
        /// </summary>
        private System.Collections.Specialized.INotifyCollectionChanged _childrenSource;

        /// <summary>
        /// Position within the parent's Children, or -1 while the node is in no collection.
        /// </summary>
        private int _index;
        /// <summary>
        /// Written only through AssignIsExpanded. The IsExpanded setter leaves the write to the
        /// tree.
        /// </summary>
        private bool _isExpanded;
        private bool _isSelected;
        private object _tag;

        private System.Collections.ObjectModel.Collection<TreeNode> _children;
        /// <summary>
        /// Read-only view over the same list as _children, so public callers see every change but
        /// cannot add or remove nodes.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<TreeNode> _nodes;

        internal TreeNode(TreeList tree, object tag)
        {
            if (tree == null)
            {
                throw new System.ArgumentNullException("tree");
            }

            _tree = tree;

            // The collection takes this node as owner, so every inserted child gets this node as
            // its Parent.
            _children = new NodeCollection(this);
            _nodes = new System.Collections.ObjectModel.ReadOnlyCollection<TreeNode>(_children);
            _tag = tag;

            // An observable tag is watched so that any property change on it, whatever the
            // property's name, re-raises IsExpandable.
            if (tag is System.ComponentModel.INotifyPropertyChanged)
            {
                (tag as System.ComponentModel.INotifyPropertyChanged).PropertyChanged +=
                    new System.ComponentModel.PropertyChangedEventHandler(ObservableObject_PropertyChanged);
            }

            // -1 marks a node not yet placed. NodeCollection.InsertItem assigns the real index.
            this._index = -1;

        }

        /// <summary>
        /// 属性更改
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void ObservableObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => IsExpandable);
        }

        /// <summary>
        /// On direct disposal the node clears its tree and parent links, unhooks its event sources,
        /// and then disposes its child nodes recursively before the base class finishes.
        /// </summary>
        protected override void Disposing(bool bDirectlyDispose)
        {
            if (bDirectlyDispose)
            {
                _tree = null;
                _parent = null;

                // Tag is still set at this point, so the setter detaches both the collection
                // handler and the tag handler it added with the source. After that, neither the
                // source nor the tag calls back into a node that has no tree.
                ChildrenSource = null;

                if (Tag is System.ComponentModel.INotifyPropertyChanged)
                {
                    (Tag as System.ComponentModel.INotifyPropertyChanged).PropertyChanged -=
                        ObservableObject_PropertyChanged;
                }

                _tag = null;

                if (_children != null)
                {
                    foreach (TreeNode node in _children)
                    {
                        node.Dispose();
                    }
                    _children = null;
                }

                if (_nodes != null)
                {
                    foreach (TreeNode node in _nodes)
                    {
                        node.Dispose();
                    }
                    _nodes = null;
                }
            }

            base.Disposing(bDirectlyDispose);
        }

        internal TreeList Tree
        {
            get
            {
                return this._tree;
            }
        }

        /// <summary>
        /// Setting a source always unhooks the previous one before hooking the new one, so
        /// assigning the same source again does not stack collection handlers. Assigning null only
        /// unhooks.
        /// </summary>
        internal System.Collections.Specialized.INotifyCollectionChanged ChildrenSource
        {
            get
            {
                return this._childrenSource;
            }
            set
            {
                // The tag is read before the swap, so the handler removed from it is the one that
                // was added together with the old source.
                var observableObject = Tag as System.ComponentModel.INotifyPropertyChanged;

                if (_childrenSource != null)
                {
                    _childrenSource.CollectionChanged -=
                        new NotifyCollectionChangedEventHandler(ChildrenChanged);

                    if (observableObject != null)
                    {
                        observableObject.PropertyChanged -=
                            new System.ComponentModel.PropertyChangedEventHandler(ObservableObject_PropertyChanged);
                    }
                }

                _childrenSource = value;

                if (_childrenSource != null)
                {
                    _childrenSource.CollectionChanged +=
                        new NotifyCollectionChangedEventHandler(ChildrenChanged);

                    if (observableObject != null)
                    {
                        observableObject.PropertyChanged +=
                            new System.ComponentModel.PropertyChangedEventHandler(ObservableObject_PropertyChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Kept in step by NodeCollection. PreviousNode and NextNode rely on it to find siblings in
        /// Parent.Nodes.
        /// </summary>
        public int Index
        {
            get
            {
                return this._index;
            }
            internal set
            {
                this._index = value;
            }
        }

        /// <summary>
        /// True when every ancestor is expanded. The node's own IsExpanded does not matter, and a
        /// node without a parent is always visible.
        /// </summary>
        internal bool IsVisible
        {
            get
            {
                TreeNode node = Parent;

                while (node != null)
                {
                    if (!node.IsExpanded)
                    {
                        return false;
                    }
                    node = node.Parent;
                }

                return true;
            }
        }

        //
        // 摘要:
        //     Gets a value that indicates whether this node has been expanded once. Since
        //     this flag only exists when virtulization is used, it is redundant to use it
        //     when it's not the case.
        //
        // 返回结果:
        //     true if this was expanded once; otherwise, false.
        public bool IsExpandedOnce { get; internal set; }

        /// <summary>
        /// 判断是否有子节点。
        /// </summary>
        public bool HasChildren
        {
            // Existing child nodes answer first. Otherwise the tree is asked whether this node has
            // children, so a node whose Children list is still empty can report true.
            get
            {
                // 如果Children不为空并且Children.Count大于0。
                if ((Children != null && Children.Count > 0)
                    // 或者Tree不为空。
                    || (Tree != null &&
                    // 并且此节点有子节点。
                    Tree.HasChildren(this)))
                {
                    return true;
                }
                return false;
            }
        }

        //
        // IsExpanded：节点是否已展开
        //
        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }
            // Only an actual change has an effect. The tree applies the expansion, and then
            // IsExpanded, IsExpandable and the parent's IsAnyChildExpandable are re-raised.
            set
            {
                if (value != IsExpanded)
                {
                    Tree.SetIsExpanded(this, value);
                    RaisePropertyChanged(() => IsExpanded);
                    RaisePropertyChanged(() => IsExpandable);

                    if (Parent != null)
                    {
                        Parent.RaisePropertyChanged(nameof(IsAnyChildExpandable));
                    }
                }
            }
        }

        /// <summary>
        /// Sets the flag without notifications and without calling back into the tree, unlike the
        /// IsExpanded setter.
        /// </summary>
        internal void AssignIsExpanded(bool value)
        {
            this._isExpanded = value;
        }

        //
        // 摘要:
        //     Gets a value that indicates whether the node can be expanded. Valid even when
        //     Children is null.
        //
        // 返回结果:
        //     true if the node can be expanded; otherwise, false.
        public bool IsExpandable
        {
            get
            {
                return (HasChildren || Nodes.Count > 0);
            }
        }

        //
        // 摘要:
        //     Gets the value that indicates whether ANY child node(s) of this node can be expanded. Valid even when
        //     Children is null.
        //
        public bool IsAnyChildExpandable
        {
            get
            {
                bool isAnyChildExpandable = false;

                // Stops at the first expandable child. An empty Children list gives false.
                foreach (var item in Children)
                {
                    if (item.IsExpandable)
                    {
                        isAnyChildExpandable = true;
                        break;
                    }
                }

                return isAnyChildExpandable;
            }
        }

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                if (value != this._isSelected)
                {
                    this._isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public TreeNode Parent
        {
            get
            {
                return this._parent;
            }
            internal set
            {
                _parent = value;
            }
        }

        //
        // 摘要:
        //     Gets the node's tree level.
        //
        // 返回结果:
        //     If the node is the root, its level is -1. Otherwise, it's its parent node's
        //     level plus 1.

        public int Level
        {
            // Recursive: the root is -1, its direct children are 0, their children are 1, and so
            // on.
            get
            {
                if (Parent == null)
                {
                    return -1;
                }

                return Parent.Level + 1;
            }
        }

        //
        // 摘要:
        //     Gets the node that precedes this node in the cross-section tree.
        //
        // 返回结果:
        //     The previous cross-section tree node.
        public TreeNode PreviousNode
        {
            get
            {
                if (Parent != null)
                {
                    // Index is the position in Parent.Nodes, so the first child (index 0) and the
                    // root have no previous node.
                    int nodeIndex = Index;
                    if (nodeIndex > 0)
                    {
                        return Parent.Nodes[nodeIndex - 1];
                    }
                }

                return null;
            }
        }

        //
        // 摘要:
        //     Gets the node that follows this node in the cross-section tree.
        //
        // 返回结果:
        //     The next cross-section tree node.
        public TreeNode NextNode
        {
            get
            {
                if (Parent != null)
                {
                    int nodeIndex = Index;
                    // Example: with three siblings (Count 3), index 1 returns Nodes[2] and index 2
                    // returns null.
                    if (nodeIndex < Parent.Nodes.Count - 1)
                    {
                        return Parent.Nodes[nodeIndex + 1];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Climbs the ancestors until one has a next sibling, and returns that sibling; null when
        /// no ancestor has one. Example: for X, the last child of P, where P is the last child of A
        /// and A has a next sibling B, the result is B.
        /// </summary>
        internal TreeNode BottomNode
        {
            get
            {
                TreeNode parent = Parent;
                if (parent != null)
                {
                    if (parent.NextNode != null)
                    {
                        return parent.NextNode;
                    }
                    else
                    {
                        return parent.BottomNode;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Each call is one step of a pre-order walk that descends only into expanded nodes, so
        /// repeated calls visit the nodes in display order.
        /// </summary>
        internal TreeNode NextVisibleNode
        {
            get
            {
                //
                // 规则1:
                // 如果此节点展开并且有子节点，则返回第一个子节点。
                //
                if (this.IsExpanded && this.Nodes.Count > 0)
                {
                    return Nodes[0];
                }

                //
                // 规则2:
                // 否则，如果它有相邻节点，则返回该相邻节点。
                //
                TreeNode nextNode = NextNode;
                if (nextNode != null)
                {
                    return nextNode;
                }

                //
                // 规则3:
                // 否则，搜索此节点的“父节点的下一个节点”直到如果找到，
                // 否则搜索它的“父节点的相邻节点的下一个节点”..似乎是功能
                // “GetNext\PreviousVisibleNode”，但该规则只是为了扩展和
                // 搜索一个节点可见的下一个节点。
                // 
                // 规则3通过previous grandparent的neighbors.
                return BottomNode;
            }
        }

        public int VisibleChildrenCount
        {
            get
            {
                // Enumerates the whole sequence on every call, so the cost grows with the number
                // of visible descendants.
                return AllVisibleChildren.Count();
            }
        }

        // 获取所有可见子节点
        public IEnumerable<TreeNode> AllVisibleChildren
        {
            get
            {
                // The walk leaves this node's subtree as soon as it reaches a node at the same or
                // a shallower level. Example: from a level-0 node, its expanded descendants at
                // levels 1 and 2 are yielded, and the next level-0 sibling ends the loop. If this
                // node is collapsed, the first step already lands outside the subtree and nothing
                // is yielded.
                int level = Level;

                TreeNode node = this;
                while (true)
                {
                    node = node.NextVisibleNode;
                    if (node == null || node.Level <= level)
                    {
                        break;
                    }

                    yield return node;
                }
            }
        }

        public object Tag
        {
            get
            {
                return _tag;
            }
        }

        public List<TreeNode> AllExpandedChildren
        {
            get
            {
                return GetAllExpandedChildren();
            }
        }

        /// <summary>
        /// Returns this node followed by every descendant reached through expanded nodes, in
        /// pre-order, so Count - 1 is the number of descendants reached. Example: an expanded node
        /// with two collapsed children gives a list of 3, and a collapsed node gives only itself.
        /// </summary>
        internal List<TreeNode> GetAllExpandedChildren()
        {
            List<TreeNode> expandedChildren = new List<TreeNode>();
            expandedChildren.Add(this);

            if (IsExpanded)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    expandedChildren.AddRange(Children[i].GetAllExpandedChildren());
                }
            }

            return expandedChildren;
        }

        internal System.Collections.ObjectModel.Collection<TreeNode> Children
        {
            get
            {
                return this._children;
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<TreeNode> Nodes
        {
            get
            {
                return this._nodes;
            }
        }

        //
        // ChildrenChanged：集合改变事件侦听。
        //
        private void ChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    // 展开新增节点。
                    if (e.NewItems != null)
                    {
                        // 新增节点中最靠前节点的索引。
                        int index = e.NewStartingIndex;

                        // 标记父节点在行集合中的索引位置。
                        int rowStartindex = this.Tree.Rows.IndexOf(this);

                        // Each earlier sibling adds its expanded descendants but not itself, since
                        // the sibling position is passed separately as index. Example: parent at
                        // row 5, insert at index 2, child 0 expanded with list Count 4, child 1
                        // collapsed with Count 1: rowStartindex = 5 + 3 + 0 = 8, passed with index
                        // 2.
                        for (int i = 0; i < index; i++)
                        {
                            List<TreeNode> nodes = this.Children[i].AllExpandedChildren;
                            rowStartindex += (nodes.Count - 1);
                        }

                        foreach (var item in e.NewItems)
                        {
                            // index advances once per item, so several added items get consecutive
                            // child positions and share the same row base.
                            this.Tree.InsertNewNode(this, item, rowStartindex, index);
                            index++;
                        }
                    }
                    break;
                // Only the child at OldStartingIndex is removed. The guard skips the call when
                // that index is already past the end of Children.
                case NotifyCollectionChangedAction.Remove:
                    // 当删除的节点存在时。
                    if (this.Children.Count > e.OldStartingIndex)
                    {
                        this.RemoveChildAt(e.OldStartingIndex);
                    }
                    break;
                // Replace, Move and Reset are all handled the same way: every child node is
                // discarded and the tree builds them again from the source.
                default:
                    while (Children.Count > 0)
                    {
                        RemoveChildAt(0);
                    }
                    this.Tree.CreateChildrenNodes(this);
                    break;
            }

            // Raised after every action, because any change to the children can change whether
            // this node, and therefore its parent's children, are expandable.
            RaisePropertyChanged(() => IsExpandable);
            RaisePropertyChanged(() => HasChildren);
            if (Parent != null)
            {
                Parent.RaisePropertyChanged(nameof(Parent.IsAnyChildExpandable));
            }
        }

        // 根据索引删除子节点。
        private void RemoveChildAt(int index)
        {
            TreeNode child = this.Children[index];

            // Rows are dropped while the child is still attached. Then the subtree's sources are
            // unhooked so it no longer reacts to collection events. Only then is the child
            // removed, which clears its Parent and Index.
            this.Tree.DropChildrenRows(child, true);
            this.ClearChildrenSource(child);
            this.Children.RemoveAt(index);
        }

        /// <summary>
        /// Recursive over the whole subtree. The nodes themselves are not disposed here.
        /// </summary>
        private void ClearChildrenSource(TreeNode node)
        {
            node.ChildrenSource = null;

            foreach (var item in node.Children)
            {
                ClearChildrenSource(item);
            }
        }
    }


    //
    // 节点集合
    // 
    internal class NodeCollection : System.Collections.ObjectModel.Collection<TreeNode>
    {
        private TreeNode _owner;
        public NodeCollection(TreeNode owner)
        {
            this._owner = owner;
        }

        /// <summary>
        /// Removing from the end leaves no later items to renumber, so each RemoveItem call does no
        /// index shifting.
        /// </summary>
        protected override void ClearItems()
        {
            while (this.Count != 0)
            {
                this.RemoveAt(this.Count - 1);
            }
        }

        /// <summary>
        /// Inserting an item whose Parent is already the owner does nothing. Otherwise the item is
        /// first detached from its old parent, and later items shift up by one before the base
        /// insert. Example: inserting at 1 into A(0), B(1), C(2) gives the new item index 1, B
        /// index 2 and C index 3.
        /// </summary>
        protected override void InsertItem(int index, TreeNode item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            if (item.Parent != this._owner)
            {
                if (item.Parent != null)
                {
                    item.Parent.Children.Remove(item);
                }
                item.Parent = this._owner;
                item.Index = index;

                for (int i = index; i < this.Count; i++)
                {
                    this[i].Index += 1;
                }

                base.InsertItem(index, item);
            }
        }

        /// <summary>
        /// Clears the removed item's links and renumbers the later items down by one. Example:
        /// removing index 0 from A, B, C leaves B at 0 and C at 1.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            TreeNode item = this[index];
            item.Parent = null;
            item.Index = -1;

            for (int i = index + 1; i < this.Count; i++)
            {
                this[i].Index -= 1;
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// Replacement is a removal followed by an insertion. The old item ends with Parent null
        /// and Index -1, and the later items' indexes come out unchanged.
        /// </summary>
        protected override void SetItem(int index, TreeNode item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            this.RemoveAt(index);
            this.InsertItem(index, item);
        }
    }
}
