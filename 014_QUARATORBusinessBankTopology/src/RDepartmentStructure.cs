using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Subordinate departments in the hierarchy (IdParentDepartment to ID link).
    /// </summary>
    [RReadCollection("DIVISION.GetChildDepartments", Method = RReadMethod.Own, ColID = "t28owid")]
    public class RDepartmentStructure : RObjectCollection<RDepartment>
    {
        public RDepartmentStructure() { }

        public RDepartmentStructure(IEnumerable<RDepartment> coll)
            : base(coll) { }

        /// <summary>
        /// Id of the parent department.
        /// </summary>
        [RServiceProperty("p_nOWID")]
        public decimal IdParentDepartment { get; set; }
    }
}
