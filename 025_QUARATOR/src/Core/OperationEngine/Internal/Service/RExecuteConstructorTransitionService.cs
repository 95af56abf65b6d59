using System;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// Сервис выполнения перехода
    /// </summary>
    [RServiceName("STATE_MACHINE.ExecuteConstructorTransition2")]
    internal class RExecuteConstructorTransitionService : RExecServiceAdapter
    {
        /// <summary>
        /// Свойство. Идентификатор типа
        /// </summary>
        [RServicePropertyAttribute("p_nP01TPID")]
        public long TypeID
        {
            // Unlike the other services, this one does not set AutoAddErrorParam to false.
            get;
            set;
        }

        /// <summary>
        /// Свойство. Название перехода
        /// </summary>
        [RServicePropertyAttribute("p_sP09NAME")]
        public string TransitionName
        {
            get;
            set;
        }

        /// <summary>
        /// Свойство. Дата перехода
        /// </summary>
        [RServicePropertyAttribute("p_dtOperDate", Direction = System.Data.ParameterDirection.Input, OutDbType = QUARATOR.Common.DbParameterType.DateTime)]
        public DateTime OperDate
        {
            // The database type is given explicitly as DateTime. The other properties are mapped
            // with defaults.
            get;
            set;
        }

        /// <summary>
        /// Свойство. Идентификатор пользователя
        /// </summary>
        [RServicePropertyAttribute("p_nEMID")]
        public long UserID
        {
            get;
            set;
        }

        /// <summary>
        /// Свойство. Идентификатор рабочего места
        /// </summary>
        [RServicePropertyAttribute("p_nOFID")]
        public long WorkplaceID
        {
            get;
            set;
        }

        /// <summary>
        /// Свойство. Идентификатор филиала
        /// </summary>
        [RServicePropertyAttribute("p_nOWID")]
        public long DepartmentID
        {
            get;
            set;
        }
    }
}
