using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Способ отбора счета
    /// </summary>
    public enum RAccountSearchMethod
    {
        /// <summary>
        /// Нет
        /// </summary>
        [NoDisplay]
        No,

        /// <summary>
        /// По типу счета договора
        /// </summary>
        [DisplayString("По типу счета договора")]
        AgreeAccountType = 1,

        /// <summary>
        /// По подразделению объекта
        /// </summary>
        [DisplayString("По подразделению объекта")]
        ByObjectDepartment = 2,

        /// <summary>
        /// По групповому имени счета
        /// </summary>
        [DisplayString("По групповому имени счета")]
        ByACGN = 4,

        /// <summary>
        /// Счет
        /// </summary>
        [DisplayString("Счет")]
        ByAccountID = 5,

        /// <summary>
        /// По имени счета
        /// </summary>
        [DisplayString("По имени счета")]
        ByAccountName = 6,

        /// <summary>
        /// По типу счета базового договора
        /// </summary>
        [DisplayString("По типу счета базового договора")]
        BaseAgreeAccountType = 7,
    }
}
