using QUARATOR.Common;

namespace QUARATOR.TypeManager.ConditionTree.Service
{
    /// <summary>
    /// Runs the PL/SQL block of a condition tree with the values of its variables; returns the
    /// objects the block adds to the result, one row each (OBJID, TYPEID).
    /// </summary>
    [RReadCollection("ConditionTree.TreeExecuteRefCursor", Method = RReadMethod.Sequence)]
    internal class RConditionTreeExecuteService : RCollectionServiceAdapter
    {
        public RConditionTreeExecuteService(string conditionTreeString, string values)
        {
            ConditionTreeString = conditionTreeString;
            Values = values;
        }

        [RServiceProperty("ConditionTreeString", OutDbType = DbParameterType.Clob)]
        public string ConditionTreeString { get; private set; }

        /// <summary>
        /// Variable values as "NAME:value" pairs joined by ';'
        /// </summary>
        [RServiceProperty("Params", OutDbType = DbParameterType.Clob)]
        public string Values { get; private set; }
    }
}
