using System.Windows;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Режим работы с окном
    /// </summary>
    public enum ModeProcessingWindow
    {
        /// <summary>
        /// Обработать и уничтожить
        /// </summary>
        SendOnProcessing = 0,

        /// <summary>
        /// Контроль лицензии и обработчика
        /// </summary>
        ControlProcessMes = 1
    }
}
