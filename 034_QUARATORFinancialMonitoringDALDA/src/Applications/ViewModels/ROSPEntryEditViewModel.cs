using QUARATOR.ViewModel.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.Unity.Core;
using QUARATOR.Activity.Core;
using System;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Вьюмодель для окна записи справочника РОСП.
    /// </summary>
    public class ROSPEntryEditViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Запись справочника
        /// </summary>
        ROSPEntry entry;
       /// <summary>
        /// Фаза активити
        /// </summary>
        ROSPEntryEditActivity phaseActivity;

        /// <summary>
        /// Основной конструктор
        /// </summary>
        public ROSPEntryEditViewModel(IActivity activity) : base(activity) 
        {
            phaseActivity = activity as ROSPEntryEditActivity;
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
            // The mode comes from the activity; ReadOnly below treats both View and New as
            // read-only.
            EditMode = phaseActivity.WorkingMode;

            // In View mode the OK button deletes the entry, so the confirmation asks about
            // deletion.
            if (EditMode==ViewModelEditMode.View)
            {
                QuestionTitleOnOk = "Удалить запись справочника?";
            }
            else
            {
                QuestionTitleOnOk = "Сохранить запись справочника?";
            }

            try
            {
                if (EditMode == ViewModelEditMode.Add)
                { 
                    // A new entry is created under the stop list set on the activity; StopListID
                    // must have a value here.
                    Entry = new ROSPEntry(true, phaseActivity.StopListID.Value);
                }
                else
                {
                    // Edit and View load the entry from the first operation document's ID.
                    decimal currentROSPID = base.ScriptState.OperationDocuments[0].PrimaryObjectID;
                    Entry = new ROSPEntry(currentROSPID); 
                }
            }
            catch (Exception ex)
            {
                // Construction failures end the activity, with this exception as its only error.
                ScriptState.ErrorCollection.Clear();
                ScriptState.ErrorCollection.Add(ex);
                Activity.Terminate();
            }

        }

        /// <summary>
        /// Запись справочника
        /// </summary>
        public ROSPEntry Entry
        { 
            get
            { 
                return entry;
            }
            set
            { 
                entry = value;
                RaisePropertyChanged(() => Entry);
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return (EditMode == ViewModelEditMode.View || EditMode == ViewModelEditMode.New);
            }
        }

        #region virtual

        /// <summary>
        /// Сохранить сущность. ВАЖНО! Не вызывайте ScriptState.Save или ScriptState.SaveChanges предпочтительно делать это в вызывающем коде
        /// </summary>
        /// <param name="provider">Сохранение объекта во время транзакционной записи</param>
        /// <param name="commandParam">Параметр, переданный в команду, если сохранение вызвано некоторой командой. При вызове из значения по умолчанию ElementInfoClass.DefaultCommandParam</param>
        protected override  void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            // The same OK command saves in Edit and Add mode and deletes in View mode; in New mode
            // nothing of the entry is written.
            if (EditMode == ViewModelEditMode.Edit || EditMode==ViewModelEditMode.Add)
            { Entry.Save(provider); }
            else if (EditMode == ViewModelEditMode.View)
            { Entry.Delete(provider); }
            base.VirtOnSave(provider, commandParam);
        }
        #endregion virtual
    }
}
