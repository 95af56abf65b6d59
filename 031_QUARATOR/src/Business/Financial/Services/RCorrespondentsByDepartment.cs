/*
 * Named value collection of correspondents for one department. Rows are read by the procedure in
 * the attribute, and the two column names passed to the base constructor supply each row.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Корреспонденты по отделению
    /// </summary>
    [RReadCollection("ACC_CLEARING.GetCorrespondentsByDepartment")]
    public class RCorrespondentsByDepartment : RNamedValueCollection
    {
        /// <summary>
        /// Идентификатор отделения
        /// </summary>
        private readonly decimal _departmentID;

        public RCorrespondentsByDepartment(decimal departmentID)
            : base("T84JPID", "T84JPNM")
        {
            // The department ID must be set before Load, because DepartmentID supplies the p_OWID
            // parameter that Load uses.
            _departmentID = departmentID;
            Load();
        }

        /// <summary>
        /// Отделение корреспонденты которого выводятся.
        /// </summary>
        [RServiceProperty("p_OWID")]
        public decimal DepartmentID
        {
            get { return _departmentID; }
        }
    }
}
