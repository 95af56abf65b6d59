/*
 * Wraps one tree node for display, exposing its condition text and the object it returns. A
 * condition node supplies the object from the first entry of its IfNodes, when that entry is an
 * object node with a value. An object node supplies its own object, and any other node leaves
 * NodeObject null. The Condition getter reads live from the wrapped condition, so a value given to
 * the setter is returned only when no condition node is wrapped.
 */
using System;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.ConditionTree
{
    public class RNodePresenter : ObservableObject
    {
        string _condition;
        public string Condition
        {
            get
            {
                if (ConditionNode != null)
                    return ConditionNode.Condition;
                return _condition;
            }
            set
            {
                _condition = value;
                RaisePropertyChanged(() => this.Condition);
            }
        }
        public object NodeObject { get; set; }

        RConditionNode _conditionNode;
        public RConditionNode ConditionNode
        {
            get { return _conditionNode; }
            private set { _conditionNode = value; }
        }

        /// <summary>
        /// Setting Node also refreshes ConditionNode, which stays null unless the node is a
        /// condition.
        /// </summary>
        RBaseConditionTreeNode _node;
        public RBaseConditionTreeNode Node
        {
            get { return _node; }
            set
            {
                _node = value;
                ConditionNode = _node as RConditionNode;
            }
        }

        public RNodePresenter(RBaseConditionTreeNode node)
        {
            this.Node = node;
            
            if (ConditionNode != null)
            {
                Condition = ConditionNode.Condition;
                if (ConditionNode.IfNodes.Count > 0)
                {
                    if ((ConditionNode.IfNodes[0] as RObjectNode) != null && (ConditionNode.IfNodes[0] as RObjectNode).NodeObject != null)
                    {
                        NodeObject = (ConditionNode.IfNodes[0] as RObjectNode).NodeObject;
                    }
                }
            }
            else
            {
                RObjectNode oNode = node as RObjectNode;
                if (oNode != null && oNode.NodeObject != null)
                {
                    NodeObject = oNode.NodeObject;
                }
            }
        }

        public override string ToString()
        {
            // Formats as the condition and the object joined by "--".
            return String.Format("{0}--{1}",Condition, NodeObject);
        }
    }
}
