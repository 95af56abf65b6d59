using QUARATOR.Core;

namespace QUARATOR.Core.Security
{
    /// <summary>
    /// Предоставляет контроль доступа к объекту на основе прав доступа.
    /// </summary>
    public interface IRightSubject
    {
        /// <summary>
        /// Признак, что у пользователю на использование объекта есть права.
        /// </summary>
        bool HasRight { get; }
    }
}
