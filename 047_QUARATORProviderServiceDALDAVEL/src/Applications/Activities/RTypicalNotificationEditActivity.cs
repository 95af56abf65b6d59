using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// класс Типовое уведомление
    /// </summary>
    public class RTypicalNotificationEditActivity : RBasePhaseActivity
    {
        /// <summary>
        /// конструктор класса
        /// </summary>
        /// <param name="scriptState"></param>
        public RTypicalNotificationEditActivity(IScriptState scriptState)
            : base(scriptState) { }
        /// <summary>
        /// получение представления
        /// </summary>
        /// <returns></returns>

        protected override IView OnGetView()
        {
            return new QUARATOR.ProviderService.DALDAVEL.Presentation.RTypicalNotificationEditView();
        }
        /// <summary>
        /// Получение модели представления
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            return new QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels.RTypicalNotificationEditViewModel(this);
        }
        /// <summary>
        /// Начало выполнения фазы
        /// </summary>
        /// <param name="activityParameters"></param>

        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters)
        {

            // An unset read-only flag defaults to false, so the notification opens for editing
            // unless the script asks otherwise. The wrapper must already be assigned, as this
            // auto-property has no lazy creation.
            if (IsReadOnly.IsNull)
            {
                IsReadOnly.Value = false;
            }

            // The base start runs after the flag is settled, so the view model sees a definite
            // value.
            base.OnStarting(activityParameters);
        }
        /// <summary>
        /// Режим только чтение
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимТолькоЧтение")]
        public BoolWrapper IsReadOnly { get; set; }
        /// <summary>
        /// Идентификатор типового уведомления
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДТиповогоУведомления")]
        public NumberWrapper TypicalNotificationID { get; set; }
    }
}
