/*
 * Drives a confirmation phase for a bank operation. On initialization it gathers the current
 * operation, its parent and its direct children into a list sorted by ID, and collects all their
 * draft documents. It also looks for an agreement among the current operation's documents, and
 * through that agreement finds the client. Choosing an operation sorts its typical document into a
 * viewing mode and prepares either a typical operation with parameters or a transition check,
 * which ShowFinDocCommand then uses. Other commands start operation-engine activities for the
 * accounting documents, the agreement and the client. OK validates every collected document before
 * the base class continues.
 */
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;
    using QUARATOR.Activity.Core;
    using QUARATOR.Activity.Core.Service;
    using QUARATOR.Activity.Executor;
    using QUARATOR.Activity.OperationEngine;
    using QUARATOR.CardFile.ExtendedCardEntities;
    using QUARATOR.Common;
    using QUARATOR.Common.Service;
    using QUARATOR.Controls;
    using QUARATOR.Core;
    using QUARATOR.Core.ControlCardService;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Interfaces.Client;
    using QUARATOR.Interfaces.ControlCardService;
    using QUARATOR.Payment.DALDAVEL.Applications.ResourceStrings;
    using QUARATOR.Toolkit.WPF.Resources;
    using QUARATOR.Unity.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Business.Address;
    using QUARATOR.Business.Core.Service;
    using QUARATOR.Business.Payment;
    using QUARATOR.Business.Payment.Service;
    using QUARATOR.BankOperation;

    internal class ConfirmFinancialOperationViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Backing list for Operations, created on first access, so it is never null to callers of
        /// the property.
        /// </summary>
        private List<QUARATOR.Business.BankOperation.IBankOperation> operations;
        private QUARATOR.Business.BankOperation.IBankOperation selectedOperation;
        private QUARATOR.Business.TypeManager.ITypicalOperation objShowUchDocTypicalOperation;
        private QUARATOR.Activity.OperationEngine.IOperationEngineActivity objShowUchDocActivity;
        private QUARATOR.Business.Agree.IBaseAgree agree;
        private QUARATOR.Business.Client.IClient client;
        private QUARATOR.Business.TypeManager.ITypicalOperation objShowAgreeTypicalOperation;
        private QUARATOR.Activity.OperationEngine.IOperationEngineActivity objShowAgreeActivity;
        private QUARATOR.Business.TypeManager.ITypicalOperation objShowClientTypicalOperation;
        private QUARATOR.Activity.OperationEngine.IOperationEngineActivity objShowClientActivity;
        private QUARATOR.Business.TypeManager.ITypicalOperation objShowBaseFinDocTypicalOperation;
        private QUARATOR.Business.TypeManager.ITypicalOperation objShowPrintN55TypicalOperation;
        private QUARATOR.Business.TypeManager.ITypicalOperation objShowFinDocTypicalOperation;
        /// <summary>
        /// Viewing mode worked out by the SelectedOperation setter; ShowFinDoc relies on the
        /// typical operation, transition flag and lists that the setter prepares from it.
        /// </summary>
        private ShowFinDocOperationTypes selectedFinDocOperationTypes;
        /// <summary>
        /// Set only in the CommunalPayment branch of the SelectedOperation setter, and reset to
        /// false on every selection, so it never describes an earlier selection.
        /// </summary>
        private bool canShowFinDocByTransition = false;
        /// <summary>
        /// Parameters for the typical operation in BaseOperation mode; nulled on each selection and
        /// recreated empty by the private getter when a branch adds to it.
        /// </summary>
        private RNamedNullableValueListBase objShowFindDocOperationParameters;
        /// <summary>
        /// Documents for the typical operation in PrintN55 mode; nulled and lazily recreated in the
        /// same way as the parameter list.
        /// </summary>
        private List<QUARATOR.Business.BankOperation.IDraftOperationDocument> objShowFindDocOperationOperationDocuments;
        /// <summary>
        /// Loaded communal payment, filled only in CommunalPayment mode; the same object is checked
        /// for the transition and then passed to it in ShowFinDoc.
        /// </summary>
        private QUARATOR.Business.Payment.RRetailCommunalPayment objCommunalPayment;
        /// <summary>
        /// Every draft document of the current, parent and child operations; built once in
        /// OnInitialize and walked by OnOkCommand for validation.
        /// </summary>
        private List<QUARATOR.Business.BankOperation.IDraftOperationDocument> AllOperationDocuments;

        public ConfirmFinancialOperationViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Builds the operation list and document set, picks the agreement and first selection, and
        /// turns on the OK confirmation question. Any RGeneralException ends the activity.
        /// </summary>
        protected override void OnInitialize()
        {
            try
            {
                // Created before anything can throw, so OnOkCommand can iterate it even after a
                // failed initialization.
                this.AllOperationDocuments = new List<QUARATOR.Business.BankOperation.IDraftOperationDocument>();

                // This local list is separate from the operations field; it is sorted and copied
                // into Operations below.
                List<QUARATOR.Business.BankOperation.IBankOperation> operations = new List<QUARATOR.Business.BankOperation.IBankOperation>();
                operations.Add(this.ScriptState.BankOperation);
                this.AllOperationDocuments.AddRange(this.ScriptState.OperationDocuments);
                // The parent is included only when one exists, and its documents join the
                // validation set together with the operation itself.
                if (this.ScriptState.BankOperation.ParentBankOperation != null)
                {
                    operations.Add(this.ScriptState.BankOperation.ParentBankOperation);
                    this.AllOperationDocuments.AddRange(this.ScriptState.BankOperation.ParentBankOperation.OperationDocuments);
                }
                // Only children whose parent ID equals the current operation's ID are taken. The
                // same filter is applied again below so that their documents are collected as
                // well.
                operations.AddRange(this.ScriptState.BankOperation.ChildOperations.Where(p => p.ParentBankOperation.ID == this.ScriptState.BankOperation.ID));
                foreach(QUARATOR.Business.BankOperation.IBankOperation operationDocument in this.ScriptState.BankOperation.ChildOperations.Where(p => p.ParentBankOperation.ID == this.ScriptState.BankOperation.ID))
                {
                    this.AllOperationDocuments.AddRange(operationDocument.OperationDocuments);
                }

                // Sorting by ID means the first selection is the lowest ID. For example, current
                // 12, parent 10 and child 15 give 10, 12, 15, so the parent is selected first.
                Operations.AddRange(operations.OrderBy(p => p.ID));

                // Only the current operation's own documents are searched for the agreement, not
                // the parent's or the children's.
                if (this.ScriptState.OperationDocuments.Count > 0)
                {
                    foreach (QUARATOR.Business.BankOperation.IOperationDocument operationDocument in this.ScriptState.OperationDocuments)
                    {
                        // The first document whose primary object base type ID is 101 wins, and
                        // the loop stops there. If none matches, Agree and Client stay null and
                        // their commands stay disabled.
                        if (operationDocument.PrimaryObjectBaseTypeID == 101)
                        {
                            // Assigning through the Agree property also sets Client to the
                            // agreement's owner.
                            Agree = (QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(operationDocument.PrimaryObjectID,
                                    typeof(QUARATOR.Business.Agree.IBaseAgree)) as QUARATOR.Business.Agree.IBaseAgree);
                            break;
                        }
                    }
                }

                // Going through the property, not the field, so that the setter runs and the
                // viewing mode for the first operation is prepared.
                if (this.Operations.Count > 0)
                {
                    this.SelectedOperation = this.Operations[0];
                }

                this.UseStandardUserConfirmFramework = true;
                this.ConfirmQuestionOnOk = true;
                // The confirmation text shown on OK names the script's typical operation.
                this.QuestionTitleOnOk = "Операция \r\n'" + this.ScriptState.TypicalOperation.Name + "'\r\nбудет продолжена! \r\nВыполнить?";
            }
            catch (RGeneralException exc)
            {
                // The errors are shown and copied into the script state, and then the activity is
                // terminated. base.OnInitialize still runs after this block.
                this.ShowErrors(exc.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                this.Activity.Terminate();
            }
            base.OnInitialize();
        }

        /// <summary>
        /// Sorted list of the current, parent and child operations, built by OnInitialize.
        /// </summary>
        public List<QUARATOR.Business.BankOperation.IBankOperation> Operations
        {
            get
            {
                if (this.operations == null)
                {
                    this.operations = new List<QUARATOR.Business.BankOperation.IBankOperation>();
                }
                return this.operations;
            }
        }

        /// <summary>
        /// Private lazy getter. The SelectedOperation setter clears the backing field, so the first
        /// Add after a new selection starts from an empty list.
        /// </summary>
        private QUARATOR.Core.RNamedNullableValueListBase ShowFindDocOperationParameters
        {
            get
            {
                if (this.objShowFindDocOperationParameters == null)
                {
                    this.objShowFindDocOperationParameters = new QUARATOR.Core.RNamedNullableValueList();
                }
                return objShowFindDocOperationParameters;
            }
        }

        /// <summary>
        /// Works like ShowFindDocOperationParameters: a new empty list after each selection,
        /// created only when the PrintN55 branch adds to it.
        /// </summary>
        private List<QUARATOR.Business.BankOperation.IDraftOperationDocument> ShowFindDocOperationOperationDocuments
        {
            get
            {
                if (this.objShowFindDocOperationOperationDocuments == null)
                {
                    this.objShowFindDocOperationOperationDocuments = new List<QUARATOR.Business.BankOperation.IDraftOperationDocument>();
                }
                return objShowFindDocOperationOperationDocuments;
            }
        }

        /// <summary>
        /// Setting this recomputes everything ShowFinDoc needs: the mode, the typical operation,
        /// the parameters or documents, and the transition flag.
        /// </summary>
        public QUARATOR.Business.BankOperation.IBankOperation SelectedOperation
        {
            get
            {
                return this.selectedOperation;
            }
            set
            {
                this.selectedOperation = value;
                this.RaisePropertyChanged(() => this.SelectedOperation);

                // The type comes from the operation's typical document, where a parent typical
                // document takes precedence. A null operation gives null, and null maps to None.
                FinDocTypes? finDocType = GetFinDocType(this.selectedOperation);
                this.selectedFinDocOperationTypes = GetFinDocOperationType(finDocType);

                // Only the first document of the selected operation is used to show the financial
                // document.
                QUARATOR.Business.BankOperation.IDraftOperationDocument operationDocument = null;
                if (this.selectedOperation != null && this.selectedOperation.OperationDocuments.Count > 0)
                {
                    operationDocument = this.selectedOperation.OperationDocuments[0];
                }

                // All state from the previous selection is cleared first. When a mode's
                // precondition fails below, nothing is set, and CanShowFinDoc returns false.
                this.ShowFinDocTypicalOperation = null;
                this.canShowFinDocByTransition = false;
                this.objShowFindDocOperationParameters = null;
                this.objShowFindDocOperationOperationDocuments = null;
                this.objCommunalPayment = null;

                // BaseOperation needs a document; its ID is passed to the typical operation under
                // the name N03SEID.
                if (this.selectedFinDocOperationTypes == ShowFinDocOperationTypes.BaseOperation && operationDocument != null)
                {
                    this.ShowFinDocTypicalOperation = this.ShowBaseFinDocTypicalOperation;
                    this.ShowFindDocOperationParameters.Add(new RNamedNullableValue("N03SEID", new StringWrapper(operationDocument.ID.ToString())));
                }
                else if (this.selectedFinDocOperationTypes == ShowFinDocOperationTypes.PrintN55 && this.Agree != null)
                {
                    // PrintN55 needs an agreement. A new draft document is built that points at
                    // the agreement's ID and type, and it is handed to the typical operation
                    // instead of the operation's own documents.
                    this.ShowFinDocTypicalOperation = this.ShowPrintN55TypicalOperation;
                    QUARATOR.BankOperation.RDraftOperationDocument docOperationDocument = new QUARATOR.BankOperation.RDraftOperationDocument();
                    docOperationDocument.PrimaryObjectID = this.Agree.ID;
                    docOperationDocument.PrimaryObjectBaseTypeID = this.Agree.TypeID;
                    this.ShowFindDocOperationOperationDocuments.Add(docOperationDocument);
                }
                else if (this.selectedFinDocOperationTypes == ShowFinDocOperationTypes.CommunalPayment && this.selectedOperation != null && this.selectedOperation.OperationDocuments.Count > 0)
                {
                    // CommunalPayment builds and loads a payment from the first document; the cast
                    // gives null if that document is not an IOperationDocument.
                    this.objCommunalPayment = new RRetailCommunalPayment(this.selectedOperation.OperationDocuments[0] as QUARATOR.Business.BankOperation.IOperationDocument);
                    this.objCommunalPayment.Load();

                    QUARATOR.Core.OperationEngine.RExecuteTransitionForObjectParameter param = new QUARATOR.Core.OperationEngine.RExecuteTransitionForObjectParameter();
                    // The transition is identified by its system name, ReceiptSignedDocForPayment,
                    // and applies to the loaded payment.
                    param.TransitionSystemNameID = QUARATOR.Business.TypeManager.TransitionSystemName.ReceiptSignedDocForPayment;
                    param.Objects = new List<QUARATOR.Business.Core.IBDObjectReference>();
                    param.Objects.Add(this.objCommunalPayment);

                    // The operation engine is only asked whether the transition can run; it is run
                    // later by ShowFinDoc.
                    this.canShowFinDocByTransition = this.OperationEngineHelper.CanExecuteTransitionBySystemName(param);
                }
            }
        }

        #region Построение документа учета

        /// <summary>
        /// Loaded on first use and then cached for the life of the view model.
        /// </summary>
        public QUARATOR.Business.TypeManager.ITypicalOperation ShowUchDocTypicalOperation
        {
            get
            {
                if (this.objShowUchDocTypicalOperation == null)
                {
                    this.objShowUchDocTypicalOperation = (QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(
                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.DisplayUDBankOperationDocument_ID));
                }
                return this.objShowUchDocTypicalOperation;
            }
        }
        private bool CanShowUchDoc()
        {
            return this.SelectedOperation != null;
        }
        /// <summary>
        /// Starts a separate activity with the selected operation's ID under the name opidlist, and
        /// marks a long action until the activity ends.
        /// </summary>
        private void ShowUchDoc()
        {
            if (this.CanShowUchDoc())
            {
                QUARATOR.Core.RNamedNullableValueListBase param = new QUARATOR.Core.RNamedNullableValueList();
                param.Add(new QUARATOR.Core.RNamedNullableValue("opidlist", new QUARATOR.Core.StringWrapper(this.SelectedOperation.ID.ToString())));

                // A new activity is resolved on each call, and the field is overwritten with it.
                this.objShowUchDocActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                this.objShowUchDocActivity.Terminated += objShowUchDocActivity_Terminated;
                this.IsLongAction = true;
                this.LongActionText = "Просмотр учетных документов по операции";
                this.objShowUchDocActivity.Start(ShowUchDocTypicalOperation, param);
            }
        }
        private void objShowUchDocActivity_Terminated(QUARATOR.Activity.Core.IActivity sender)
        {
            // The handler removes itself, so a finished activity no longer calls into this view
            // model.
            this.objShowUchDocActivity.Terminated -= objShowUchDocActivity_Terminated;
            this.IsLongAction = false;
        }
        #endregion

        #region Просмотр оперативного документа договора
        /// <summary>
        /// Setting the agreement also sets Client to its owner, or to null when the agreement is
        /// cleared.
        /// </summary>
        public QUARATOR.Business.Agree.IBaseAgree Agree
        {
            get
            {
                return this.agree;
            }
            set
            {
                this.agree = value;
                this.RaisePropertyChanged(() => this.Agree);
                this.Client = this.Agree != null ? this.Agree.Owner : null;
            }
        }

        /// <summary>
        /// Cached typical operation for viewing the agreement.
        /// </summary>
        public QUARATOR.Business.TypeManager.ITypicalOperation ShowAgreeTypicalOperation
        {
            get
            {
                if (this.objShowAgreeTypicalOperation == null)
                {
                    this.objShowAgreeTypicalOperation = (QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(
                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.BD_AGREE_READ_EXT));
                }
                return this.objShowAgreeTypicalOperation;
            }
        }
        private bool CanShowAgree()
        {
            return this.Agree != null;
        }
        /// <summary>
        /// Passes the agreement ID under the name GL_AGID; a new activity is started for each call.
        /// </summary>
        private void ShowAgree()
        {
            if (this.CanShowAgree())
            {
                QUARATOR.Core.RNamedNullableValueListBase param = new QUARATOR.Core.RNamedNullableValueList();
                param.Add(new QUARATOR.Core.RNamedNullableValue("GL_AGID", new QUARATOR.Core.StringWrapper(this.Agree.ID.ToString())));

                this.objShowAgreeActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                this.objShowAgreeActivity.Terminated += objShowAgreeActivity_Terminated;
                this.IsLongAction = true;
                this.LongActionText = "Просмотр параметров договора";
                this.objShowAgreeActivity.Start(ShowAgreeTypicalOperation, param);
            }
        }
        private void objShowAgreeActivity_Terminated(QUARATOR.Activity.Core.IActivity sender)
        {
            // Unsubscribes itself and ends the long-action state, the same pattern used by the
            // accounting-document view.
            this.objShowAgreeActivity.Terminated -= objShowAgreeActivity_Terminated;
            this.IsLongAction = false;
        }
        #endregion

        #region Просмотр клиента
        /// <summary>
        /// Set in OnInitialize through the Agree setter; it has no source of its own.
        /// </summary>
        public QUARATOR.Business.Client.IClient Client
        {
            get
            {
                return this.client;
            }
            set
            {
                this.client = value;
                this.RaisePropertyChanged(() => this.Client);
            }
        }

        /// <summary>
        /// Cached typical operation for reading client information.
        /// </summary>
        public QUARATOR.Business.TypeManager.ITypicalOperation ShowClientTypicalOperation
        {
            get
            {
                if (this.objShowClientTypicalOperation == null)
                {
                    this.objShowClientTypicalOperation = (QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(
                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.ReadClientInfo));
                }
                return this.objShowClientTypicalOperation;
            }
        }
        private bool CanShowClient()
        {
            return this.Client != null;
        }
        /// <summary>
        /// Passes the client ID under the name clientlist; a new activity is started for each call.
        /// </summary>
        private void ShowClient()
        {
            if (this.CanShowClient())
            {
                QUARATOR.Core.RNamedNullableValueListBase param = new QUARATOR.Core.RNamedNullableValueList();
                param.Add(new QUARATOR.Core.RNamedNullableValue("clientlist", new QUARATOR.Core.StringWrapper(this.Client.ID.ToString())));

                this.objShowClientActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                this.objShowClientActivity.Terminated += objShowClientActivity_Terminated;
                this.IsLongAction = true;
                this.LongActionText = "Просмотр параметров клиента";
                this.objShowClientActivity.Start(ShowClientTypicalOperation, param);
            }
        }
        private void objShowClientActivity_Terminated(QUARATOR.Activity.Core.IActivity sender)
        {
            // Unsubscribes itself and clears the long-action flag.
            this.objShowClientActivity.Terminated -= objShowClientActivity_Terminated;
            this.IsLongAction = false;
        }
        #endregion

        #region Просмотр оперативного документа

        /// <summary>
        /// Typical operation used in BaseOperation mode.
        /// </summary>
        public QUARATOR.Business.TypeManager.ITypicalOperation ShowBaseFinDocTypicalOperation
        {
            get
            {
                if (this.objShowBaseFinDocTypicalOperation == null)
                {
                    this.objShowBaseFinDocTypicalOperation = (QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(
                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.FindDocOperation));
                }
                return this.objShowBaseFinDocTypicalOperation;
            }
        }

        /// <summary>
        /// Typical operation used in PrintN55 mode.
        /// </summary>
        public QUARATOR.Business.TypeManager.ITypicalOperation ShowPrintN55TypicalOperation
        {
            get
            {
                if (this.objShowPrintN55TypicalOperation == null)
                {
                    this.objShowPrintN55TypicalOperation = (QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(
                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.PRINT_N55));
                }
                return this.objShowPrintN55TypicalOperation;
            }
        }

        /// <summary>
        /// Raises a change notification, because its null or non-null value decides whether
        /// ShowFinDoc runs a typical operation.
        /// </summary>
        public QUARATOR.Business.TypeManager.ITypicalOperation ShowFinDocTypicalOperation
        {
            get
            {
                return this.objShowFinDocTypicalOperation;
            }
            set
            {
                this.objShowFinDocTypicalOperation = value;
                this.RaisePropertyChanged(() => this.ShowFinDocTypicalOperation);
            }
        }

        /// <summary>
        /// Takes the typical document's ID, or the parent typical document's ID when a parent
        /// exists. For example, ID 7 with parent ID 3 uses 3. An ID that FinDocTypes does not
        /// define gives null.
        /// </summary>
        private FinDocTypes? GetFinDocType(QUARATOR.Business.BankOperation.IBankOperation bankOperation)
        {
            FinDocTypes? finDocType = null;
            if (bankOperation != null)
            {
                decimal? id = null;
                if (bankOperation.TypicalOperationDocument != null)
                {
                    id = bankOperation.TypicalOperationDocument.ID;
                    if (bankOperation.TypicalOperationDocument.ParentTypicalOperationDocument != null)
                    {
                        id = bankOperation.TypicalOperationDocument.ParentTypicalOperationDocument.ID;
                    }
                }

                if (id.HasValue && Enum.IsDefined(typeof(FinDocTypes), (int)id.Value))
                {
                    finDocType = (FinDocTypes)(int)id;
                }
            }

            return finDocType;
        }

        /// <summary>
        /// Maps document types to viewing modes: order types to BaseOperation, COMMUNAL_ORDER to
        /// CommunalPayment, INTEREST_PAYMENT and NPROCENT_ORDER to PrintN55. Any other type, or
        /// null, gives None.
        /// </summary>
        private ShowFinDocOperationTypes GetFinDocOperationType(FinDocTypes? finDocType)
        {
            ShowFinDocOperationTypes operationType = ShowFinDocOperationTypes.None;
            if (finDocType.HasValue)
            {
                //Операции открытого типа
                if (finDocType == FinDocTypes.RASHOD_ORDER
                    || finDocType == FinDocTypes.PRIHOD_ORDER
                    || finDocType == FinDocTypes.RASHOD_DOC_ORDER
                    || finDocType == FinDocTypes.RASHOD_REJDOC_ORDER
                    || finDocType == FinDocTypes.PEREVOD_ORDER
                    || finDocType == FinDocTypes.PAYMENT_IN_ORDER
                    || finDocType == FinDocTypes.REPAYMENT_IN_ORDER
                    || finDocType == FinDocTypes.REPAYMENT_ORDER
                    || finDocType == FinDocTypes.PAYMENT_OUT_ORDER
                    || finDocType == FinDocTypes.PAYMENT_CASS_ORDER
                    || finDocType == FinDocTypes.DEBITACC_ORDER
                    || finDocType == FinDocTypes.DEBITAGREE_ORDER
                    || finDocType == FinDocTypes.CREDITACC_ORDER
                    || finDocType == FinDocTypes.CREDITAGREE_ORDER
                    || finDocType == FinDocTypes.PRIHOD_FROMEXTACC_ORDER
                    || finDocType == FinDocTypes.RASHOD_TOEXTACC_ORDER
                    || finDocType == FinDocTypes.PAYMENTJUR_OUT_ORDER)
                {
                    operationType = ShowFinDocOperationTypes.BaseOperation;
                }
                else if (finDocType == FinDocTypes.COMMUNAL_ORDER) //Перечисление ЖКУ
                {
                    operationType = ShowFinDocOperationTypes.CommunalPayment;
                }
                else if (finDocType == FinDocTypes.INTEREST_PAYMENT || finDocType == FinDocTypes.NPROCENT_ORDER)
                {
                    //Операции для Н55
                    operationType = ShowFinDocOperationTypes.PrintN55;
                }
            }
            return operationType;
        }

        /// <summary>
        /// True when the selection prepared either a typical operation or a transition that the
        /// engine said can run.
        /// </summary>
        private bool CanShowFinDoc()
        {
            return (this.ShowFinDocTypicalOperation != null || this.canShowFinDocByTransition);
        }
        /// <summary>
        /// A prepared typical operation takes precedence over the transition. Only one of the two
        /// can be set after a selection, since each comes from a different mode.
        /// </summary>
        private void ShowFinDoc()
        {
            if (this.CanShowFinDoc())
            {
                if (this.objShowFinDocTypicalOperation != null)
                {
                    //Если указана типоаая операция, то запускаем её
                    this.IsLongAction = true;
                    this.LongActionText = "Просмотр операционного документа";
                    // The backing fields are passed as they are, so the list that the current mode
                    // did not fill goes in as null. The script's ODDT is passed through unchanged.
                    this.OperationEngineHelper.StartBankOperation(this.ScriptState.ODDT, this.objShowFinDocTypicalOperation,
                        this.objShowFindDocOperationOperationDocuments, this.objShowFindDocOperationParameters, ShowFinDocTerminateCallback);
                }
                else if (this.canShowFinDocByTransition)
                {
                    //Если можно перейти по переходу, то выполняем переход
                    this.IsLongAction = true;
                    this.LongActionText = "Просмотр операционного документа";

                    List<QUARATOR.Business.Core.IBDObjectReference> objectReferences = new List<QUARATOR.Business.Core.IBDObjectReference>();
                    objectReferences.Add(this.objCommunalPayment);

                    // Runs the transition that was checked in the setter, on the same loaded
                    // communal payment.
                    this.OperationEngineHelper.ExecuteTransitionBySystemName(QUARATOR.Business.TypeManager.TransitionSystemName.ReceiptSignedDocForPayment,
                        objectReferences, ShowFinDocTerminateCallback);
                }
            }
        }

        /// <summary>
        /// Shared by both paths of ShowFinDoc; it ends the long-action state.
        /// </summary>
        private void ShowFinDocTerminateCallback(QUARATOR.Activity.Core.IActivity sender)
        {
            this.IsLongAction = false;
        }
        #endregion

        /// <summary>
        /// Validates every collected document, including those of the parent and children, with one
        /// shared save provider. All errors are gathered before any of them is shown.
        /// </summary>
        protected override void OnOkCommand()
        {
            bool allow = true;

            QUARATOR.Core.IErrorCollection errors = new RErrorCollection();
            // The provider is disposed when the block ends, after every document has been
            // validated.
            using (var saveProvider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (saveProvider)
                {
                    foreach (QUARATOR.Business.BankOperation.IDraftOperationDocument operationDocument in this.AllOperationDocuments)
                    {
                        // A new validation service is created for each document; its errors are
                        // added to the shared collection.
                        RFinControlPhaseUserValidationService finControlPhaseUserValidateService = 
                            new RFinControlPhaseUserValidationService(operationDocument);
                        finControlPhaseUserValidateService.Execute(saveProvider);
                        if (finControlPhaseUserValidateService.ValidationErrors.Count > 0)
                        {
                            errors.AddRange(finControlPhaseUserValidateService.ValidationErrors);
                        }
                    }
                }
            }

            if (errors.Count > 0)
            {
                // ShowErrors returns whether to continue, so the user may still proceed despite
                // the errors. With no errors, OK continues directly.
                allow = this.ShowErrors(errors);
            }
            if (allow)
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// Clears any errors already in the script state, so USER_CANCEL is the only error recorded
        /// on close.
        /// </summary>
        protected override void OnCloseCommand()
        {
            this.ScriptState.ErrorCollection.Clear();
            this.ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            base.OnCloseCommand();
        }

        #region Команды

        /// <summary>
        /// Each read of these properties builds a new command that wraps the matching ShowX action
        /// and its CanShowX check.
        /// </summary>
        public ICommand ShowUchDocCommand
        {
            get
            {
                return new RDelegateCommand(
                    delegate()
                    {
                        this.ShowUchDoc();
                    },
                    delegate()
                    {
                        return this.CanShowUchDoc();
                    }
                    );
            }
        }

        /// <summary>
        /// Enabled only while Agree is set.
        /// </summary>
        public ICommand ShowAgreeCommand
        {
            get
            {
                return new RDelegateCommand(
                    delegate()
                    {
                        this.ShowAgree();
                    },
                    delegate()
                    {
                        return this.CanShowAgree();
                    }
                    );
            }
        }

        /// <summary>
        /// Enabled only while Client is set.
        /// </summary>
        public ICommand ShowClientCommand
        {
            get
            {
                return new RDelegateCommand(
                    delegate()
                    {
                        this.ShowClient();
                    },
                    delegate()
                    {
                        return this.CanShowClient();
                    }
                    );
            }
        }

        /// <summary>
        /// Enabled when the current selection prepared a typical operation or an allowed
        /// transition.
        /// </summary>
        public ICommand ShowFinDocCommand
        {
            get
            {
                return new RDelegateCommand(
                    delegate()
                    {
                        this.ShowFinDoc();
                    },
                    delegate()
                    {
                        return this.CanShowFinDoc();
                    }
                    );
            }
        }

        #endregion
    }
}
