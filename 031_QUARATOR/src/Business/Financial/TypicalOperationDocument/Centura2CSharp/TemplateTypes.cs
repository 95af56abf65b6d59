using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Типы шаблонов
    /// </summary>
    public enum TemplateTypes
    {
        /// <summary>
        /// Доход
        /// </summary>
        [DisplayString("Доход")]
        Profit = 938,

        /// <summary>
        /// Вычет
        /// </summary>
        [DisplayString("Вычет")]
        Deduction = 939,

        /// <summary>
        /// Уплата
        /// </summary>
        [DisplayString("Уплата")]
        Payment = 980,
    }
}
