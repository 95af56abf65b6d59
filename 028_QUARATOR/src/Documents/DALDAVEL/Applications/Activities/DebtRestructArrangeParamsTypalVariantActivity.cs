/*
 * Prepares the phase for the typical-variant parameters of a debt restructuring arrangement,
 * working from the mode parameter and the script's operation documents. In view, edit and delete
 * modes it requires exactly one operation document of primary object type 1238. It then stores
 * that document's primary object ID in VariantID. In creation mode it puts a new business object,
 * flagged New, into the phase's view model. Any exception during this preparation replaces the
 * script's errors and terminates the activity before the base start runs.
 */
using System;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Document;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    //класс действия документа "Реструктуризация .дов-ти. Параметры типового варианта"
    internal class DebtRestructArrangeParamsTypalVariantActivity : QUARATOR.Activity.Core.RBasePhaseActivity
    {
        #region fields
        /// <summary>
        /// Backs VariantID. It is set from the operation document in non-create modes and otherwise
        /// keeps its default of 0. It is separate from the ИдВарианта parameter wrapper.
        /// </summary>
        private decimal _variantID;
        #endregion

        #region constructors
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние скрипта (перечень операционных документов, ошибок и т.д.)</param>
        public DebtRestructArrangeParamsTypalVariantActivity(IScriptState scriptState)
            : base(scriptState)
        { }
        #endregion

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Объект представления</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new DebtRestructArrangeParamsTypalVariantView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new DebtRestructArrangeParamsTypalVariantViewModel(this);
        }

        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters)
        {
            try
            {
                // WorkingMode is derived on each read, and any undefined number falls back to
                // View, so it takes the first branch.
                switch (this.WorkingMode)
                {
                    case ViewModelEditMode.View:
                    case ViewModelEditMode.EditObject:
                    case ViewModelEditMode.DeleteObject:
                        {
                            if (base.ScriptState.OperationDocuments.Count != 1)
                            {
                                // The error is thrown, so the catch below keeps it as the one
                                // reported error and ends the step.
                                throw new RGeneralException("OPERDOC004", base.ScriptState.OPID.ToString());
                            }
                            // A single document of any other type reports OPERDOC007 with the
                            // operation ID.
                            if (base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID != 1238L)
                            {
                                throw new RGeneralException("OPERDOC007", base.ScriptState.OPID.ToString());
                            }

                            this.VariantID = ((IDraftOperationDocument)base.ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        }break;
                    case ViewModelEditMode.NewObject:
                        {
                            // Expects base.ViewModel to already be this activity's
                            // DebtRestructArrangeParamsTypalVariantViewModel when OnStarting runs.
                            DebtRestructArrangeParamsTypalVariantViewModel viewModel = base.ViewModel as DebtRestructArrangeParamsTypalVariantViewModel;
                            viewModel.DebtRestructArrangeParamsTypalVariant = QUARATOR.Common.REnvironment.Current.BusinessObjectFactory.CreateObject<RDebtRestructArrangeParamsTypalVariant>();
                            // The created object is flagged New before the base start; VariantID
                            // is not set in this mode.
                            viewModel.DebtRestructArrangeParamsTypalVariant.New = true;
                        }break;
                }

                base.OnStarting(activityParameters);
            }
            catch (Exception exc)
            {
                // Every exception type ends here, not only RGeneralException, and the exception
                // object itself is stored as the error.
                base.ScriptState.ErrorCollection.Clear();
                base.ScriptState.ErrorCollection.Add(exc);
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
                // Falls back to View when the parameter is not a number, has no value, or holds a
                // number that ViewModelEditMode does not define.
                ViewModelEditMode workingMode = ViewModelEditMode.View;
                if (this.WorkingModePhaseProperty.IsNumber && this.WorkingModePhaseProperty.Value != null)
                {
                    // The decimal is truncated both for the check and for the cast, e.g. 1.9 is
                    // checked and used as 1.
                    if (System.Enum.IsDefined(typeof(ViewModelEditMode), (int)this.WorkingModePhaseProperty.Value.Value))
                        workingMode = (ViewModelEditMode)this.WorkingModePhaseProperty.Value.Value;
                }
                return workingMode;
            }
        }
        /// <summary>
        /// Идентификатор варианта
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName = "ИдВарианта")]
        protected NumberWrapper VariantIDProperty { get; set; }
        /// <summary>
        /// Идентификатор варианта
        /// </summary>
        public decimal VariantID { get { return _variantID; } set { _variantID = value; } }
    }
}
