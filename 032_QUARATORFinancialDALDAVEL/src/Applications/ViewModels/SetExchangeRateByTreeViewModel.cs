/*
 * View model for a dialog that picks one exchange rate from a department's rate collection. The
 * constructor preselects the preset rate, matched by ID, or else the first entry. OK returns the
 * chosen rate as an Ok result, and closing returns Cancel with a null payload. OK is enabled only
 * while a rate is selected.
 */
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Money;
using QUARATOR.Activity.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class SetExchangeRateByTreeViewModel : RBaseEditableViewModel
    {
        public SetExchangeRateByTreeViewModel(IActivity activity, RDepartmentExchangeRatesCollection exchangeRatesCollection,
                                              RExchangeRate presetRate)
            : base(activity)
        {
            ExchangeRatesCollection = exchangeRatesCollection;
            // With an empty collection nothing is selected, so ExchangeRate stays null and
            // OnCanOkCommand keeps OK disabled.
            if (ExchangeRatesCollection.Count > 0)
            {
                if (presetRate != null)
                {
                    ExchangeRate = ExchangeRatesCollection.Find(presetRate.ID);
                }
                // Falls back to the first rate both when no preset was passed and when Find found
                // no rate with the preset's ID.
                if (ExchangeRate == null)
                {
                    ExchangeRate = ExchangeRatesCollection[0];
                }
            }
        }


        private RDepartmentExchangeRatesCollection exchangeRatesCollection;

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

        private RExchangeRate exchangeRate;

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

        protected override void OnOkCommand()
        {
            // The payload is the selected RExchangeRate object itself, not wrapped in a list.
            IActivityResult res = new RActivityResult(ActivityResultStatus.Ok, this.ExchangeRate);
            this.SetResult(res);
            base.OnOkCommand();
        }

        protected override void OnCloseCommand()
        {
            IActivityResult res = new RActivityResult(ActivityResultStatus.Cancel, null);
            this.SetResult(res);
            base.OnCloseCommand();
        }

        protected override bool OnCanOkCommand()
        {
            // Adds a selection check on top of whatever the base class requires.
            return base.OnCanOkCommand() && (this.ExchangeRate != null);
        }
    }
}
