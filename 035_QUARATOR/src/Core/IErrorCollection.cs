using System;
using System.Collections.Generic;

namespace QUARATOR.Core
{
    /// <summary>
    /// Коллекция ошибок
    /// </summary>
    public interface IErrorCollection: ICollection<IError>
    {
        /// <summary>
        /// Получить описание ошибок, отделенных запятой
        /// </summary>
        string Errors { get; }
        /// <summary>
        /// Получить параметры ошибки
        /// </summary>
        string ErrorParams { get; }
        /// <summary>
        /// The text of the errors, as shown to the user
        /// </summary>
        string Text { get; }
        /// <summary>
        /// Содержит ли коллекция только предупреждения
        /// </summary>
        bool ContainsOnlyWarnings { get; }
        /// <summary>
        /// Получить коллекцию, содержащую только ошибки
        /// </summary>
        IErrorCollection GetOnlyErrorsCollection { get; }
        /// <summary>
        /// Add(Exception) turns an exception into an entry in the collection. RemoveWarnings keeps
        /// errors only, so after it runs ContainsOnlyWarnings is false unless the collection is
        /// empty.
        /// </summary>
        void AddRange(IEnumerable<IError> collection);
        void Add(Exception ex);
        void RemoveWarnings();
    }
}
