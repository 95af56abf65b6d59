using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Способ определения кода
    /// </summary>
    public enum RCardP003CodeEvaluationMethod
    {
        /// <summary>
        /// Выражение
        /// </summary>
        [DisplayString("Выражение")]
        Expression = 0,

        /// <summary>
        /// Константа
        /// </summary>
        [DisplayString("Константа")]
        ExactCode = 1,

    }
}
