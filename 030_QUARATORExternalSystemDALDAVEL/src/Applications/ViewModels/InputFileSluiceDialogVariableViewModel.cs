/*
 * Collects dialog variables for each file sluice of the current script and writes them into each
 * sluice's operation documents. OnInitialize reads the grouping flag from the activity and builds
 * the variable collection from ScriptState. If that collection is empty, it ends the activity at
 * once. OnValidate writes empty variables and missing typical operations into ScriptState errors,
 * grouped under one header per sluice. OK saves every document in one transaction and continues
 * only if that succeeds, while cancel records a USER_CANCEL error.
 */
using System.Linq;
using System.Linq.Expressions;
using ZALNEZA.Utils;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Other;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class InputFileSluiceDialogVariableViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Typed view of the activity passed to the constructor; supplies the grouping flag and is
        /// terminated when there is nothing to ask.
        /// </summary>
        InputFileSluiceDialogVariableActivity activity;
        public InputFileSluiceDialogVariableViewModel(IActivity activity)
            :base(activity)
        {
            this.activity = activity as InputFileSluiceDialogVariableActivity;
            // Emptied on every construction, before OnInitialize builds the variable collection.
            RFileSluiceSettingCollectionPull.Clear();
        }

        bool groupBySluice;
        public bool GroupBySluice
        {
            get { return groupBySluice; }
            set
            {
                groupBySluice = value;
                RaisePropertyChanged(() => GroupBySluice);
            }
        }

        RFileSluiceInputVariableCollection variables;
        public RFileSluiceInputVariableCollection SluiceVariables
        {
            get { return variables; }
            set
            {
                variables = value;
                RaisePropertyChanged(() => SluiceVariables);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // A null flag on the activity means no grouping.
            GroupBySluice = !activity.GroupBySluice.IsNull ? activity.GroupBySluice.Value.Value : false;
            SluiceVariables = new RFileSluiceInputVariableCollection(this.ScriptState, GroupBySluice);
            // With no sluice variables there is nothing to fill in, so pending errors are cleared
            // and the activity ends right away.
            if (this.SluiceVariables.Count == 0)
            {
                ScriptState.ErrorCollection.Clear();
                activity.Terminate();
            }
        }

        /// <summary>
        /// Header line naming the sluice and receiver ID; written once per sluice, before that
        /// sluice's first error line.
        /// </summary>
        private void AddErrorSluiceInfo(RFileSluiceInputVariable sluice)
        {
            ScriptState.AddError("TEXT", "Для шлюза '" + sluice.Sluice.Name + "', участник " + sluice.Receiver.ID + ": ");
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            bool errorSluiceInfoWrited;
            NamedValueCollection nvc;
            RFileSluiceVariableValue<RReportParameter> RFileSluiceVariableValue;
            foreach(RFileSluiceInputVariable iv in this.SluiceVariables)
            {
                nvc = iv.SluiceDialogVariable;
                // Reset per sluice so each sluice with problems gets its own header. Example: a
                // sluice with two empty variables and no typical operation yields one header and
                // three error lines.
                errorSluiceInfoWrited = false;
                foreach (NamedValue nv in nvc)
                {
                    if (string.IsNullOrEmpty(nv.Value.ToString()))
                    {
                        // Looks up the variable definition by code only to show its readable name
                        // next to the code.
                        RFileSluiceVariableValue = iv.Sluice.DialogVariables.Where(v => v.Variable.Code == nv.Name).FirstOrDefault();
                        if (!errorSluiceInfoWrited)
                        {
                            errorSluiceInfoWrited = true;
                            AddErrorSluiceInfo(iv);
                        }
                        ScriptState.AddError("TEXT", "- не задано значение переменной '" + RFileSluiceVariableValue.Variable.Name + "' (" + nv.Name + ")");
                    }
                }
                // A typical operation is required only when the sluice offers at least one.
                if (iv.TypicalOperations.Count > 0 && iv.TypicalOperation == null)
                {
                    if (!errorSluiceInfoWrited)
                    {
                        errorSluiceInfoWrited = true;
                        AddErrorSluiceInfo(iv);
                    }
                    ScriptState.AddError("TEXT", "- не задана типовая операция");
                }
            }
        }


        protected override void OnOkCommand()
        {
            // The base OK handling is skipped when saving fails, so nothing proceeds with unsaved
            // values.
            bool success = SaveVariables();
            if (success)
            {
                base.OnOkCommand();
            }
        }

        protected override void OnCloseCommand()
        {
            ErrorCollection.Clear();
            // Cancelling always records USER_CANCEL in ScriptState after the view model's own
            // errors are cleared.
            ScriptState.AddError("USER_CANCEL", "");
            base.OnCloseCommand();
        }

        private bool SaveVariables()
        {
            bool success = false;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // One transaction covers every document of every sluice, so any exception
                    // rolls back all of them together.
                    provider.BeginTransaction(ScriptState);
                    StringWrapper sw;
                    foreach (RFileSluiceInputVariable sluice in this.SluiceVariables)
                    {
                        foreach (ROperationDocument doc in sluice.OperationDocuments)
                        {
                            // Old parameters are dropped so each document carries only
                            // InputValues, the sluice's variables serialized to one string.
                            doc.Parameters.Clear();
                            sw = new StringWrapper(sluice.SluiceDialogVariableToString);
                            doc["InputValues"] = sw;
                                doc.Save(provider);
                                // Each document is saved and then completed inside the same
                                // transaction.
                                doc.CompleteElement(provider);
                        }
                    }
                    provider.Commit();
                    success = true;
                }
                catch (RGeneralException e)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    // Errors are shown, not rethrown; success stays false so OnOkCommand stops.
                    ShowErrors(e);
                }
                catch (System.Exception e)
                {
                    if (provider.IsTransactionActive)
                    {
                        provider.Rollback();
                    }
                    ShowErrors(e);
                }
            }
            return success;
        }
    }
}
