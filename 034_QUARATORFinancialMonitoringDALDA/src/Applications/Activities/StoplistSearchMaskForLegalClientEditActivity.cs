using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;
using QUARATOR.Activity.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Маска условий поиска клиента для сверки с доставляемым документом
    /// </summary>
    public class StoplistSearchMaskForLegalClientEditActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="maskVM">маска для поиска</param>
        public StoplistSearchMaskForLegalClientEditActivity(StoplistSearchMaskForLegalClientViewModel maskVM)
        {
            // The source mask view model is kept only to hand it to the edit view model built in
            // OnGetViewModel.
            MaskVM = maskVM;
        }

        /// <summary>
        /// Маска параметров поиска
        /// </summary>
        private StoplistSearchMaskForLegalClientViewModel MaskVM { get; set; }

        /// <summary>
        /// Редактирование клиентской информации маски параметров поиска
        /// </summary>
        /// <returns>Вид-редактор информации о клиенте</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new StoplistSearchMaskLegalClientEditView();
        }

        /// <summary>
        /// Редактирование клиентской информации маски параметров поиска
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Each call creates a new edit view model, and all of them share the same MaskVM for
            // the legal client.
            return new StoplistSearchMaskForLegalClientEditViewModel(this, MaskVM);
        }
    }
}
