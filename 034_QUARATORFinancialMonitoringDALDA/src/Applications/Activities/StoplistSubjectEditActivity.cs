/*
 * Prepares a stop-list entry edit phase: OnStarting works out which entry to open and validates
 * the stage parameters, and StoplistSubjectEditViewModel and StoplistSubjectEditView are then
 * built around this activity. The entry ID comes from the "ИДЗаписи" parameter. Outside CreateCopy
 * mode, when exactly one operation document exists, that document's primary object ID replaces it.
 * The entry-type parameter is stored as a decimal and exposed as a nullable enum. Validation
 * failures are copied into the script state's error collection, and the activity is terminated.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Operation;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.FinancialMonitoring;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;


namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    public class StoplistSubjectEditActivity : RBasePhaseActivity
    {
        public StoplistSubjectEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Параметр этапа "Режим работы"
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModeProperty { get; set; }

        /// <summary>
        /// Свойство для параметра режима работы
        /// </summary>
        public ViewModelEditMode WorkingMode
        {
            get
            {
                // Throws if "РежимРаботы" is null; OnStarting checks that before reading it.
                return (ViewModelEditMode)(int)WorkingModeProperty.Value.Value;
            }
        }

        /// <summary>
        /// Параметр этапа "ИД записи стоп-листа"
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДЗаписи")]
        protected NumberWrapper StoplistSubjectIdProperty { get; set; }

        /// <summary>
        /// ИД записи стоп-листа
        /// </summary>
        public decimal? StoplistSubjectId
        {
            get
            {
                // This returns null when neither the parameter nor OnStarting has supplied an ID.
                return StoplistSubjectIdProperty.Value;
            }
            set
            {
                // The setter writes straight back to the stage parameter, so the ID that
                // OnStarting takes from the document replaces the parameter value itself.
                this.StoplistSubjectIdProperty.Value = value;
            }
        }

        /// <summary>
        /// Параметр режима работы для создания записи
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипСоздаваемойЗаписи")]
        protected NumberWrapper StoplistSubjectTypeForCreateProperty { get; set; }

        /// <summary>
        /// Свойство, возвращающее перечислимый тип режима создания записи
        /// </summary>
        public StoplistSubjectTypeForCreate? StoplistSubjectTypeForCreate
        {
            get
            {
                // An unset parameter maps to null instead of to an enum member.
                if (StoplistSubjectTypeForCreateProperty.Value.HasValue)
                {
                    // The decimal is converted to the enum's numeric value, so 1.0 becomes member
                    // 1.
                    return (StoplistSubjectTypeForCreate?)StoplistSubjectTypeForCreateProperty.Value.Value;
                }

                return null;
            }

            set
            {
                // Assigning null clears the parameter with an empty decimal?. Any other value is
                // stored as its underlying number.
                this.StoplistSubjectTypeForCreateProperty.Value = value.HasValue ?
                    (decimal)value.Value :
                    new decimal?();
            }
        }

        protected override IView OnGetView()
        {
            return new StoplistSubjectEditView();
        }


        protected override IViewModel OnGetViewModel()
        {
            return new StoplistSubjectEditViewModel(this);
        }

        /// <summary>
        /// The order matters. The mode-dependent ID check runs only when the mode is set. The
        /// document-count limit applies in every mode. The unset-mode error is raised before
        /// WorkingMode is read unguarded at the last step.
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            try
            {
                //Проверка для случий, когда операция не сформировала схему документов
                if (!this.WorkingModeProperty.IsNull && this.WorkingMode != ViewModelEditMode.CreateCopy && ScriptState.OperationDocuments.Count == 0)
                    if (!this.StoplistSubjectId.HasValue)
                        throw new RGeneralException("ИД записи стоп-листа не задан ни в параметре этапа, ни в операционном документе");

                // Zero or one document is accepted. With two or more documents, OPERDOC004 is
                // raised with the operation ID.
                if (ScriptState.OperationDocuments.Count > 1)
                    throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

                if (this.WorkingModeProperty.IsNull)
                    throw new RGeneralException("Параметр этапа РежимРаботы не задан");

                // With one document and a mode other than CreateCopy, the document's
                // PrimaryObjectID overwrites any ID from the parameter. With no document, the ID
                // must already come from the parameter, as the first check requires.
                if (this.WorkingMode != ViewModelEditMode.CreateCopy && ScriptState.OperationDocuments.Count == 1)
                    this.StoplistSubjectId = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                }
            catch (RGeneralException ee)
            {
                // The errors are moved into the script state and the phase is terminated, so the
                // exception does not escape OnStarting.
                ScriptState.ErrorCollection.AddRange(ee.ErrorCollection);
                this.Terminate();
            }

            // This is reached after Terminate as well when a check has failed.
            base.OnStarting(parameters);
        }
    }
}
