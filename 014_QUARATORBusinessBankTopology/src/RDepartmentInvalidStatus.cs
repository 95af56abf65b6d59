using System;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// The department's status is none of the levels of the bank topology, so its parent links can't be set.
    /// </summary>
    [Serializable]
    public class RDepartmentInvalidStatus : RGeneralException
    {
        public RDepartmentInvalidStatus(decimal id, string name)
            : base("Подразделение " + id + " " + name + " имеет недопустимый статус")
        {
        }
    }
}
