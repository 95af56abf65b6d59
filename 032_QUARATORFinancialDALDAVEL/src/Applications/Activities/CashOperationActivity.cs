/*
 * Starts the cash operation phase and prepares its one operation document. With no document yet,
 * it creates and saves a new one; otherwise it reuses the single existing one. It then copies the
 * activity parameters into CashOperationViewModel and finally hands over to the base OnStarting.
 * The parameters are lazily created wrapper properties, so OnStarting can read .Value on them
 * without null checks. Mode chooses between read-only viewing and new-document editing, the
 * default residency parameter picks an entry of the residency collection, and the comma-separated
 * operation list leaves only the named operations enabled.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Activity.Core;
    using QUARATOR.Collection;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Payment;
    using QUARATOR.BankOperation;
    using QUARATOR.Common;
    using QUARATOR.Financial;
    using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
    using QUARATOR.Financial.DALDAVEL.Presentation;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// OnStarting casts base.ViewModel to CashOperationViewModel, the type OnGetViewModel creates,
    /// so those two must change together.
    /// </summary>
    internal class CashOperationActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Backing fields for the activity parameters; each stays null until its property getter or
        /// setter first touches it.
        /// </summary>
        private StringWrapper objListOperationsID;
        private NumberWrapper objDefaultClientResident;
        private NumberWrapper objExchangeRateTreeID;
        private BoolWrapper bEditAttributeClient;
        private BoolWrapper bNeedPartialRollback;
        private NumberWrapper objWorkMode;

    public CashOperationActivity(IScriptState scriptState) : 
            base(scriptState)
        {
            return;
        }

    [ActivityParameter(AlternativeName="ВИДЫОПЕРАЦИЙ")]
        public StringWrapper ListOperationsID
    {
    get
        {
            // Creates an empty wrapper on first read, so a parameter that was never supplied still
            // yields a non-null object whose Value is null.
            if (null == objListOperationsID)
            {
                objListOperationsID = new StringWrapper();
            }
    
            return objListOperationsID;
        }
        set
        {
            objListOperationsID = value;
        }
    }
    
    [ActivityParameter(AlternativeName="РезидентностьКлиентаПоУмолчанию")]
        public NumberWrapper DefaultClientResident
    {
    get
        {
            if (null == objDefaultClientResident)
            {
                objDefaultClientResident = new NumberWrapper();
            }
    
            return objDefaultClientResident;
        }
        set
        {
            objDefaultClientResident = value;
        }
    }

    [ActivityParameter(AlternativeName="ДеревоВыбораГруппКурсовыхСтавок")]
        public NumberWrapper ExchangeRateTreeID
    {
    get
        {
            if (null == objExchangeRateTreeID)
            {
                objExchangeRateTreeID = new NumberWrapper();
            }
    
            return objExchangeRateTreeID;
        }
        set
        {
            objExchangeRateTreeID = value;
        }
    }

    [ActivityParameter(AlternativeName="РедактированиеПараметровКлиентаБанка")]
        public BoolWrapper EditAttributeClient
    {
    get
        {
            if (null == bEditAttributeClient)
            {
                bEditAttributeClient = new BoolWrapper();
            }
    
            return bEditAttributeClient;
        }
        set
        {
            bEditAttributeClient = value;
        }
    }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Only zero or one operation document is supported; with more, OPERDOC004 is reported
            // with the operation ID and the activity is terminated.
            if (base.ScriptState.OperationDocuments.Count > 1)
            {
                base.ScriptState.AddError("OPERDOC004", base.ScriptState.OPID.ToString());
                base.Terminate();
            }
            decimal? nullable3;
            bool? flag;
            decimal? nullable = this.Mode.Value;
            decimal viewMode = 1M;
            // Mode 1 opens the document read-only; any other value, including a missing Mode,
            // marks the view model as a new document in edit mode.
            if ((!((nullable.GetValueOrDefault() == viewMode) & nullable.HasValue) ? 0 : 1) != 0)
            {
                ((CashOperationViewModel) base.ViewModel).IsEditMode = false;
            }
            else
            {
                ((CashOperationViewModel) base.ViewModel).IsNew = true;
                ((CashOperationViewModel) base.ViewModel).IsEditMode = true;
            }
            // With no document yet, a new one is created and saved inside a transaction on a
            // provider taken from the save provider pool, and the transaction is committed once
            // the document is stored in the view model.
            if (base.ScriptState.OperationDocuments.Count == 0)
            {
                ((CashOperationViewModel) base.ViewModel).IsFirstStart = true;
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                provider.BeginTransaction(base.ScriptState);
                RDraftOperationDocument draftDocument = new RDraftOperationDocument();
                // The current user, within the current department, is recorded as both the primary
                // and the secondary object of the draft, typed as an employee.
                draftDocument.PrimaryObjectBaseTypeID = (long)RObjectStandardTypes.Employee;
                draftDocument.PrimaryObjectID = base.ScriptState.User.ID;
                draftDocument.PrimaryObjectDivisionID = base.ScriptState.Department.ID;
                draftDocument.SecondaryObjectBaseTypeID = (long)RObjectStandardTypes.Employee;
                draftDocument.SecondaryObjectID = base.ScriptState.User.ID;
                draftDocument.SecondaryObjectDivisionID = base.ScriptState.Department.ID;
                // .Value here requires the bank operation to carry a typical operation document
                // ID.
                draftDocument.TypicalOperationDocumentID = base.ScriptState.BankOperation.TypicalOperationDocumentID.Value;
                ROperationDocument document = (ROperationDocument) base.ScriptState.CreateOperationDocument(draftDocument);
                document.Save(provider);
                // SourceDocumentID is read from ID after Save, so the new document names itself as
                // its source.
                document.SourceDocumentID = document.ID;
                ((CashOperationViewModel) base.ViewModel).OperationDocument = document;
                provider.Commit();
            }
            else
            {
                ((CashOperationViewModel) base.ViewModel).IsFirstStart = false;
                ((CashOperationViewModel) base.ViewModel).OperationDocument = (ROperationDocument) base.ScriptState.OperationDocuments[0];
                // On a restart the first existing document is reused, and RDeleteNewTreasure is
                // executed for its ID before the view model is filled further.
                new RDeleteNewTreasure(base.ScriptState.OperationDocuments[0].ID).Execute();
            }
            CashOperationViewModel viewModel = (CashOperationViewModel) base.ViewModel;
            // Missing NeedPartialRollback and EditAttributeClient values are both treated as
            // false.
            flag = this.NeedPartialRollback.Value;
            viewModel.NeedPartialRollback = flag.HasValue && flag.GetValueOrDefault();
            CashOperationViewModel model2 = (CashOperationViewModel) base.ViewModel;
            flag = this.EditAttributeClient.Value;
            model2.EditAttributeClient = flag.HasValue ? flag.GetValueOrDefault() : false;
            ((CashOperationViewModel) base.ViewModel).ExchangeRateTreeID = this.ExchangeRateTreeID.Value;
            decimal? defaultResident = this.DefaultClientResident.Value;
            if (defaultResident.HasValue)
            {
                // Residency defaults to ID 2; a parameter below 2 maps to 1 minus its value, e.g.
                // 0 gives ID 1 and 1 gives ID 0, while 2 or more keeps ID 2.
                int unknownResidency = 2;
                nullable = this.DefaultClientResident.Value;
                nullable3 = 2M;
                if ((nullable.GetValueOrDefault() < nullable3.GetValueOrDefault()) & nullable.HasValue)
                {
                    nullable = this.DefaultClientResident.Value;
                    nullable3 = nullable.HasValue ? new decimal?(nullable.GetValueOrDefault() - 1M) : null;
                    unknownResidency = ((int) nullable3.Value) * -1;
                }
                ((CashOperationViewModel) base.ViewModel).ClientDoc.Client.Residency = (IStandardCollectionItem) RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ResidencyTypes).FindByID(unknownResidency);
            }
            // ListOperationsID names the operations that stay enabled, and every other operation
            // in ListOfOperation is disabled; "3,5" leaves only IDs 3 and 5 enabled, and empty
            // entries, such as after a trailing comma, are ignored.
            if (!string.IsNullOrEmpty(this.ListOperationsID.Value))
            {
                // A non-numeric entry makes Convert.ToInt32 throw; the catch turns any exception
                // in this block into a TEXT error about the parameter and terminates the activity.
                try
                {
                    List<string> enabledOperations = this.ListOperationsID.Value.Split(new char[] { ',' }).ToList<string>();
                    ((CashOperationViewModel) base.ViewModel).ListOfOperation.Where<COperation>(z => !enabledOperations.Any<string>(o => !string.IsNullOrEmpty(o) && (z.ID == Convert.ToInt32(o)))).ToList<COperation>().ForEach(delegate (COperation x) {
                    x.IsEnabled = false;
                });
                }
                catch
                {
                    base.ScriptState.AddError("TEXT", "Неверно задано значение параметра 'ВИДЫОПЕРАЦИЙ'");
                    base.Terminate();
                }
            }
            // The base start runs last, after the view model has been filled.
            base.OnStarting(activityParameters);
        }

    [ActivityParameter(AlternativeName="Режим")]
        public NumberWrapper Mode
    {
    get
        {
            if (null == objWorkMode)
            {
                objWorkMode = new NumberWrapper();
            }
    
            return objWorkMode;
        }
        set
        {
            objWorkMode = value;
        }
    }
    
    [ActivityParameter(AlternativeName="ЧастичныйОткат")]
        public BoolWrapper NeedPartialRollback
    {
    get
        {
            if (null == bNeedPartialRollback)
            {
                bNeedPartialRollback = new BoolWrapper();
            }
    
            return bNeedPartialRollback;
        }
        set
        {
            bNeedPartialRollback = value;
        }
    }
    
        /// <summary>
        /// The view model is given this activity so it can reach the script state and parameters
        /// set up here.
        /// </summary>
        protected override IView OnGetView() => 
            new CashOperationView();

        protected override IViewModel OnGetViewModel() => 
            new CashOperationViewModel(this);
    }
}
