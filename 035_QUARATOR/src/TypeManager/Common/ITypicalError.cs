namespace QUARATOR.TypeManager.Common
{
    /// <summary>Типовая ошибка</summary>
    public interface ITypicalError
    {
        /// <summary>Код типовой ошибки</summary>
        string Code { get; }

        /// <summary>Шаблон типовой ошибки</summary>
        string Template { get; }

        /// <summary>Шаблон для описания типовой ошибки</summary>
        string DescriptionTemplate { get; }

        /// <summary>Наименование группы типовых ошибок, к которой принадлежит типовая ошибка</summary>
        string GroupName { get; }

        /// <summary>
        /// Возвращает отформатированный текст с типовой ошибкой
        /// </summary>
        /// <param name="parameters">Параметры данной типовой ошибки, разделенные символом</param>
        string GetText(string parameters);

        /// <summary>
        /// Возвращает отформатированный текст с описанием (расшифровкой) типовой ошибки
        /// </summary>
        /// <param name="parameters">Параметры данной типовой ошибки, разделенные символом</param>
        string GetDescription(string parameters);
    }
}
