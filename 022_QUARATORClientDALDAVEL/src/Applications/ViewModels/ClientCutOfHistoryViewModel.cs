/*
 * Supplies the client view model with a history-cut record as its person object, opened in
 * object-edit mode. The PhysicalPerson getter finds the record's ID lazily. It prefers the ID on
 * the owning ClientCutOfHistoryActivity and otherwise uses the primary object of the single
 * operation document. It then builds, loads and caches the record.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.ValidationRules;
using QUARATOR.Controls;
using System.Windows;
using QUARATOR.Client.DALDAVEL.Applications.Dialogs;
using QUARATOR.Core;
using QUARATOR.Client.DALDAVEL.Base.Expressions;
using QUARATOR.Business.Base;
using System.Linq.Expressions;
using QUARATOR.Commands;
using PM.Business.PopUps;
using QUARATOR.PhaseViewModel;
using QUARATOR.Business.Base.View;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Parameters.Base;
using QUARATOR.TypeManager.Parameters.Editors;
using QUARATOR.BankOperation.ViewModels;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankOperation.View;
using QUARATOR.Common;
using QUARATOR.BankOperation.Proxy;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    public class ClientCutOfHistoryViewModel : ClientViewModel
    {
        private RBaseClient objPhysicalPerson;

        /// <summary>
        /// Passes the External card-change strategy, where ClientEditViewModel passes Internal;
        /// EditMode is set only after the base constructor has run.
        /// </summary>
        public ClientCutOfHistoryViewModel(IActivity activity) : base(activity, CardChangeDocumentStrategy.External, false, false)
        {
            EditMode = ViewModelEditMode.EditObject;
        }

        protected override RBaseClient PhysicalPerson
        {
            get
            {
                if (objPhysicalPerson == null)
                {
                    // Example: with no ID on the activity and one operation document whose
                    // PrimaryObjectID is 42, objID becomes 42; with zero or two documents it stays
                    // null.
                    decimal? objID = null;
                    if (!(Activity as ClientCutOfHistoryActivity).CutOfHistoryID.IsNull)
                    {
                        objID = (Activity as ClientCutOfHistoryActivity).CutOfHistoryID.Value;
                    }
                    else if (ScriptState.OperationDocuments.Count == 1)
                    {
                        objID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                    }
                    if (objID.HasValue)
                    {
                        // Load runs once here, and later reads return the cached instance.
                        objPhysicalPerson = new RClientCutOfHistory(objID.Value);
                        objPhysicalPerson.Load();
                    }
                    else
                    {
                        // Nothing is cached without an ID. If Terminate returns, the getter yields
                        // null, and each later read repeats the lookup and adds the error again.
                        ScriptState.AddError("TEXT", "Не задан ИД среза истории");
                        Activity.Terminate();
                    }
                }
                return objPhysicalPerson;
            }
        }
    }
}
