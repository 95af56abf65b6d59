using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Предоставляет доступ к подразделениям банка
    /// </summary>
    public class RDepartmentManager : RBaseObject, IDepartmentManager
    {
        /// <summary>
        /// Все подразделения банка (общий для программы список RDepartmentCollection)
        /// </summary>
        public List<IDepartment> GetDepartments()
        {
            return RDepartmentCollection.DepartmentsCollection;
        }
    }
}
