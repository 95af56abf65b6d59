using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.ScheduleTask;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// View model of the mailing schedule form; the activity sets the edit and new-record flags from its work regime
    /// </summary>
    internal class ScheduledOperationViewModel : RBaseEditablePhaseViewModel
    {
        public ScheduledOperationViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
            QuestionTitleOnOk = "Сохранить запланированную операцию?";
        }

        /// <summary>
        /// True when the form edits the record, false when it only shows it
        /// </summary>
        public bool IsEditMode { get; set; }

        /// <summary>
        /// True when the form opens a copy as a new record
        /// </summary>
        public bool IsCreateNew { get; set; }

        private RScheduledOperation objScheduledOperation;
        /// <summary>
        /// The operation of the step's document, or a new one when the form opens a new record; taken on first use,
        /// after the activity has set the flags
        /// </summary>
        public RScheduledOperation ScheduledOperation
        {
            get
            {
                if (objScheduledOperation == null)
                {
                    if (IsCreateNew)
                    {
                        objScheduledOperation = new RScheduledOperation();
                        objScheduledOperation.Create();
                    }
                    else
                        objScheduledOperation = RBusinessObjectFactory.Current.GetObject(ScriptState.OperationDocuments[0].PrimaryObjectID,
                            ScriptState.OperationDocuments[0].PrimaryObjectTypeID) as RScheduledOperation;
                }
                return objScheduledOperation;
            }
        }

        /// <summary>
        /// Parameters of the list of typical operations the operation is chosen in: timetable operations, no filter, as a
        /// reglament's editor gives them
        /// </summary>
        public RNamedNullableValueListBase ObjectSelectorParameters
        {
            get
            {
                RNamedNullableValueList rnvl = new RNamedNullableValueList();
                rnvl.Add(new RNamedNullableValue("FLAGS", new NumberWrapper(Convert.ToDecimal(ClassificationOpFlags.Timetable))));
                rnvl.Add(new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(Convert.ToDecimal(false))));
                return rnvl;
            }
        }

        /// <summary>
        /// OK saves only in edit mode and only what has changed
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return IsEditMode && base.OnCanOkCommand() && ScheduledOperation.NeedToSave;
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            ScheduledOperation.Save(provider);
        }
    }
}
