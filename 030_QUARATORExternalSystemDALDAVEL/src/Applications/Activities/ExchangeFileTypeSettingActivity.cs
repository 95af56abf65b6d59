namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Assistants;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;

    /// <summary>
    /// Активити для просмотра настроек типов файлов обмена
    /// </summary>
    public class ExchangeFileTypeSettingActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ExchangeFileTypeSettingActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменные состояния выполнения операции.</param>
        public ExchangeFileTypeSettingActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Режим просмотра
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "РежимПросмотра")]
        public BoolWrapper IsReadOnlyMode
        {
            // An unset wrapper is left null, so readers must handle the absent value.
            get;
            set;
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Реализация представления.</returns>
        protected override IView OnGetView()
        {
            // The view is created per call.
            return new ExchangeFileTypeSettingView();
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Реализация модели представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model reads IsReadOnlyMode from the activity.
            return new ViewModels.ExchangeFileTypeSettingViewModel(this);
        }
    }
}
