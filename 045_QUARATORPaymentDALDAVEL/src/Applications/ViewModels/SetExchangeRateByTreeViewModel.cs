/*
 * Lets the user pick one exchange rate from a department's rate collection and hands the choice
 * back as the activity result. The constructor preselects the given rate if the collection has an
 * item with its ID, and otherwise the first item. OK returns an Ok result carrying the selected
 * rate, and is allowed only while a rate is selected. Close returns a Cancel result with no value.
 */
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Business.Money;
    using QUARATOR.Core;
    using QUARATOR.Activity.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Модель данных установщика курсов валют по дереву
    /// </summary>
    public class SetExchangeRateByTreeViewModel : RBaseEditableViewModel
    {
        /// <summary>
        /// The list the user chooses from. It is assumed non-null, because the constructor reads
        /// Count at once.
        /// </summary>
        private RDepartmentExchangeRatesCollection exchangeRatesCollection;


        /// <summary>
        /// The current choice, returned by OnOkCommand. It stays null when the collection is empty.
        /// </summary>
        private RExchangeRate exchangeRate;

        /// <summary>
        /// Конструктор 
        /// </summary>
        public SetExchangeRateByTreeViewModel(IActivity activity, RDepartmentExchangeRatesCollection exchangeRatesCollection, RExchangeRate presetRate)
            : base(activity)
        {
            this.ExchangeRatesCollection = exchangeRatesCollection;

            // With an empty collection nothing is selected, so OnCanOkCommand keeps OK disabled.
            if (this.ExchangeRatesCollection.Count > 0)
            {
                if (presetRate != null)
                {
                    // The preset rate is looked up by ID in the collection rather than used as
                    // given. If no item has that ID, the result is null and the fallback below
                    // applies.
                    this.ExchangeRate = this.ExchangeRatesCollection.Find(presetRate.ID);
                }

                if (this.ExchangeRate == null)
                {
                    this.ExchangeRate = this.ExchangeRatesCollection[0];
                }
            }
        }

        /// <summary>
        /// Коллекция курсов валют
        /// </summary>
        public RDepartmentExchangeRatesCollection ExchangeRatesCollection
        {
            get
            {
                return this.exchangeRatesCollection;
            }
            set
            {
                this.exchangeRatesCollection = value;
                RaisePropertyChanged(() => this.ExchangeRatesCollection);
            }
        }
        
        /// <summary>
        /// Курс валюты
        /// </summary>
        public RExchangeRate ExchangeRate
        {
            get
            {
                return this.exchangeRate;
            }
            set
            {
                this.exchangeRate = value;
                RaisePropertyChanged(() => this.ExchangeRate);
            }
        }

        /// <summary>
        /// ОБработать кнопку ОК.
        /// </summary>
        protected override void OnOkCommand()
        {
            // The result is set before base.OnOkCommand so that it is in place when the dialog
            // closes.
            IActivityResult activityResult = new RActivityResult(ActivityResultStatus.Ok, this.ExchangeRate);


            this.SetResult(activityResult);

            base.OnOkCommand();
        }

        /// <summary>
        /// Обработать кнопку Закрыть.
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Cancel carries null, so the caller must check the status before reading the value.
            IActivityResult activityResult = new RActivityResult(ActivityResultStatus.Cancel, null);
            
            this.SetResult(activityResult);

            base.OnCloseCommand();
        }

        /// <summary>
        /// Обработать кнопку ОК
        /// </summary>
        /// <returns>True - если возможно закрыть диалог по кнопке ОК.</returns>
        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && this.ExchangeRate != null;
        }
    }
}
