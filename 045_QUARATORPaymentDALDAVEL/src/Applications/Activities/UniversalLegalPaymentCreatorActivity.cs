/*
 * Interface step that supplies a fixed view and a view model built around this activity. It
 * exposes four step parameters: a working mode, a pay-in currency and two flags. At start-up each
 * empty flag is set to false before the base logic runs, so both hold a definite value afterwards.
 * The working mode and currency stay as configured, possibly empty.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;


namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
	/// Действие интерфейсного этапа создания платежа в пользу юридического лица
	/// </summary>
    public class UniversalLegalPaymentCreatorActivity : RBasePhaseActivity
    {
        
        #region Параметры

        /// <summary>
        /// РежимРаботы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingMode { get; set; }

        /// <summary>
        /// Валюта внесения НСИ
        /// </summary>
        [ActivityParameter(AlternativeName = "ВалютаВнесения")]
        public NumberWrapper PayInCurrency { get; set; }

        /// <summary>
        /// ПризнакКомиссииКлиентаРассчитываетсяБанком
        /// </summary>
        [ActivityParameter(AlternativeName = "КомиссияКлиентаРасчитываетсяБанком")]
        public BoolWrapper IsBankCalculateClientFee { get; set; }

        /// <summary>
        /// ПризнакЗапретаНаИзменениеТочкиВыплаты
        /// </summary>
        [ActivityParameter(AlternativeName = "ЗапретИзмененияТочкиВыплаты")]
        public BoolWrapper BanForChangingDestinationPointOfService { get; set; }

        #endregion

        /// <summary>
        /// конструктор действия
        /// </summary>
        public UniversalLegalPaymentCreatorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #region Выполнение действия

        /// <summary>
        /// начало выполнения действия
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Both flag wrappers must be non-null here, and only empty values are replaced. For
            // example, if the configuration sets only IsBankCalculateClientFee to true, that flag
            // ends true and BanForChangingDestinationPointOfService ends false.
            if (IsBankCalculateClientFee.IsNull)
            {
                IsBankCalculateClientFee.Value = false;
            }
            if (BanForChangingDestinationPointOfService.IsNull)
            {
                BanForChangingDestinationPointOfService.Value = false;
            }
            base.OnStarting(activityParameters);
        }
        
        protected override IViewModel OnGetViewModel()
        {
            return new UniversalLegalPaymentCreatorViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new UniversalLegalPaymentCreatorView();
        }
        #endregion
    }
}
