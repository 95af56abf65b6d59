namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Assistants;
    using QUARATOR.BankOperation.Assistants;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Dialogs;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using VMRProcessFileExchange = ViewModels.PrepareToSendFileViewModel;

    /// <summary>
    /// Базовое активити - при выозве операции отчета(сначало вызывает форму фильтрации отчета, потом уже реализация).
    /// </summary>
    public abstract class RBaseFileExchangeActivity : RBaseFileExchangeByReportActivity,
                                                                          IBaseFileExchangeAutoLoadActivity
    {
        /// <summary>
        ///  Инициализирует новый экземпляр класса <see cref="RBaseFileExchangeActivity"/>.
        /// </summary>
        /// <param name="scriptState">Состояние выполнения скрипта.</param>
        public RBaseFileExchangeActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Gets or sets Автозаполнение - Подготовка файла для выгрузки во внешнюю систему.
        /// </summary>
        [ActivityParameter(AlternativeName = "Автозаполнение")]
        public BoolWrapper AutoLoad { get; set; }

        /// <summary>
        /// Gets or sets Автообработка - Подготовка файла для выгрузки во внешнюю систему.
        /// </summary>
        [ActivityParameter(AlternativeName = "Автообработка")]
        public BoolWrapper AutoSave { get; set; }
    }
}
