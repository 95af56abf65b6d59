using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Уровень доступа к операциям.
    /// </summary>
    public enum UserLevelForRollback : int
    {
        /// <summary>
        /// Любой.
        /// </summary>
        [DisplayString("<Любой>")]
        Any = 0,
        /// <summary>
        /// Администратор подразделения.
        /// </summary>
        [DisplayString("Администратор подразделения")]
        Administrator = 1,
        /// <summary>
        /// Системный администратор.
        /// </summary>
        [DisplayString("Системный администратор")]
        SystemAdministrator = 3,
        /// <summary>
        /// Откат запрещен
        /// </summary>
        [DisplayString("<Откат запрещен>")]
        RollbackDenied = 5,
        /// <summary>
        /// У кого есть право на откат
        /// </summary>
        [DisplayString("У кого есть право на откат")]
        RollbackPermission = 6,
        // Rollback allowed to the system administrator; its database id is not in the code
        Systemministator = 101,
    }
}
