using QUARATOR.Core;
using QUARATOR.Core.ApplicationParameters;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Agree.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Business.Document;
using QUARATOR.Business.Agree;
using QUARATOR.Interfaces.Documents;
using QUARATOR.Business.Client;
using QUARATOR.Payments.DALDAVEL.Applications.Activities;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Этап со всеми параметрами для загрузки\скачивания документов
    /// </summary>
    public class DossierDocumentEditActivity: RBasePhaseActivity, IDossierDocumentActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public DossierDocumentEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkMode { get; set; }
        /// <summary>
        /// Идентификатор владельца папки
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДВладельца")]
        public NumberWrapper OwnerID { get; set; }
        /// <summary>
        /// Идентификатор типа владельца папки
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипВладельца")]
        public NumberWrapper OwnerTypeID { get; set; }
        /// <summary>
        /// Базовый тип документа
        /// </summary>
        [ActivityParameter(AlternativeName = "БазовыйКлассДокумента")]
        public NumberWrapper BaseTypeID { get; set; }
        /// <summary>
        /// Идентификатор именованного списка условий
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДИменованногоСписка")]
        public NumberWrapper TreeID { get; set; }
        /// <summary>
        /// Необходима проверка файлов
        /// </summary>
        [ActivityParameter(AlternativeName = "ТребуетсяКонтрольДляНовыхИзображений")]
        public BoolWrapper NeedAcceptToNewFiles { get; set; }
        /// <summary>
        /// Каталог для загрузки
        /// </summary>
        [ActivityParameter(AlternativeName = "КаталогДляЗагрузки")]
        public StringWrapper LoadDirectory { get; set; }
        /// <summary>
        /// Максимальный размер файла
        /// </summary>
        [ActivityParameter(AlternativeName = "МаксимальныйРазмерФайла")]
        public NumberWrapper FileMaxSize { get; set; }
        /// <summary>
        /// Допустимые расширения
        /// </summary>
        [ActivityParameter(AlternativeName = "ДопустимыеРасширенияФайлов")]
        public StringWrapper AvailableFileExtensions { get; set; }
        /// <summary>
        /// Идентификатор внешней системы, запросившей операцию
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДВнешнейСистемы")]
        public NumberWrapper ExternalSystemID { get; set; }
        /// <summary>
        /// Получить представление
        /// </summary>
        protected override IView OnGetView()
        {
            // Same view as the controller activity. Here every value comes from a stage parameter
            // named in the ActivityParameter attribute.
            return new DossierDocumentEditView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // A new view model is built on each call and is given this activity. Parameters that
            // the stage does not supply keep whatever the binding leaves in them.
            return new DossierDocumentEditViewModel(this);
        }
    }
}
