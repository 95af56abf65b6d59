using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core.ActivitySupport;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Documents.DALDAVEL.TrustAgree.Agents;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels;
using QUARATOR.Documents.DALDAVEL.TrustAgree.Presentation;
using QUARATOR.Business.Agree;
using QUARATOR.ViewModel.Core;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.Activities
{
    /// <summary>
    /// Активность подписания доверенности.
    /// </summary>
    public class TrustAgreeActivity : ThirdPartyRightsActivity
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        /// <param name="scriptState">Контекст операции.</param>
        public TrustAgreeActivity(IScriptState scriptState)
            : base(scriptState)
        {

        }
        #region Параметры

        /// <summary>
        /// Идентификатор документа доверенности для редактирования/открытия.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдСоглашения")]
        public NumberWrapper IDTrustAgree { get; set; }

        /// <summary>
        /// Признак автоподтверждения документа.
        /// </summary>
        [ActivityParameter(AlternativeName = "АвтоПодтверждение")]
        protected BoolWrapper AutoConfirmProperty { get; set; }
        /// <summary>
        /// Автоматическое подтверждение документа при сохранении приходно-расходного ордера.
        /// </summary>
        public bool? AutoConfirm
        {
            get { return AutoConfirmProperty.Value; }
            set { AutoConfirmProperty.Value = value; }
        }

        /// <summary>
        /// Устанавливает дату окончания срока действия документа доверенности.
        /// </summary>
        [ActivityParameter(AlternativeName = "ДатаОкончанияДействия")]
        protected DateWrapper DocumentFinishDateProperty { get; set; }
        /// <summary>
        /// Дата окончания срока действия документа доверенности.
        /// </summary>
        public DateTime? DocumentFinishDate
        {
            get { return DocumentFinishDateProperty.Value; }
            set { DocumentFinishDateProperty.Value = value; }
        }

        /// <summary>
        /// Состояние документа после выполнения отправки при сохранении.
        /// </summary>
        [ActivityParameter(AlternativeName = "НовоеСостояние")]
        protected NumberWrapper NewStateIdProperty { get; set; }
        /// <summary>
        /// Новое состояние ОПС.
        /// </summary>
        public decimal? NewStateId
        {
            // A missing wrapper reads as null rather than throwing.
            get { return NewStateIdProperty != null ? NewStateIdProperty.Value : default(decimal?); }
            set
            {
                // The first assignment creates the wrapper. Later assignments reuse it.
                if (NewStateIdProperty == null)
                { NewStateIdProperty = new NumberWrapper(value); return; }
                NewStateIdProperty.Value = value;
            }
        }

        #endregion

        #region Переопределения

        /// <summary>
        /// Вычисляет тип объекта доверительного управления
        /// </summary>
        /// <returns>Тип объекта доверительного управления</returns>
        protected override RObjectStandardTypes GetOwnerType()
        {
            return RObjectStandardTypes.TrustManagement;
        }

        /// <summary>
        /// Устанавливает представление для указанного рабочего режима.
        /// </summary>
        /// <returns>Возвращает представление.</returns>
        protected override IView OnGetView()
        {
            return new TrustAgreeView();

        }

        /// <summary>
        /// Устанавливает модель представления.
        /// </summary>
        /// <returns>Возвращает модель для формы представления.</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new TrustAgreeViewModel(this);
        }

        /// <summary>
        /// Контроль правильности заполнения параметров активности при запуске.
        /// </summary>
        /// <param name="activityParameters">Параметры запуска</param>  
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // ADD, EDIT, READ and COPY share one check. PRINT skips it. Any other mode records an
            // error and terminates.
            switch (WorkingMode)
            {
                case ViewModelEditMode.ADD:
                case ViewModelEditMode.EDIT:
                case ViewModelEditMode.READ:
                case ViewModelEditMode.COPY:
                    // Without an explicit agreement ID, the document must come from the operation
                    // itself.
                    if (IDTrustAgree == null || !IDTrustAgree.Value.HasValue)
                    {
                        // The operation must carry exactly one document. Zero or several record
                        // OPERDOC004.
                        if (ScriptState.OperationDocuments.Count != 1)
                        {
                            ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                            Terminate();
                        }

                        // The single document's primary object type must be 1236. Any other type
                        // records OPERDOC007.
                        if (ScriptState.OperationDocuments[0].PrimaryObjectTypeID != 1236)
                        {
                            ScriptState.AddError("OPERDOC007", ScriptState.OPID.ToString());
                            Terminate();
                        }
                    }
                    else
                    {
                        // An explicit ID takes precedence, and the operation's document list is
                        // not checked.
                        DocumentId = IDTrustAgree.Value;
                    }
                    break;
                case ViewModelEditMode.PRINT:
                    break;
                default:
                    // The message gives both the numeric and the named mode.
                    ScriptState.AddError("TEXT", string.Format("Режим работы '{0}, {1}' не поддерживается!", (int)WorkingMode, WorkingMode.ToString()));
                    Terminate();
                    break;
            }
            // Terminate throws on the starting thread, so the base start runs only in the branches
            // that do not terminate.
            base.OnStarting(activityParameters);
        }

        #endregion
    }
}
