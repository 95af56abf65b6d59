using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Корр счета по корреспонденту
    /// </summary>
    [RReadCollection("ACC_CLEARING.GetCorrAccountsByCorrespondent")]
    public class RCorrAccountsByCorrespondent : RNamedValueCollection
    {
        /// <summary>
        /// Идентификатор отделения.
        /// </summary>
        private readonly decimal _departmentID;

        /// <summary>
        /// Идентификатор корреспондента
        /// </summary>
        private readonly decimal _correspondentID;

        /// <summary>
        /// Both IDs are read-only and set before Load, since the procedure gets them as p_OWID and
        /// p_JPID during the load. The value is the N67ACNC column and the display text is N67ACCN.
        /// Building a new instance is the only way to query different IDs.
        /// </summary>
        public RCorrAccountsByCorrespondent(decimal departmentID, decimal correspondentID)
            : base("N67ACNC", "N67ACCN")
        {
            _departmentID = departmentID;
            _correspondentID = correspondentID;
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

        /// <summary>
        /// Корреспондент корр. счета которого выводятся.
        /// </summary>
        [RServiceProperty("p_JPID")]
        public decimal CorrespondentID
        {
            get { return _correspondentID; }
        }
    }
}
