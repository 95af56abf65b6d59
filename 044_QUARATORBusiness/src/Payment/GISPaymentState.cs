namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Numbering starts at 1, so default(GISPaymentState), which is 0, matches no named state.
    /// </summary>
    public enum GISPaymentState
    {
        /// <summary>
        /// Формируется
        /// </summary>
        [DisplayString("Сформировано")]
        Formed = 1,
        
        /// <summary>
        /// Отправлено
        /// </summary>
        [DisplayString("Отправлено")]
        Sent = 2,

        /// <summary>
        /// Зарегистрировано
        /// </summary>
        [DisplayString("Зарегистрировано")]
        Registred = 3,
        
        /// <summary>
        /// Ошибка регистрации
        /// </summary>
        [DisplayString("Ошибка регистрации")]
        Error = 4
    }
}
