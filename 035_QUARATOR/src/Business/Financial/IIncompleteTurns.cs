namespace QUARATOR.Business.Financial
{
    using System;

    /// <summary>
    /// Интерфейс для доступа к незавершенным оборотам клиента.
    /// </summary>
    public interface IIncompleteTurns
    {
        /// <summary>
        /// Порядковый номер строки
        /// </summary>
        Decimal ID { get; set; }

        /// <summary>
        /// Дата возникновения оборота.
        /// </summary>
        DateTime? OccurrenceDate { get; set; }        

        /// <summary>
        /// Сумма незавершенного кредитового оборота. 
        /// </summary>
        Decimal IncompleteCreditTurn { get; set; }

        /// <summary>
        /// Сумма незавершенного дебетового оборота. 
        /// </summary>
        Decimal IncompleteDebitTurn { get; set; }
    }
}
