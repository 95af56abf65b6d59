using System.Collections.Generic;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Описывает дополнительное условие для ввода метаданных (РТЕН, РГлПрисвБалС) 
    /// </summary>
    public interface IConditionTree:IObject
    {
        /// <summary>
        /// Инициализация условия
        /// </summary>
        /// <param name="availableVariables">Доступные переменные</param>
        /// <param name="availableFunctions">Доступные функции</param>
        /// <param name="availableObjects">Доступные объекты</param>
        /// <param name="owner">Объект-владелец дерева</param>
        void Init(ICollection<IVariableDescription> availableVariables,
                    ICollection<IFunctionDescription> availableFunctions,
                   ICollection<IBDObjectReference> availableObjects,
                   IBDObjectReference owner, int minReturnCount = 1, int? maxReturnCount = null);

        /// <summary>
        /// Доступные променные
        /// </summary>
        ICollection<IVariableDescription> AvailableVariables { get; set; }

        /// <summary>
        /// Допустимые объекты
        /// </summary>
        ICollection<IBDObjectReference> AvailableObjects { get; set; }

        /// <summary>
        /// Доступные функции
        /// </summary>
        ICollection<IFunctionDescription> AvailableFunctions { get; set; }

        /// <summary>
        /// Список объектов, которые используются условием
        /// </summary>
        ICollection<IBDObjectReference> UsedObjects { get; }

        /// <summary>
        /// Получить имена используемых переменных
        /// </summary>
        /// <returns></returns>
        ICollection<string> GetUsingVariableNames(LanguagesOfScript language);
        
        /// <summary>
        /// Считывается ли условие с предопределённого места
        /// </summary>
        bool IsStandard { get; set; }

        /// <summary>
        /// Возвращаемый тип условия
        /// </summary>
        IDomain ReturnDomain { get; set; }

        /// <summary>
        /// Вычисление значения условия с подготовленными именами
        /// </summary>
        /// <param name="provider">Провайдер сохранения</param>
        /// <param name="attributeValues">входные атрибуты</param>
        /// <returns></returns>
        IList<IBDObjectReference> Execute(IRSaveProvider provider, IList<INamedValue> attributeValues);

        /// <summary>
        /// Вычисление значения условия с подготовленными именами
        /// </summary>
        /// <param name="attributeValues">входные атрибуты</param>
        /// <returns></returns>
        IList<IBDObjectReference> Execute(IList<INamedValue> attributeValues);

        /// <summary>
        /// Вовращает истину, если условие пустое
        /// </summary>
        bool IsEmpty { get; }
    }
}
