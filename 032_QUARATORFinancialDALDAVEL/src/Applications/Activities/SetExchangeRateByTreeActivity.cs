/*
 * An editable visual activity that shows the exchange-rate tree view and passes the department
 * rate collection and the preset rate, both set by the caller through properties, to its view
 * model.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class SetExchangeRateByTreeActivity : RBaseEditableVisualActivity
    {
        public RDepartmentExchangeRatesCollection ExchangeRatesCollection { get; set; }

        public RExchangeRate PresetRate { get; set; }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new QUARATOR.Financial.DALDAVEL.Presentation.SetExchangeRateByTreeView();
        }

        /// <summary>
        /// Both properties are read at this call, so values assigned after the view model is built
        /// do not reach it.
        /// </summary>
        protected override ViewModel.Core.IViewModel OnGetViewModel()
        {
            return new QUARATOR.Financial.DALDAVEL.Applications.ViewModels.SetExchangeRateByTreeViewModel(
                this, ExchangeRatesCollection, PresetRate);
        }
    }
}
