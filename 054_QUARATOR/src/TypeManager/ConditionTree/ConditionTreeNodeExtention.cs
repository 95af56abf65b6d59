/*
 * Reorders, inserts and removes nodes in a condition tree that is shaped as a chain. The root's
 * IfNodes holds the first condition, and each condition's ElseNodes[0] holds the next condition or
 * the final fallback node. GetNodeList flattens that chain into presenters. The move, add and
 * delete operations splice nodes by removing one entry from a parent's collection and adding
 * another. Slots under an RRootNode are edited through IfNodes, and all other slots through
 * ElseNodes, because the root hides its ElseNodes behind a throwing property.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.TypeManager.ConditionTree
{
    public static class ConditionTreeNodeExtention
    {
        /// <summary>
        /// Pairs each presenter's condition text with its object, in the same order that
        /// GetNodeList produces.
        /// </summary>
        public static List<Tuple<string, object>> GetConditionObjectCollection(RConditionTree conditionTree)
        {
            List<Tuple<string, object>> result = new List<Tuple<string, object>>();
            var nodeList = GetNodeList(conditionTree);

            foreach (var item in nodeList)
            {
                result.Add(new Tuple<string, object>(item.Condition, item.NodeObject));
            }

            return result;
        }

        /// <summary>
        /// Walks depth first: every root child is listed, followed by the nodes reached through its
        /// else chain, so a chain C1 -&gt; C2 -&gt; O yields C1, C2, O.
        /// </summary>
        public static List<RNodePresenter> GetNodeList(RConditionTree conditionTree)
        {
            List<RNodePresenter> nodeList = new List<RNodePresenter>();

            foreach (var itemNode in conditionTree.RootNode.IfNodes)
            {
                nodeList.Add(new RNodePresenter(itemNode));
                RConditionNode cNode = itemNode as RConditionNode;
                if (cNode != null)
                {
                    AddToPresenterList(nodeList, cNode);
                }
            }

            return nodeList;
        }

        /// <summary>
        /// Each else node is listed before its own else descendants; a non-condition node ends the
        /// recursion.
        /// </summary>
        private static void AddToPresenterList(List<RNodePresenter> nodeList, RConditionNode nodeX)
        {
            foreach (var itemNode in nodeX.ElseNodes)
            {
                RConditionNode cNode = itemNode as RConditionNode;
                if (cNode != null)
                {
                    nodeList.Add(new RNodePresenter(itemNode));
                    AddToPresenterList(nodeList, cNode);
                }
                else
                {
                    nodeList.Add(new RNodePresenter(itemNode));
                }
            }
        }

        /// <summary>
        /// Only a condition directly under another condition can swap with its parent; the first
        /// condition under the root has nothing above it to swap with.
        /// </summary>
        public static bool CanMoveNodeUp(this RBaseConditionTreeNode node)
        {
            if (node is RConditionNode && !(node.ParentNode is RRootNode))
                return true;
            return false;
        }

        /// <summary>
        /// Moving down swaps the node with its first else child, so that child has to be a
        /// condition as well.
        /// </summary>
        public static bool CanMoveNodeDown(this RBaseConditionTreeNode node)
        {
            RConditionNode cNode = node as RConditionNode;
            if (cNode != null && cNode.ElseNodes.Count > 0 && cNode.ElseNodes[0] is RConditionNode)
                return true;
            return false;
        }

        public static void MoveNodeUp(this RBaseConditionTreeNode node)
        {
            RConditionNode cNode = node as RConditionNode;
            if (cNode != null)
            {
                ChangeWithParent(cNode);
            }
        }

        public static void MoveNodeDown(this RBaseConditionTreeNode node)
        {
            RConditionNode cNode = node as RConditionNode;
            if (cNode != null && cNode.ElseNodes.Count > 0)
            {
                // Moving down is the same swap seen from the child: the first else child moves up
                // above this node.
                ChangeWithParent(cNode.ElseNodes[0] as RConditionNode);
            }
        }

        /// <summary>
        /// Swaps a condition with its parent condition. For G -&gt; P -&gt; C -&gt; N, where N is
        /// C's first else node, P's else becomes N, G's slot gets C instead of P, and C's else
        /// becomes P, giving G -&gt; C -&gt; P -&gt; N. It needs a parent, a grandparent and at
        /// least one else node under the moved node.
        /// </summary>
        private static void ChangeWithParent(RConditionNode changedNode)
        {
            RConditionNode parentNode = changedNode.ParentNode;
            RConditionNode grandParent = changedNode.ParentNode.ParentNode;
            var node = changedNode.ElseNodes[0];

            parentNode.ElseNodes.Remove(changedNode);
            parentNode.ElseNodes.Add(node);

            if (grandParent is RRootNode)
            {
                grandParent.IfNodes.Remove(parentNode);
                grandParent.IfNodes.Add(changedNode);
            }
            else
            {
                grandParent.ElseNodes.Remove(parentNode);
                grandParent.ElseNodes.Add(changedNode);
            }
            changedNode.ElseNodes.Remove(node);
            changedNode.ElseNodes.Add(parentNode);
        }

        /// <summary>
        /// Inserts a new condition holding object p. When node is not a condition, the new
        /// condition takes node's place under node's parent, and node becomes its else branch. When
        /// node is a condition, the new one goes between node and node's current first else node,
        /// so C1 -&gt; O with AddNode on C1 gives C1 -&gt; New -&gt; O.
        /// </summary>
        public static void AddNode(this RBaseConditionTreeNode node, object p)
        {
            RConditionNode parentNode = node as RConditionNode;
            RBaseConditionTreeNode changeNode;
            if (parentNode == null)
            {
                changeNode = node;
                parentNode = node.ParentNode;
            }
            else
            {
                changeNode = parentNode.ElseNodes[0];
            }
            RConditionNode ccNode = new RConditionNode(parentNode.ParentTree, parentNode, true);
            RObjectNode objN = new RObjectNode(ccNode.ParentTree, ccNode, true);
            if (p != null)
            {
                // A p that is not an IBDObjectReference leaves NodeObject null.
                objN.NodeObject = p as IBDObjectReference;
            }
            ccNode.IfNodes.Add(objN);

            if (parentNode is RRootNode)
            {
                parentNode.IfNodes.Remove(changeNode);
                parentNode.IfNodes.Add(ccNode);
            }
            else
            {
                parentNode.ElseNodes.Remove(changeNode);
                parentNode.ElseNodes.Add(ccNode);
            }
            ccNode.ElseNodes.Add(changeNode);
        }

        /// <summary>
        /// Removes a condition by letting its first else node take its slot in the parent, and its
        /// IfNodes leave the tree with it. Non-condition nodes are ignored.
        /// </summary>
        public static void Delete(this RBaseConditionTreeNode node)
        {
            RConditionNode cNode = node as RConditionNode;
            if (cNode == null)
                return;

            RConditionNode parentNode = cNode.ParentNode;
            var elseBrunch = cNode.ElseNodes[0];
            if (parentNode is RRootNode)
            {
                parentNode.IfNodes.Remove(cNode);
                parentNode.IfNodes.Add(elseBrunch);
            }
            else
            {
                parentNode.ElseNodes.Remove(cNode);
                parentNode.ElseNodes.Add(elseBrunch);
            }
        }
    }
}
