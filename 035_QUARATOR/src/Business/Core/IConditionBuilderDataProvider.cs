using System.Collections.Generic;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс, обеспечивающий данными сборку условия
    /// </summary>
   public interface IConditionBuilderDataProvider
    {
        /// <summary>
        /// Допустимые для использования переменные
        /// </summary>
         ICollection<IVariableDescription> AvailableVariables { get; }
        /// <summary>
        /// Допустимые для использования функции
        /// </summary>
        ICollection<IFunctionDescription> AvailableFunctions { get; }
        /// <summary>
        /// Доступные объекты
        /// </summary>
         ICollection<IBDObjectReference> AvailableObjects { get; }
        /// <summary>
        /// Дерево, которое по метаданным формирует значения условия
        /// </summary>
         IConditionTree ConditionTree { get; }
        /// <summary>
        /// Минимальное количество объектов, возвращаемых условием
        /// </summary>
         int MinObjectCount { get; }
        /// <summary>
        /// Максимальное количество объектов, возвращаемых условием
        /// </summary>
         int? MaxObjectCount { get; }
    }
}
