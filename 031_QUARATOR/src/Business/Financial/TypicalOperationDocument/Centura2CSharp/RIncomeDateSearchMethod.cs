using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// Способ определения даты прихода
    /// </summary>
    public enum RIncomeDateSearchMethod
    {
        /// <summary>
        /// Нет
        /// </summary>
        [DisplayString("<Нет>")]
        None = 0,

        /// <summary>
        /// По дате опер. дня проведения операции
        /// </summary>
        [DisplayString("Дата операционного дня операции")]
        ByOperationOperDate = 1,

        /// <summary>
        /// По дате опер. дня подразделения
        /// </summary>
        [DisplayString("Дата операционного дня подразделения")]
        ByDivisionOperDate = 2,

        /// <summary>
        /// По календарной дате
        /// </summary>
        [DisplayString("Календарная дата")]
        ByCalendarDate = 3,

    }
}
