using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// List view that shows the items of an ITreeModel as a tree: one row a visible node, in
    /// tree order. Expanding a node reads its children from the model once and shows them below
    /// it; collapsing hides them. Model collections that raise CollectionChanged keep their nodes
    /// current.
    /// </summary>
    public class TreeList : ListView
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(ITreeModel), typeof(TreeList), new FrameworkPropertyMetadata(null, OnModelChanged));

        private readonly TreeNode _root;
        private readonly ObservableCollection<TreeNode> _rows;

        public TreeList()
        {
            _rows = new ObservableCollection<TreeNode>();
            _root = new TreeNode(this, null);
            _root.AssignIsExpanded(true);
            ItemsSource = _rows;
        }

        /// <summary>The model whose GetChildren(null) gives the top-level items.</summary>
        public ITreeModel Model
        {
            get { return (ITreeModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>The hidden node above the top-level items.</summary>
        internal TreeNode Root
        {
            get { return _root; }
        }

        /// <summary>The visible nodes in display order.</summary>
        internal ObservableCollection<TreeNode> Rows
        {
            get { return _rows; }
        }

        static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeList tree = (TreeList)d;
            tree._rows.Clear();
            tree._root.ChildrenSource = null;
            tree._root.Children.Clear();
            tree.CreateChildrenNodes(tree._root);
        }

        internal bool HasChildren(TreeNode node)
        {
            if (node == _root)
                return true;
            ITreeModel model = Model;
            return model != null && model.HasChildren(node.Tag);
        }

        /// <summary>
        /// Expands or collapses a node: the first expansion reads its children from the model,
        /// later ones show the nodes read before.
        /// </summary>
        internal void SetIsExpanded(TreeNode node, bool value)
        {
            if (value)
            {
                node.AssignIsExpanded(true);
                if (!node.IsExpandedOnce)
                {
                    node.IsExpandedOnce = true;
                    CreateChildrenNodes(node);
                }
                else
                {
                    CreateChildrenRows(node);
                }
            }
            else
            {
                DropChildrenRows(node, false);
                node.AssignIsExpanded(false);
            }
        }

        /// <summary>Reads the node's children from the model and shows them if the node is expanded.</summary>
        internal void CreateChildrenNodes(TreeNode node)
        {
            ITreeModel model = Model;
            IEnumerable children = model == null ? null : model.GetChildren(node.Tag);
            if (children == null)
                return;
            node.ChildrenSource = children as INotifyCollectionChanged;
            foreach (object tag in children)
                node.Children.Add(new TreeNode(this, tag));
            CreateChildrenRows(node);
        }

        /// <summary>Shows the visible descendants of an expanded, shown node below its row.</summary>
        private void CreateChildrenRows(TreeNode node)
        {
            if (!IsShownExpanded(node))
                return;
            int index = _rows.IndexOf(node) + 1;
            foreach (TreeNode child in node.AllVisibleChildren.ToList())
                _rows.Insert(index++, child);
        }

        /// <summary>
        /// Adds a node for a new child item at the given child index; rowIndex is the row of the
        /// parent plus the rows of the children before it that lie below their own first row.
        /// </summary>
        internal void InsertNewNode(TreeNode parent, object tag, int rowIndex, int index)
        {
            TreeNode node = new TreeNode(this, tag);
            if (index < 0 || index > parent.Children.Count)
                index = parent.Children.Count;
            parent.Children.Insert(index, node);
            if (IsShownExpanded(parent))
                _rows.Insert(rowIndex + index + 1, node);
        }

        /// <summary>Hides the visible descendants of a node, and the node too when removeParent is set.</summary>
        internal void DropChildrenRows(TreeNode node, bool removeParent)
        {
            int start = _rows.IndexOf(node);
            if (start < 0 && node != _root)
                return;
            int count = node.VisibleChildrenCount;
            if (removeParent && node != _root)
                count++;
            else
                start++;
            for (int i = 0; i < count && start < _rows.Count; i++)
                _rows.RemoveAt(start);
        }

        private bool IsShownExpanded(TreeNode node)
        {
            return node.IsExpanded && (node == _root || _rows.Contains(node));
        }
    }
}
