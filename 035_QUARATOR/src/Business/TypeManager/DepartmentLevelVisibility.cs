/*
 * Lists the organisational levels of a credit institution that visibility can be checked against,
 * each with a Russian display label.
 */
namespace QUARATOR.Business.TypeManager
{
    using QUARATOR.ViewModel.Core;

    public enum DepartmentLevelVisibility
    {
        [DisplayString("<Не контролируется>")]
        None = 0,
        /// <summary>
        /// The values after None start at 130 and are not contiguous with it, so they cannot serve
        /// as array indexes.
        /// </summary>
        [DisplayString("Кредитная организация")]
        Bank = 130,
        [DisplayString("Филиал кредитной организации")]
        Branch = 131,
        [DisplayString("Отделение кредитной организации или филиала")]
        Department = 132,
        [DisplayString("Отдел кредитной организации или филиала")]
        Division = 133
    }
}
