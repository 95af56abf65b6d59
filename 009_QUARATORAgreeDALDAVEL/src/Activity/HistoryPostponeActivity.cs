/*
 * Defines a visual activity that pairs a HistoryPostponeView with a HistoryPostponeViewModel built
 * around this activity, and carries AgreementId and TypeAgreement for it.
 */
namespace QUARATOR.Agree.DALDAVEL.Activity
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Agree.DALDAVEL.Application.Presentations;
    using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
    using QUARATOR.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    internal class HistoryPostponeActivity : RBaseVisualActivity
    {
        /// <summary>
        /// Unlike the phase activities in this namespace, this one takes no script state and calls
        /// the parameterless base constructor.
        /// </summary>
        public HistoryPostponeActivity() : base() { }

        /// <summary>
        /// Переопределенный метод, возвращающий ссылку на представление
        /// </summary>
        protected override IView OnGetView()
        {
            return new HistoryPostponeView();
        }

        /// <summary>
        /// Переопределенный метод, возвращающий ссылку на модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new HistoryPostponeViewModel(this);
        }

        #region Property

        /// <summary>
        /// Neither property has an initializer or ActivityParameter attribute, so both are null
        /// until set.
        /// </summary>
        public NumberWrapper AgreementId { get; set; }

        public NumberWrapper TypeAgreement { get; set; }

        #endregion
    }
}
