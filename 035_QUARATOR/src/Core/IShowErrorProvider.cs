using System;
using System.Windows.Forms;
using QUARATOR.View.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфес виджета отображения ошибок
    /// </summary>
    public interface IShowErrorProvider
    {
        /// <summary>
        /// Отображение ошибок в сообщениях
        /// </summary>
        /// <param name="owner">Root UIElement - владелец формы вывода ошибки</param>
        /// <param name="errorCollection">Коллекция с ошибками</param>
        /// <param name="caption">Заголовок окна</param>
        /// <returns></returns>
        bool ShowErrors(IView owner, IErrorCollection errorCollection, string caption);

        /// <summary>
        /// Отображение ошибок в сообщениях без указания владельца.
        /// </summary>
        /// <param name="errorCollection">Коллекция с ошибками</param>
        /// <param name="caption">Заголовок окна</param>
        /// <returns></returns>
        bool ShowErrors(IErrorCollection errorCollection, string caption);

        /// <summary>
        /// Отображение ошибок в сообщениях без указания владельца и заголовка.
        /// </summary>
        /// <param name="errorCollection">Коллекция с ошибками</param>
        /// <returns></returns>
        bool ShowErrors(IErrorCollection errorCollection);

        /// <summary>
        /// Отображение ошибок в соответствии с исключением
        /// </summary>
        /// <param name="exception">Исключение</param>
        /// <param name="caption">Заголовок окна</param>
        /// <returns></returns>
        bool ShowErrors(Exception exception, string caption);

        /// <summary>
        /// Выбранная ошибка. Если ничего не выбрано, то всегда null.
        /// </summary>
        IError SelectedError { get; }

    }
}
