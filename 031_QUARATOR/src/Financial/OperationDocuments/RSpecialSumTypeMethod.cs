using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Способ задания специального типа суммы
    /// </summary>
    public enum RSpecialSumTypeMethod
    {
        /// <summary>
        /// Не задан
        /// </summary>
        [DisplayString("Не задан")]
        N = 0,

        /// <summary>
        /// Авторизация 
        /// </summary>
        [DisplayString("Авторизация")]
        A = 1,

        /// <summary>
        /// Tариф 
        /// </summary>
        [DisplayString("Tариф")]
        F = 2,

    }
}
