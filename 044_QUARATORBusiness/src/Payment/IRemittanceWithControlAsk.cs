namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Перевод, в котором существет вопрос/ответ для контроля выдачи средств по коду/лексеме доверия
    /// </summary>
    public interface IRemittanceWithControlAsk
    {
        /// <summary>
        /// Вопрос
        /// </summary>
        string Ask { get; }

        /// <summary>
        /// Ответ
        /// </summary>
        string Answer { get; }
    }
}
