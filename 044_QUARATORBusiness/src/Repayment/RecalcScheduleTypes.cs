using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Repayment
{
    /// <summary>
    /// Тип пересчета графика 
    /// </summary>
    public enum RecalcScheduleTypes
    {
        /// <summary>
        /// Не определен
        /// </summary>
        [DisplayString("Не определен")]
        None = -1,
        
        /// <summary>
        /// Уменьшение размера ежемесячного платежа 
        /// </summary>
        [DisplayString("Уменьшение ежемесячного платежа")]
        MonthlyPayment = 1,
        
        /// <summary>
        /// Сокращение количества платежей
        /// </summary>
        [DisplayString("Сокращение количества платежей")]
        NumberPayments = 2,

        /// <summary>
        /// A flag digit that is no member (the recalculation order read back from FLAGS); not listed.
        /// </summary>
        [NoDisplay]
        Error = -2
    }
}
