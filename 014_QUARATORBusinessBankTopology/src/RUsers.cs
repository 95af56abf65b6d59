/*
 * Reads users through REGSUBJ.GetAllUsers, using GetAllUsers's T25EMID column as the identifier,
 * and filters by a department, a hierarchy direction and an optional user state. Callers set typed
 * public properties, and private RServiceProperty members convert them to the decimal values that
 * are sent. Department must be assigned before a read, because DepartmentID throws without it.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Коллекция объектов класса пользователь
    /// </summary>
    [RReadCollection("REGSUBJ.GetAllUsers", ColID = "T25EMID", ThisOnly = true)]
    public class RUsers : RObjectCollection<IUser>
    {
        private IDepartment m_department;
        #region Служебные параметры

        /// <summary>
        /// Отдел
        /// </summary>
        [RNonServiceProperty]
        public IDepartment Department
        {
            get
            {
                return m_department;
            }
            set
            {
                m_department = value;
            }
        }

        /// <summary>
        /// Идентификатор отдела
        /// </summary>
        [RServiceProperty("p_nOWID")]
        private decimal DepartmentID
        {
            get
            {
                // Throws RGeneralException when Department is null, rather than sending a default
                // identifier.
                if (m_department == null)
                    throw new RGeneralException("Не задано подразделение для начитки операционистов");
                return m_department.ID;
            }
        }

        /// <summary>
        /// Направление выборки подчиненных подразделений
        /// </summary>
        [RNonServiceProperty]
        public DepartmentHierarchyDirection HierarchyDirection
        {
            // The direction is stored only as a decimal in HierarchyDirectionInner, so the enum's
            // numeric value is what gets sent. Before any assignment it reads as the enum value 0.
            get { return (DepartmentHierarchyDirection)HierarchyDirectionInner; }
            set { HierarchyDirectionInner = (decimal)value; }
        }

        [RServiceProperty("p_nODIR")]
        private decimal HierarchyDirectionInner { get; set; }

        [RServiceProperty("p_nSCDE")]
        private decimal? UserStateInner
        {
            get
            {
                // Gives null when UserState is unset, so p_nSCDE can carry no state at all.
                // Otherwise it gives the enum's numeric value: a member equal to 2 goes out as 2m.
                return UserState.HasValue ? (decimal)UserState.Value : (decimal?)null;
            }
        }

        /// <summary>
        /// Признак активности пользователя
        /// </summary>
        [RNonServiceProperty]
        public UserState? UserState
        {
            get;
            set;
        }

        #endregion Служебные параметры
    }
}
