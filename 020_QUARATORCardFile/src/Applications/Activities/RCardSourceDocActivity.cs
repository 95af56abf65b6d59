using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.CardFile.Applications.ViewModels;
using QUARATOR.CardFile.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.DataMapping;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;


namespace QUARATOR.CardFile.Applications.Activities
{
    /// <summary>
    /// Активность выбора первичного документа
    /// </summary>
    internal class RCardSourceDocActivity : RBasePhaseActivity
    {
        #region Конструкторы
        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="scriptState">Состояние операции</param>
        public RCardSourceDocActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #endregion
        #region Закрытые поля
        /// <summary>
        /// Рабочий режим
        /// </summary>
        NumberWrapper objWorkMode;
        /// <summary>
        /// Идентификатор типа создаваемого объекта
        /// </summary>
        NumberWrapper objNewCardSourceDocTypeID; 			 
		#endregion
        #region Параметры ФА

        /// <summary>
        /// Рабочий режим
        /// От режима зависит действия с первичным документом карты
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        private NumberWrapper WorkModeID
        {
            get
            {
                // When the mode is missing or null, it defaults to CreateAndSelect and that
                // default is stored, so every later read sees the same wrapper.
                if ((objWorkMode == null) || !objWorkMode.Value.HasValue)
                {
                    // The enum is cast to decimal because NumberWrapper holds a decimal, and the
                    // WorkMode property casts it back.
                    objWorkMode = new NumberWrapper((decimal)QUARATOR.Core.WorkModeType.CreateAndSelect);
                }
                return objWorkMode;
            }
            set
            {
                objWorkMode = value;
            }
        }

        /// <summary>
        /// Идентификатор типа создаваемого объекта
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипСоздаваемогоОбъекта")]
        private NumberWrapper NewCardSourceDocTypeID
        {
            // Unlike the work mode, this has no default, so the value can stay null.
            get
            {
                return objNewCardSourceDocTypeID;
            }
            set
            {
                objNewCardSourceDocTypeID = value;
            }
        }

        /// <summary>
        /// Рабочий режим
        /// от режима зависит действия с первичным документом карты
        /// </summary>
        public QUARATOR.Core.WorkModeType WorkMode
        {
            get
            {
                // This is always safe to unwrap, because the WorkModeID getter never returns a
                // null value.
                return (QUARATOR.Core.WorkModeType)WorkModeID.Value.Value;
            }
        }

        #endregion

		#region Свойства
		

		/// <summary>
        /// Указывает тип объекта, связанный с первичным документом, который выбран при создании
		/// </summary>
        public long CardSourceDocTypeID
        {
            get
            {
                // This reads the first operation document, so it depends on OnStarting having
                // ensured there is exactly one. While it names no source document, the one to
                // create is of the type the step names.
                return CardSourceDocID == null ? (long)NewCardSourceDocTypeID.Value.Value : ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
            }
        }

        /// <summary>
        /// Ссылка на первичный документ карты/заявки
        /// </summary>
        public decimal? CardSourceDocID
        {
            get
            {
                // The cast assumes the single operation document is an IDraftOperationDocument;
                // any other document type throws an InvalidCastException. An ID of 0 names none.
                decimal id = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                return id == 0 ? (decimal?)null : id;
            }
        }
		#endregion
        #region Методы
        /// <summary>
        /// Инициализировать ФА. Метод устанавливает значения параметров ФА.
        /// </summary>
        /// <param name="activityParameters">Параметры ФА</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // The operation needs exactly one document: having none and having several are
            // reported with different error codes, and both end the activity.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                // Terminate does not return from this method here, so the work-mode check and the
                // base start still run after it.
                Terminate();
            }
            else if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }
            // Only CreateAndSelect and AutoCreateAndSelect are accepted. A missing mode counts as
            // CreateAndSelect because of the getter default, so it passes this check.
            if (WorkModeID.Value != (int)QUARATOR.Core.WorkModeType.CreateAndSelect &&
                WorkModeID.Value != (int)QUARATOR.Core.WorkModeType.AutoCreateAndSelect)
            {
                // The error argument is the numeric mode followed by the parameter name, with ^ as
                // the separator. For example, a mode of 5 gives "5^РежимРаботы^".
                ScriptState.AddError("SM047", ((int)WorkModeID.Value.Value).ToString() + "^РежимРаботы^");
                Terminate();
            }
            // The base start runs even after Terminate, so the termination has to be respected by
            // the base class.
            base.OnStarting(activityParameters);
        }

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            return new RCardSourceDocView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model reads WorkMode and the source document ID and type through this
            // activity, so it depends on the single-document check above.
            return new RCardSourceDocViewModel(this);
        }

        /// <summary>
        /// In the automatic mode the document is saved and selected without the user once OK is
        /// allowed; otherwise the screen waits for the user.
        /// </summary>
        protected override void OnFinallyStarted()
        {
            base.OnFinallyStarted();
            RCardSourceDocViewModel model = ViewModel as RCardSourceDocViewModel;
            if (WorkMode == QUARATOR.Core.WorkModeType.AutoCreateAndSelect && model != null && model.OkCommand.CanExecute(null))
            {
                model.OkCommand.Execute(null);
            }
        }
        #endregion
    }
}
