using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Интерфейс для ITypicalRestrictObjectSelector, который вытаскивает объект, 
    /// указанные параметры которого будут подставляться в ограничения
    /// </summary>
    public interface ITypicalRestrictObjectSelector
    {
        /// <summary>
        /// Получить типовую запись
        /// </summary>
        ITypicalRestrictMember TypicalRestrictMember { get; }
        /// <summary>
        /// запрос - точка, из которой необходимо вытаскивать, например, договор (id, dt)
        /// обязательно должен быть указан основной параметр в запросе
        /// </summary>
        string RunningObject { get; }
        /// <summary>
        /// Маппинг для запроса, т.е. имя параметра в вытаскиваемом объекте - выражение, которое записывается в запись ограничения (п.о. матрице)
        /// </summary>
        ICollection<ITypicalRestrictObjectSelectorMapping> Mappings { get; }
        /// <summary>
        /// Указывает, является ли запрос отчётным
        /// </summary>
        bool IsReport { get; }
    }
    /// <summary>
    /// Интерфейс указывает маппинг даного, возвращаемого типом ITypicalRestrictObjectSelector
    /// </summary>
    public interface ITypicalRestrictObjectSelectorMapping
    {
        /// <summary>
        /// Имя параметра
        /// </summary>
        string ParameterName { get; }
        /// <summary>
        /// Выражение, которое записывается в запись ограничения (п.о. матрице)
        /// </summary>
        string Expression { get; }
    }
}
