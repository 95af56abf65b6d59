/*
 * Phase activity for editing a stoplist. It reads a working mode and a stoplist id from phase
 * parameters and checks them against the script's operation documents when starting. It then
 * creates a StoplistEditViewModel bound to itself with a StoplistEditView. In any mode other than
 * Insert, an attached operation document supplies the stoplist id; without a document, the id must
 * come from the phase parameter. Validation failures are recorded in the script's error collection
 * and terminate the activity instead of propagating.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    public class StoplistEditActivity : RBasePhaseActivity
    {
        public StoplistEditActivity(IScriptState scriptState) : base(scriptState)
        {
        }
    
        /// <summary>
        /// Параметр этапа. Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingModePhaseProperty { get; set; }

        public ViewModelEditMode WorkingMode
        {
            get
            {
                // Casts the raw parameter value; OnStarting reads this only after the wrapper's
                // IsNull has been ruled out.
                return (ViewModelEditMode)WorkingModePhaseProperty.Value;
            }
        }

        /// <summary>
        /// Параметр этапа. ИД стоп-листа
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдСтопЛиста")]
        public NumberWrapper StoplistIdProperty { get; set; }
    
        public decimal? StoplistId { get { return StoplistIdProperty.Value; } set { StoplistIdProperty.Value = value; } }

        /// <summary>
        /// Выбранная маска
        /// </summary>
        public IStoplistSearchMask SelectedStoplistSearchMask { get; set; }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            try
            {
                // With no operation document and a non-Insert mode, the phase parameter is the
                // only source of the id, so it must hold a value.
                if (!WorkingModePhaseProperty.IsNull && WorkingMode != ViewModelEditMode.Insert && ScriptState.OperationDocuments.Count == 0)
                {
                    if (!StoplistId.HasValue)
                        throw new RGeneralException("ИД Стоп-листа не задан ни в параметре этапа, ни в операционном документе");
                }

                // At most one operation document is accepted; the error carries the operation id.
                if (ScriptState.OperationDocuments.Count > 1)
                    throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());

                if (WorkingModePhaseProperty.IsNull)
                    throw new RGeneralException("Параметр этапа РежимРаботы не задан");

                // One document overrides the phase parameter: in any non-Insert mode with a
                // document whose PrimaryObjectID is 42, StoplistId becomes 42 whatever the
                // parameter held.
                if (WorkingMode != ViewModelEditMode.Insert && ScriptState.OperationDocuments.Count == 1)
                    StoplistId = ScriptState.OperationDocuments[0].PrimaryObjectID;
            }
            catch (RGeneralException rgex)
            {
                // Each check throws RGeneralException, so its errors are copied into the script's
                // collection and the activity is terminated.
                ScriptState.ErrorCollection.AddRange(rgex.ErrorCollection);
                base.Terminate();
            }

            // Runs after the catch as well, so the base start is reached even when validation
            // terminated the activity.
            base.OnStarting(activityParameters);
        }

        protected override IViewModel OnGetViewModel()
        {
            return new StoplistEditViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new StoplistEditView();
        }
    }
}
