namespace QUARATOR.Common
{
    /// <summary>
    /// Обработчик начала визуализации формы
    /// </summary>
    /// <param name="visualComponent">Объект представляющий визульную компоненту</param>
    public delegate void PhaseFormHandler(object visualComponent);

    /// <summary>
    /// Интерфейс визуальной фазы
    /// </summary>
    public interface IRVisualPhase: IRPhase
    {
        /// <summary>
        /// Начало визуализации формы
        /// </summary>
        event PhaseFormHandler FormStarted;
        /// <summary>
        /// Изменяемый ли размер формы
        /// </summary>
        bool IsResizeable { get; }
        /// <summary>
        /// Объект, представляющий визуальную компоненту
        /// </summary>
        object VisualComponent { get; }
    }
}
