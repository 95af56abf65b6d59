using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Способ определения суммы
    /// </summary>
    public enum RSummCalculationMethod
    {
        /// <summary>
        /// Формула
        /// </summary>
        [DisplayString("Формула")]
        Formula = 0,

        /// <summary>
        /// Выражение
        /// </summary>
        [DisplayString("Выражение")]
        Expression = 1,

        /// <summary>
        /// Дерево
        /// </summary>
        [DisplayString("Дерево")]
        Tree = 2,

        /// <summary>
        /// Procedure; its stored value is not given in the code.
        /// </summary>
        [DisplayString("Процедура")]
        ProcCalculationMethod = -23873

    }
}
