namespace QUARATOR.TypeManager.Common
{
    /// <summary>Менеджер, предоставляющий и обеспечивающий функции работы с типовыми ошибками</summary>
    public interface ITypicalErrorManager
    {
        /// <summary>
        /// Возвращает объект типовой ошибки с заданным кодом
        /// </summary>
        /// <param name="code">Код запрашиваемой ошибки</param>
        ITypicalError GetTypicalError(string code);

        /// <summary>
        /// Возвращает текст типовой ошибки с заданным кодом и заданными параметрами
        /// </summary>
        /// <param name="code">Код запрашиваемой ошибки</param>
        /// <param name="parameters">Параметры запрашиваемой ошибки, разделенные символом</param>
        string GetText(string code, string parameters);

        /// <summary>
        /// Возвращает описание заданной типовой ошибки с заданными параметрами
        /// </summary>
        /// <param name="code">Код запрашиваемой типовой ошибки</param>
        /// <param name="parameters">Параметры типовой ошибки, разделенные символом</param>
        string GetDescription(string code, string parameters);
    }
}
