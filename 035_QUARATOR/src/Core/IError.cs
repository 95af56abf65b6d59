namespace QUARATOR.Core
{
    /// <summary>
    /// Информация об ошибках
    /// </summary>
    public interface IError
    {
        /// <summary>
        /// Рапознанная критичная ошибка
        /// </summary>
        bool IsError { get;}
        /// <summary>
        /// Некритичная (warning)
        /// </summary>
        bool IsWarning { get;}
        /// <summary>
        /// Код ошибки
        /// </summary>
        string Code { get;}
        /// <summary>
        /// Параметры
        /// </summary>
        string Parameters { get;}
        /// <summary>
        /// Текст ошибки
        /// </summary>
        string Text { get;}
        /// <summary>
        /// Описание ошибки
        /// </summary>
        string Description { get;}
    }
}
