using System;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Битовые свойства документа "заявка на резервирование средств"
    /// </summary>
    [Flags]
    enum RReservFundsOrderProperties
    {
        /// <summary>
        /// Нет флагов
        /// </summary>
        NoBits = 0,
        
        /// <summary>
        /// Ручное управление приостановкой исполнения
        /// </summary>
        IsManualControl = 1
    }
}
