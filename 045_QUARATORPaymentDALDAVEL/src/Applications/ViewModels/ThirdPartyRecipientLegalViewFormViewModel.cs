/*
 * Holds the data for a form that shows a third-party recipient that is a legal entity. It exposes
 * the historical legal record passed in and a read-only flag, and raises PropertyChanged when
 * either is set through its property. The window title is also set from the caller.
 */
using QUARATOR.Business.Legal;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Данные для представления формы Третье лицо(получатель) - Правовое лицо
    /// </summary>
    public class ThirdPartyRecipientLegalViewFormViewModel : RBaseEditablePhaseViewModel
    {

        /// <summary>
        /// The legal entity shown. It comes from the constructor and is exposed unchanged.
        /// </summary>
        private RHistoricalLegal legal;
        private bool isReadOnly;

        /// <summary>
        /// Конструктор 
        /// </summary>
        public ThirdPartyRecipientLegalViewFormViewModel(IActivity activity, string title, RHistoricalLegal legal, bool isReadOnly)
            : base(activity)
        {
            this.Title = title;

            this.Legal = legal;
            // Assigned to the field directly, so no change notification is raised for the initial
            // value.
            this.isReadOnly = isReadOnly;
        }

        /// <summary>
        /// Получатель
        /// </summary>
        public RHistoricalLegal Legal
        {
            get
            {
                return this.legal;
            }
            set
            {
                this.legal = value;
                RaisePropertyChanged(() => this.Legal);
            }
        }

        /// <summary>
        /// Режим отображения
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                this.isReadOnly = value;
                RaisePropertyChanged(() => this.IsReadOnly);
            }
        }
    }
}
