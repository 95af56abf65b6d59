namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    using System;
    using QUARATOR.Common;

    /// <summary>
    /// Адаптер для удаления части графиков
    /// </summary>   
    [RServiceName("CREDIT.DELETE_PART_SCHEDULE", AutoAddErrorParam = false, ThisOnly = true)]
    public class DeleteSchedRepaymentsAdapter : RExecServiceAdapter
    {

        /// <summary>
        /// Without an end date P_DATEEND is sent as null.
        /// </summary>
        public DeleteSchedRepaymentsAdapter(decimal agid, decimal mode, decimal? type)
        {
            this.Agid = agid;
            this.Mode = mode;
            this.Type = type;
            this.DateEnd = null;
        }

        /// <summary>
        /// Calls the three-argument constructor first, then overrides the null end date.
        /// </summary>
        public DeleteSchedRepaymentsAdapter(decimal agid, decimal mode, decimal? type, DateTime? dateEnd)
            : this(agid, mode, type)
        {
            this.DateEnd = dateEnd;
        }

        /// <summary>
        /// ID кредитного договора
        /// </summary>
        [RServiceProperty("P_AGID")]
        public decimal Agid { get; set; }

        /// <summary>
        /// Режим (0-специальный счет, 1-ссудный счет, 2-% по трансферту, 3-удаление приостановленных операций)
        /// </summary>
        [RServiceProperty("P_MODE")]
        public decimal Mode { get; set; }

        /// <summary>
        /// C какого %-та начинаем (0-основной, 1-просрочка, 2-внебаланс, null - все)
        /// </summary>
        [RServiceProperty("P_TYPE")]
        public decimal? Type { get; set; }

        /// <summary>
        /// Дата окончания
        /// </summary>
        [RServiceProperty("P_DATEEND")]
        public DateTime? DateEnd { get; set; }
    }
}
