/*
 * Maps one function or condition node onto the parameters of the ConditionTree.Save_ConditionNode
 * service, copying its values once in the constructor. The node's XMLCondition is sent as
 * Condition, Order goes out under the parameter name "Order_", and IsIf is converted to 1 or 0. ID
 * is an input-output parameter, so the service can return a value for it.
 */
using System.Data;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.DataAccess.Core;

namespace QUARATOR.TypeManager.ConditionTree
{
    [RServiceName("ConditionTree.Save_ConditionNode", AutoAddErrorParam = true)]
    internal class SaveConditionNodeAdapterOld : RExecServiceAdapter
    {
        /// <summary>
        /// Sent in and read back as a decimal reference type.
        /// </summary>
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.BDDECIMALREFERENCE)]
        public decimal ID { get; private set; }

        [RServiceProperty("Name")]
        public string Name { get; private set; }

        [RServiceProperty("TreeID")]
        public decimal TreeID { get; private set; }

        [RServiceProperty("Condition")]
        public string Condition { get; private set; }

        [RServiceProperty("ParentID")]
        public decimal ParentID { get; private set; }

        [RServiceProperty("IsIf")]
        public int IsIf { get; private set; }

        [RServiceProperty("Order_")]
        public int Order { get; private set; }

        [RServiceProperty("TypeID")]
        public decimal TypeID { get; private set; }

        [RServiceProperty("New")]
        public bool New { get; private set; }

        /// <summary>
        /// Unlike the other properties, Deleted can still be changed after construction.
        /// </summary>
        [RServiceProperty("Deleted")]
        public bool Deleted { get; set; }

        public SaveConditionNodeAdapterOld(RFunctionNode conditionNode)
        {
            ID = conditionNode.ID;
            Name = conditionNode.Name;
            // TreeID comes from the tree that owns the node.
            TreeID = conditionNode.ParentTree.ID;
            Condition = conditionNode.XMLCondition;
            ParentID = conditionNode.ParentID;
            IsIf = conditionNode.IsIf ? 1 : 0;
            Order = conditionNode.Order;
            TypeID = conditionNode.TypeID;
            New = conditionNode.New;
            Deleted = conditionNode.Deleted;
        }
    }
}
