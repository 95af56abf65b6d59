using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Способ задания назначения суммы
    /// </summary>
    public enum RAssignmentMetod
    {
        /// <summary>
        /// Не задается
        /// </summary>
        [DisplayString("Не задается")]
        No = 0,

        /// <summary>
        /// Из списка
        /// </summary>
        [DisplayString("s")]
        sList = 1,

        /// <summary>
        /// По шаблону из списка
        /// </summary>
        [DisplayString("По шаблону из списка")]
        FromList = 2,

        /// <summary>
        /// По дереву
        /// </summary>
        [DisplayString("По дереву")]
        ByTree = 3
    }
}
