using QUARATOR.Business.TypeManager;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Класс. Параметр выполнения перехода
    /// </summary>
    public class RExecuteTransitionParameter : IExecuteTransitionParameter
    {
        /// <summary>
        /// Свойство. Идентификатор системного имени перехода
        /// </summary>
        public TransitionSystemName TransitionSystemNameID
        {
            // Plain data holder. No value is checked on assignment.
            get;
            set;
        }

        /// <summary>
        /// Свойство. Название перехода
        /// </summary>
        public string TransitionName
        {
            get;
            set;
        }

        /// <summary>
        /// Свойство. Подтвержден или нет запуск
        /// </summary>
        public bool IsConfirmStart
        {
            // Records whether the user has already confirmed starting the transition.
            get;
            set;
        }
    }
}
