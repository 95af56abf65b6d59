/*
 * Interface step that supplies a fixed view and a view model built around this activity and
 * exposes a point-of-service ID property. That property has no ActivityParameter attribute, and no
 * start-up checks or defaults are applied.
 */
using QUARATOR.Core;

using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие интерфейсного этапа регистрации выплаты перевода, произведенного Migom (Поиск по номеру перевода)
    /// </summary>
    public class MigomRemittancePaymentFindCNRActivity : RBasePhaseActivity
    {
        public MigomRemittancePaymentFindCNRActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        
        #region Свойства

        /// <summary>
        /// Идентификатор точки обслуживания
        /// </summary>
        public NumberWrapper PointOfServiceId { get; set; }

        #endregion


        #region Выполнение действия

        protected override IViewModel OnGetViewModel()
        {
            return new MigomRemittancePaymentFindCNRViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new MigomRemittancePaymentFindCNRView();
        }
        #endregion
    }
}
