using System.Collections.Generic;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Зависимости типового объекта системы
    /// </summary>
    public interface ITypicalSystemComponentLinkCollection : IList<ITypicalSystemComponentLink>
    {
        /// <summary>
        /// Число действующих зависимостей
        /// </summary>
        int LinkedCount { get; }
    }
}
