using System.Data;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// Сервис проверки необходимости подтверждения перехода для выбранных объектов
    /// </summary>
    [RServiceName("STATE_MACHINE.GetNeedConfirm4SelectedObjects", AutoAddErrorParam = false)]
    internal class RGetNeedConfirm4SelectedObjectsService : RExecServiceAdapter
    {
        /// <summary>
        /// Инициализирует экземпляр класса по названию перехода
        /// </summary>
        /// <param name="transitionName"> Название объекта перехода</param>
        public RGetNeedConfirm4SelectedObjectsService(string transitionName)
        {
            // Mode 0 means the transition is identified by name.
            this.UseSystemName = 0;
            this.TransitionName = transitionName;
        }

        /// <summary>
        /// Инициализирует экземпляр класса по системному имени перехода
        /// </summary>
        /// <param name="transitionSystemName"> Перечисление системного типа перехода</param>
        public RGetNeedConfirm4SelectedObjectsService(TransitionSystemName transitionSystemName)
        {
            // The zero enum value is rejected because it cannot identify a transition.
            if (transitionSystemName == 0)
            {
                throw new System.ComponentModel.InvalidEnumArgumentException("transitionSystemName");
            }

            this.UseSystemName = 1;
            // The numeric value of the enum is sent as text with mode 1. For example, value 5 is
            // sent as "5".
            this.TransitionName = ((int)transitionSystemName).ToString();
        }

        /// <summary>
        /// Название объекта перехода
        /// </summary>
        [RServicePropertyAttribute("p_sTranName")]
        public string TransitionName
        {
            get;
            private set;
        }

        /// <summary>
        /// Системное название объекта перехода
        /// </summary>
        [RServicePropertyAttribute("p_nSystemName")]
        private int UseSystemName
        {
            get;
            set;
        }

        /// <summary>
        /// Внутренний результат
        /// </summary>
        [RServicePropertyAttribute("p_Result", Direction = System.Data.ParameterDirection.Output, OutDbType = QUARATOR.Common.DbParameterType.Int)]
        private int InternalResult
        {
            get;
            set;
        }

        /// <summary>
        /// Свойство. Требуется ли подтверждение перехода
        /// </summary>
        [RNonServicePropertyAttribute]
        public bool NeedConfirm
        {
            get
            {
                // Only an output of exactly 1 counts as needing confirmation. Any other value
                // means no.
                return (this.InternalResult == 1);
            }
        }
    }
}
