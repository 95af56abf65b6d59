/*
 * Supplies a fixed configuration for the dossier document screen and takes no stage parameters for
 * it. It builds the same edit view and view model as DossierDocumentEditActivity, but answers the
 * IDossierDocumentActivity members with constants. The work mode is always the numeric value of
 * emForView and the new-file check is always false. The owner, type, tree and size members share
 * one lazily created number wrapper, and the directory and extension members share one string
 * wrapper. Only ExternalSystemID is bound to a stage parameter.
 */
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
    /// Этап со всеми параметрами для контроллера папки с документами
    /// </summary>
    public class DossierDocumentControllerActivity: RBasePhaseActivity, IDossierDocumentActivity
    {
        /// <summary>
        /// Shared by OwnerID, OwnerTypeID, BaseTypeID, TreeID and FileMaxSize. NumberWrapper.Value
        /// can be assigned, so a value written through any one of these members is seen through all
        /// five.
        /// </summary>
        private NumberWrapper nullNumberWrapper;
        private NumberWrapper NullNumberWrapper
        {
            get
            {
                // Created with the parameterless constructor on first read and then kept, so every
                // later read returns the same instance.
                if (this.nullNumberWrapper == null)
                {
                    this.nullNumberWrapper = new NumberWrapper();
                }
                return this.nullNumberWrapper;
            }
        }

        /// <summary>
        /// Shared by LoadDirectory and AvailableFileExtensions in the same way as the number
        /// wrapper above.
        /// </summary>
        private StringWrapper nullStringWrapper;
        private StringWrapper NullStringWrapper
        {
            get
            {
                // Created on first read and reused afterwards.
                if (this.nullStringWrapper == null)
                {
                    this.nullStringWrapper = new StringWrapper();
                }
                return this.nullStringWrapper;
            }
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        public DossierDocumentControllerActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        /// <summary>
        /// Режим работы
        /// </summary>
        public NumberWrapper WorkMode
        {
            get
            {
                // Returns a new wrapper on every read, holding the enum member's integer value
                // converted to decimal. A caller that changes the returned wrapper does not change
                // what later reads return.
                return new NumberWrapper((decimal)ViewModelEditMode.emForView);
            }
        }
        /// <summary>
        /// Идентификатор владельца папки
        /// </summary>
        public NumberWrapper OwnerID
        {
            get { return NullNumberWrapper; }
        }
        /// <summary>
        /// Идентификатор типа владельца папки
        /// </summary>
        public NumberWrapper OwnerTypeID
        {
            get { return NullNumberWrapper; }
        }
        /// <summary>
        /// Базовый тип документа
        /// </summary>
        public NumberWrapper BaseTypeID
        {
            get { return NullNumberWrapper; }
        }
        /// <summary>
        /// Идентификатор именованного списка условий
        /// </summary>
        public NumberWrapper TreeID
        {
            get { return NullNumberWrapper; }
        }
        /// <summary>
        /// Необходима проверка файлов
        /// </summary>
        public BoolWrapper NeedAcceptToNewFiles
        {
            get
            {
                // Returns a new wrapper holding false on every read, so this activity never asks
                // for new files to be checked.
                return new BoolWrapper(false);
            }
        }
        /// <summary>
        /// Каталог для загрузки
        /// </summary>
        public StringWrapper LoadDirectory
        {
            get { return NullStringWrapper; }
        }
        /// <summary>
        /// Максимальный размер файла
        /// </summary>
        public NumberWrapper FileMaxSize
        {
            get { return NullNumberWrapper; }
        }
        /// <summary>
        /// Допустимые расширения
        /// </summary>
        public StringWrapper AvailableFileExtensions
        {
            get { return NullStringWrapper; }
        }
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
            // This is the same view type that DossierDocumentEditActivity creates. The two classes
            // differ only in where the interface values come from: fixed here, stage parameters
            // there.
            return new DossierDocumentEditView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new DossierDocumentEditViewModel(this);
        }
    }
}
