using System;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    using QUARATOR.Common;
    using QUARATOR.Agree.Agree;

    /// <summary>
    /// График долга клиента в кредитном договоре
    /// Свойства "Общая просроч.ссуд.долга(OVDR)" и "Просрочка ссуд.долга, не вкл.в резерв"(OVNP)
    /// добавлены при появлении представления VIEW "Расходы в разрезе счетов" перед отправкой схемы погашения в ЦАПУ
    /// </summary>
    public class StreamRepaymentDebt : StreamRepayment
	{
		#region Constructors
        public StreamRepaymentDebt()
        {
        }

        public StreamRepaymentDebt(decimal idAgree, int type, DateTime expd, DateTime begd)
            : base(idAgree, type, expd, begd)
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// Mapped to column OVDR; the setter raises change notification so bound views refresh.
        /// </summary>
        private decimal? _overdue;
        [RSavedProperty("OVDR", "")]
        public decimal? Overdue
        {
            get { return _overdue; }

            set
            {
                _overdue = value;
                NotifyPropertyChanged(() => Overdue);
            }
        }

        /// <summary>
        /// Mapped to column OVNP.
        /// </summary>
        private decimal? _overdueNeedToPay;
        [RSavedProperty("OVNP", "")]
        public decimal? OverdueNeedToPay
        {
            get { return _overdueNeedToPay; }

            set
            {
                _overdueNeedToPay = value;
                NotifyPropertyChanged(() => OverdueNeedToPay);
            }
        }

        #endregion
    }
}
