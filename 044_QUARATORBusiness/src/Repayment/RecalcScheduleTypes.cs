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
        NumberPayments = 2
    }
}
