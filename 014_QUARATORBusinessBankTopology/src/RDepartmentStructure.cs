using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Подчинённые подразделения в иерархии (связь IdParentDepartment - ID).
    /// </summary>
    [RReadCollection("DIVISION.GetChildDepartments", Method = RReadMethod.Own, ColID = "t28owid")]
    public class RDepartmentStructure : RObjectCollection<RDepartment>
    {
        public RDepartmentStructure() { }

        public RDepartmentStructure(IEnumerable<RDepartment> coll)
            : base(coll) { }

        /// <summary>
        /// Id родительского подразделения.
        /// </summary>
        [RServiceProperty("p_nOWID")]
        public decimal IdParentDepartment { get; set; }
    }
}
