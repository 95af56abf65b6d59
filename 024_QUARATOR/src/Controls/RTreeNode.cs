/*
 * Tree node that supports lazy loading: a node gets a placeholder wait node until its real
 * children are loaded, and it can list itself together with every node below it.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace QUARATOR.Controls
{
    public class RTreeNode : TreeNode
    {
        // добавляем подветку для индикации не загруженных дочерних элементов
        public RTreeWaitNode AddWaitNode()
        {
            RTreeWaitNode tnWait = new RTreeWaitNode();
            tnWait.Text = "-- загрузка дочерних объектов";
            this.Nodes.Add(tnWait);
            return tnWait;
        }

        /// <summary>
        /// Pre-order walk that returns this node first, then each child's subtree; for a node with
        /// two children, one of which has a child, it returns four nodes.
        /// </summary>
        public List<RTreeNode> AllChildrenNodes
        {
            get
            {
                List<RTreeNode> result = new List<RTreeNode>();
                result.Add(this);
                RTreeNode child;
                foreach (TreeNode node in Nodes)
                {
                    child = node as RTreeNode;
                    // Every child is expected to be an RTreeNode, since the recursion calls into
                    // the cast result.
                    result.AddRange(child.AllChildrenNodes);
                }
                return result;
            }
        }

        public bool ContainsNotLoadedChildren
        {
            get
            {
                bool contain = false;
                // True only when there is exactly one direct child and that child is the wait
                // placeholder; GetNodeCount(false) counts direct children only.
                if (GetNodeCount(false) == 1 && Nodes[0] is RTreeWaitNode)
                    contain = true;
                return contain;
            }
        }
    }

    /// <summary>
    /// Marker type: ContainsNotLoadedChildren recognises the placeholder by this type, not by its
    /// text.
    /// </summary>
    public class RTreeWaitNode : RTreeNode
    { }
}
