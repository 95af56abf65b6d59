using System.Collections.Generic;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Класс. Параметр выполнения перехода для объекта
    /// </summary>
    public class RExecuteTransitionForObjectParameter : RExecuteTransitionParameter, IExecuteTransitionForObjectParameter
    {
        /// <summary>
        /// Свойство. Коллекция БД объектов
        /// </summary>
        public ICollection<IBDObjectReference> Objects
        {
            // Can be null unless the caller sets it. RFillSelectedService reads Count, so a null
            // here would throw there.
            get;
            set;
        }
    }
}
