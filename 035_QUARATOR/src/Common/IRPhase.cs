using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Фаза аддона
    /// </summary>
    public interface IRPhase: IDisposable
    {
        /// <summary>
        /// Завершение фазы
        /// </summary>
        event EventHandler Finished;
        /// <summary>
        /// Прерывание фазы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Terminate(object sender, EventArgs e);
    }
}
