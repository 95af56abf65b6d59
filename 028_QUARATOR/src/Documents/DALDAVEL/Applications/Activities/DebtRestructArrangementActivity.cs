/*
 * Prepares the phase for a mass debt restructuring arrangement, settling the arrangement or
 * agreement ID from parameters and operation documents before the phase starts. View, edit and
 * delete modes require exactly one operation document of primary object type 1231. They also
 * require a nonzero arrangement ID, taken from the parameter or else from that document. Creation
 * mode never fails here: without an arrangement ID it may take the agreement ID from a single
 * operation document whose type is not 101. The property getters create parameter wrappers lazily.
 * An RGeneralException ends the activity with its errors copied into the script state.
 */
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    //класс действия документа "Массовая реструкт-я задолженн.,"
    internal class DebtRestructArrangementActivity : RBasePhaseActivity
    {
        #region fields
        private decimal? _arrangementID = null;
        #endregion

        #region constructors
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние скрипта (перечень операционных документов, ошибок и т.д.)</param>
        public DebtRestructArrangementActivity(IScriptState scriptState)
            : base(scriptState)
        { }
        #endregion

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Объейт представления</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new DebtRestructArrangementView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new DebtRestructArrangementViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            try
            {
                // Reading WorkingMode may itself create an empty mode wrapper, and in that case
                // the mode is View.
                switch (this.WorkingMode)
                {
                    case ViewModelEditMode.View:
                    case ViewModelEditMode.EditObject:
                    case ViewModelEditMode.DeleteObject:
                        {
                            // Zero or several operation documents report OPERDOC004, and a
                            // document of any type other than 1231 reports OPERDOC007, both with
                            // the operation ID.
                            if (base.ScriptState.OperationDocuments.Count != 1)
                                throw new RGeneralException("OPERDOC004", base.ScriptState.OPID.ToString());
                            if (base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID != 1231L)
                                throw new RGeneralException("OPERDOC007", base.ScriptState.OPID.ToString());

                            if (!this.ArrangementID.HasValue)
                            {
                                // The getter call on the line above has already created the
                                // ИдСоглашения wrapper, which the setter needs because it does not
                                // create one itself.
                                this.ArrangementID = ((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                            }

                            // A null or 0 ID is rejected whether it was passed or taken from the
                            // document. For example, a passed 0 counts as a value, so it is not
                            // replaced by the document's ID and then fails here.
                            if (!this.ArrangementID.HasValue || this.ArrangementID.Value == 0)
                                throw new RGeneralException("Не задан ID соглашения");
                        }
                        break;
                    case ViewModelEditMode.NewObject:
                        {
                            // Если не задано соглашение, то заводим новый документ
                            if (!this.ArrangementID.HasValue)
                            {
                                // With several documents, none, or a document of type 101, AGID
                                // keeps whatever the parameter held.
                                if (base.ScriptState.OperationDocuments.Count == 1 && base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID != 101L)
                                {
                                    // AGID's setter creates the wrapper if needed, so the
                                    // agreement ID is written into the ИдДоговора parameter.
                                    this.AGID = ((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                                }
                            }
                            break;
                        }
                }

                base.OnStarting(activityParameters);
            }
            catch(RGeneralException exc)
            {
                // The exception's errors are appended to the script's errors and the activity is
                // terminated; base.OnStarting does not run.
                base.ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                base.Terminate();
            }
        }

        /// <summary>
        /// Режим работы формы
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModePhaseProperty { get; set; }
        /// <summary>
        /// Режим работы формы
        /// </summary>
        public ViewModelEditMode WorkingMode
        {
            get
            {
                ViewModelEditMode workingMode = ViewModelEditMode.View;
                // On a read with no wrapper, an empty one is created and View is returned without
                // looking further.
                if (this.WorkingModePhaseProperty == null)
                    this.WorkingModePhaseProperty = new NumberWrapper();
                else if (this.WorkingModePhaseProperty.IsNumber && this.WorkingModePhaseProperty.Value != null)
                {
                    // The decimal is truncated for both the check and the cast, e.g. 2.6 counts as
                    // 2; an undefined number leaves the mode at View.
                    if (System.Enum.IsDefined(typeof(ViewModelEditMode), (int)this.WorkingModePhaseProperty.Value.Value))
                        workingMode = (ViewModelEditMode)this.WorkingModePhaseProperty.Value.Value;
                }
                return workingMode;
            }
        }
        /// <summary>
        /// Идентификатор соглашения
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ИдСоглашения")]
        protected NumberWrapper ArrangementIDProperty { get; set; }
        /// <summary>
        /// Идентификатор соглашения
        /// </summary>
        public decimal? ArrangementID { get { if (this.ArrangementIDProperty == null) this.ArrangementIDProperty = new NumberWrapper(); return this.ArrangementIDProperty.Value; } set { this.ArrangementIDProperty.Value = value; } }
        /// <summary>
        /// Идентификатор договора
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ИдДоговора")]
        protected NumberWrapper AGIDProperty { get; set; }
        /// <summary>
        /// Идентификатор договора
        /// </summary>
        public decimal? AGID { get { if (this.AGIDProperty == null) this.AGIDProperty = new NumberWrapper(); return this.AGIDProperty.Value; } set { if (this.AGIDProperty == null) this.AGIDProperty = new NumberWrapper(); this.AGIDProperty.Value = value; } }
    }
}
