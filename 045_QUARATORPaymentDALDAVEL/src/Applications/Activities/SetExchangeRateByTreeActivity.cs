/*
 * Shows the exchange rate input screen. It passes the caller's ExchangeRatesCollection and
 * PresetRate straight to the SetExchangeRateByTreeViewModel constructor, so both must be assigned
 * before the view model is requested.
 */
#region Usings

using QUARATOR.Activity.Core;
using QUARATOR.Business.Money;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Предоставляет интерфейс ввода курса валюты
    /// </summary>
    public class SetExchangeRateByTreeActivity : RBaseEditableVisualActivity
    {
        public RDepartmentExchangeRatesCollection ExchangeRatesCollection { get; set; }

        public RExchangeRate PresetRate { get; set; }
        protected override IView OnGetView()
        {
            return new SetExchangeRateByTreeView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The values are taken at construction; changes made to the properties after this call
            // are not seen here.
            return new SetExchangeRateByTreeViewModel(this, ExchangeRatesCollection, PresetRate);
        }
    }
}
