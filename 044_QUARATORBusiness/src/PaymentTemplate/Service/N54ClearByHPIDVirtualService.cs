using QUARATOR.Common;

namespace QUARATOR.Business.PaymentTemplate.Service
{
    /// <summary>
    /// Сервис виртуальной таблицы для очистки
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N54_BY_HPID", AutoAddErrorParam = false)]
    class N54ClearByHPIDVirtualService : Common.RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор сервиса на очистку
        /// </summary>
        /// <param name="hpid">Уникальный идентификатор шаблона</param>
        public N54ClearByHPIDVirtualService(decimal hpid) {
            // The only parameter; the clear procedure is driven entirely by this template ID.
            this.HPID = hpid;
        }

        /// <summary>
        /// Уникальный идентификатор шаблона
        /// </summary>
        [RServiceProperty("HPID")]
        private decimal HPID { get; set; }
    }
}
