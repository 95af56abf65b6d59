using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие задачи оформления перевода UniversalTransfer, IForYou
    /// </summary>
    public class UniversalOutRemittanceCreatorActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"></param>
        public UniversalOutRemittanceCreatorActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// The view model gets this activity so it can read the working mode, bans and extra
        /// parameters set before start.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new UniversalOutRemittanceCreatorViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new UniversalOutRemittanceCreatorView();
        }

        /// <summary>
        /// Fills defaults only for parameters the script left unset, before the base start runs, so
        /// the view model never sees a null mode or ban flag.
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (WorkingMode.IsNull)
            {
                // Working mode 1 is the default when the script gives none.
                WorkingMode.Value = 1;
            }
            if (BanForChangingDestinationPointOfService.IsNull)
            {
                // Unset bans mean the payout point and recipient may be changed, and the fee is
                // not calculated by the bank.
                BanForChangingDestinationPointOfService.Value = false;
            }
            if (BanForChangingRecipientClientOnEditing.IsNull)
            {
                BanForChangingRecipientClientOnEditing.Value = false;
            }
            if (IsBankCalculateClientFee.IsNull)
            {
                IsBankCalculateClientFee.Value = false;
            }

            // Called last so the base start sees the defaults already in place.
            base.OnStarting(activityParameters);
        }

        /// <summary>
        /// Режим работы ПОС. Название параметра зашивается также в Варианты использования
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingMode { get; set; }

        /// <summary>
        /// ID валюты внесения перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "ВалютаВнесения")]
        public NumberWrapper PayInCurrency { get; set; }

        /// <summary>
        /// Запрет изменения точки выплаты перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "ЗапретИзмененияТочкиВыплаты")]
        public BoolWrapper BanForChangingDestinationPointOfService { get; set; }

        /// <summary>
        /// Запрет изменения получателя при редактировании
        /// </summary>
        [ActivityParameter(AlternativeName = "ЗапретИзмененияПолучателяПриРедактировании")]
        public BoolWrapper BanForChangingRecipientClientOnEditing { get; set; }

        /// <summary>
        /// Комиссия клиента, которую тот вносит вместе с суммой перевода, расчитывается Банком
        /// </summary>
        [ActivityParameter(AlternativeName = "КомиссияКлиентаРасчитываетсяБанком")]
        public BoolWrapper IsBankCalculateClientFee { get; set; }

        /// <summary>
        /// Дополнительные параметры провайдера перевода
        /// </summary>
        [ActivityParameter(AlternativeName = "ДополнительныеПараметры")]
        public StringWrapper ExtendParametersValue { get; set; }
    }
}
