using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Тип параметра
    /// </summary>
    public enum TypicalLegalPaymentTemplateParameterType
    {

        /// <summary>
        /// Число
        /// </summary>
        [DisplayString("Число")]
        Number = 0,
        /// <summary>
        /// Дата
        /// </summary>
        [DisplayString("Дата")]
        Date = 1,
        /// <summary>
        /// Строка
        /// </summary>
        [DisplayString("Строка")]
        String = 2,
        /// <summary>
        /// Сумма
        /// </summary>
        [DisplayString("Сумма")]
        Sum = 3
    }
}
