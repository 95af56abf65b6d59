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
    /// Базовое активити - при выозве операции отчета перед реализацией вызывает фильтр для на основе параметров отчета.
    /// </summary>
    public abstract class RBaseFileExchangeByReportActivity : RBasePhaseActivity
    {
        /// <summary>
        ///  Инициализирует новый экземпляр класса <see cref="RBaseFileExchangeByReportActivity"/>.
        /// </summary>
        /// <param name="scriptState">Состояние выполнения скрипта.</param>
        public RBaseFileExchangeByReportActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Gets or sets ИмяОтчета - Подготовка файла для выгрузки во внешнюю систему.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        public StringWrapper ReportName { get; set; }

        /// <summary>
        /// Gets or sets ПараметрыОтчета - Подготовка файла для выгрузки во внешнюю систему.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        public StringWrapper ReportParameters { get; set; }
    }
}
