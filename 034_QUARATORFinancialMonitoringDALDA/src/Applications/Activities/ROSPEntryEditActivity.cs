/*
 * Validates the stage parameters when this phase activity starts, then supplies an
 * ROSPEntryEditViewModel and an ROSPEntryEditView for the form. OnStarting checks the working
 * mode, the stop-list ID and the number of operation documents. Any RGeneralException raised by
 * those checks is moved into the script state's error collection, and the activity is terminated.
 */
using System.Collections.Generic;

 using QUARATOR.Activity.Core;
 using QUARATOR.Activity.Operation;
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
    public class ROSPEntryEditActivity : RBasePhaseActivity
    {
        public ROSPEntryEditActivity(IScriptState scriptState)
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
                // The stored decimal is cast through int to the enum, so a value of 2.0 becomes
                // enum member 2. Reading this with the parameter unset throws, so OnStarting tests
                // IsNull before it reads the mode.
                return (ViewModelEditMode)(int)WorkingModeProperty.Value.Value;
            }
        }

        /// <summary>
        /// Параметр этапа "ИД стоп-листа"
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДСтопЛиста")]
        protected NumberWrapper StoplistIdProperty { get; set; }
	    
        /// <summary>
        /// Ид стоплиста
        /// </summary>
        public decimal? StopListID
        {
            get 
            {
                // An unset parameter yields null instead of throwing, so callers must handle a
                // missing ID.
                if (StoplistIdProperty.IsNull)
                    return null;

                return StoplistIdProperty.Value.Value; 
            }
        }
        
        /// <summary>
        /// The two checks that depend on the mode run only when the mode is set. In CreateCopy mode
        /// a stop-list ID is required. In every other mode exactly one operation document must
        /// exist: a count of 0 or 2 raises OPERDOC004 with the operation ID as its argument.
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            try
            {
                //Проверка на режим работы
                if (!this.WorkingModeProperty.IsNull && this.WorkingMode == ViewModelEditMode.CreateCopy &&
                    this.StoplistIdProperty.IsNull)
                    throw new RGeneralException("ИД Стоп-листа не задан в параметре этапа");

                if (!this.WorkingModeProperty.IsNull && this.WorkingMode != ViewModelEditMode.CreateCopy &&
                    ScriptState.OperationDocuments.Count != 1)
                    throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

                // The earlier checks read WorkingMode only when the parameter is set; an unset
                // value is reported here.
                if (this.WorkingModeProperty.IsNull)
                    throw new RGeneralException("Параметр этапа РежимРаботы не задан");
            }
            catch (RGeneralException ee)
            {
                // The exception's errors are copied into the shared script state and the phase is
                // terminated, so the exception does not propagate to the caller.
                ScriptState.ErrorCollection.AddRange(ee.ErrorCollection);
                this.Terminate();
            }

            // This runs whether or not validation failed. In the failing case it runs after
            // Terminate.
            base.OnStarting(activityParameters);
        }


        protected override IViewModel OnGetViewModel()
        {
            return new ROSPEntryEditViewModel(this);
        }


        protected override IView OnGetView()
        {
            return new ROSPEntryEditView();
        }

    }
}
