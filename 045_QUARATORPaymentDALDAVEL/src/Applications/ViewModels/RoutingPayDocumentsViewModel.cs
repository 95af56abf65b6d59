/*
 * Lets an operator route incoming payment documents to correspondent accounts, either
 * automatically across all accounts or by hand to one chosen account, for the working date held by
 * the activity. The constructor fills the account lists and selects a source account. The source
 * selection drives the documents shown in PayDocuments. Commands from the view run routing() on a
 * BackgroundWorker, which calls route() for the selected documents. route() then reloads the
 * documents, the account lists and each account's remaining balance, and the worker restores both
 * selections by ID. IsLongAction brackets every long step, and the view-only commands open typical
 * operations through ExecuteTypicalOperation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataExport;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;
using System.Windows.Input;
using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Change;
using QUARATOR.Business.Client;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.TypeManager;
using QUARATOR.Money;
using QUARATOR.Unity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Interfaces;
using QUARATOR.Business.Money;
using QUARATOR.ApplicationState;
using QUARATOR.Business.IO;
using QUARATOR.Business.TypicalReport;
using QUARATOR.Activity.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the routing form; every bindable property raises a change notification from
    /// its setter, and the index properties use -1 to mean nothing is selected.
    /// </summary>
    public class RoutingPayDocumentsViewModel : RBaseEditablePhaseViewModel
    {
        #region fields
        /// <summary>
        /// Backing store for the loaded correspondent accounts; created and loaded once on first
        /// use of CorrAccounts and loaded again by ReloadCorrAccountsCollections.
        /// </summary>
        private CorrespondentAccountsWrapperCollection m_CorrespondentAccounts;
        /// <summary>
        /// Deferred LINQ query over the two placeholder entries and the loaded accounts, so each
        /// enumeration reflects the current contents of the loaded collection.
        /// </summary>
        private IEnumerable<CorrespondentAccountWrapper> m_CorrAccounts1;
        private CorrespondentAccountWrapper m_SelectedAcc1;
        private decimal m_IndexSelectedAcc1 = 0;
        private decimal m_IndexSelectedAcc2 = 0;
        private CorrespondentAccountWrapper m_SelectedAcc2;
        private IEnumerable<CorrespondentAccountWrapper> m_CorrAccounts2;
        /// <summary>
        /// Selected row in the document grid; -1 until the view selects a row, which keeps the save
        /// button and the accept command disabled.
        /// </summary>
        private decimal m_IndexSelectedDocument;
        private RBaseRemittance m_SelectedDocument;
        /// <summary>
        /// Created lazily with OperDate, so OperDate must be set before the first read of
        /// PayDocuments.
        /// </summary>
        private BindingObjectDocumentsRouting m_PayDocuments;
        private DateTime m_OperDateNow;
        private DateTime m_OperDate;
        private string m_CurentBIK;
        /// <summary>
        /// True when the activity's date is not the current operational date.
        /// </summary>
        private bool m_IsReadOnly;
        private bool m_SaveButtonIsEnable;
        private bool m_IsCheckedAuto;
        private bool m_IsCheckedHand;
        #endregion

        #region constructor
        /// <summary>
        /// The order of steps matters here: OperDate is set before anything touches PayDocuments,
        /// because the lazy getter builds the document set with that date.
        /// </summary>
        public RoutingPayDocumentsViewModel(IActivity activity) : base(activity)
        {
            // The cast requires the hosting activity to be a RoutingPayDocumentsViewActivity; any
            // other activity throws InvalidCastException here.
            RoutingPayDocumentsViewActivity viewActivity = (RoutingPayDocumentsViewActivity)Activity;

            CurentBIK = REnvironment.Current.Department.Bank.BIK;
            // Falls back to the environment's operational date when the activity carries no date.
            OperDate = viewActivity.OperDate.Value.GetValueOrDefault(REnvironment.Current.OperDate);
            OperDateNow = REnvironment.Current.OperDate;
            // Only the current operational day is editable; any other date, earlier or later,
            // opens the form read-only.
            if (OperDate.Date == OperDateNow.Date)
            {
                IsReadOnly = false;
            }
            else
            {
                IsReadOnly = true;
            }
            // Automatic routing is the default mode, and IsCheckedHand stays false until the view
            // changes it.
            IsCheckedAuto = true;
            // Both indexes start at -1, so SaveButtonIsEnable is false until a document is
            // selected.
            IndexSelectedAcc2 = -1;
            IndexSelectedDocument = -1;

            ErrorCollection.Clear();

            // Picks the first entry of CorrAccounts1, which is the "<Нераспределенные>"
            // placeholder, and selectedItemAcc then loads the documents for it.
            SelectedAcc1 = CorrAccounts1.First();
            selectedItemAcc();
        }
        #endregion

        #region properties
        public bool IsReadOnly
        {
            get { return m_IsReadOnly; }
            set
            {
                m_IsReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Derived value: the getter recomputes it from the mode and the two indexes on every read,
        /// so a value passed to the setter only matters for the notification it raises.
        /// </summary>
        public bool SaveButtonIsEnable
        {
            get
            {
                // Example: auto mode with document index 0 gives true; hand mode with document
                // index 0 but account index -1 gives false; in either mode a document index of -1
                // gives false.
                m_SaveButtonIsEnable = ((IsCheckedAuto && IndexSelectedDocument > -1) ||
                    (IsCheckedHand && IndexSelectedAcc2 > -1 && IndexSelectedDocument > -1));
                return m_SaveButtonIsEnable;
            }

            // Assigning SaveButtonIsEnable to itself elsewhere runs the getter and then this
            // setter, which makes bound controls re-read the enable state.
            set
            {
                m_SaveButtonIsEnable = value;
                RaisePropertyChanged("SaveButtonIsEnable");
            }
        }

        public bool IsCheckedAuto
        {
            get { return m_IsCheckedAuto; }
            set
            {
                m_IsCheckedAuto = value;
                RaisePropertyChanged("IsCheckedAuto");
            }
        }

        public bool IsCheckedHand
        {
            get { return m_IsCheckedHand; }
            set
            {
                m_IsCheckedHand = value;
                RaisePropertyChanged("IsCheckedHand");
            }
        }

        public DateTime OperDateNow
        {
            get { return m_OperDateNow; }
            set
            {
                m_OperDateNow = value;
                RaisePropertyChanged("OperDateNow");
            }
        }

        public DateTime OperDate
        {
            get { return m_OperDate; }
            set
            {
                m_OperDate = value;
                RaisePropertyChanged("OperDate");
            }
        }

        public string CurentBIK
        {
            get { return m_CurentBIK; }
            set
            {
                m_CurentBIK = value;
                RaisePropertyChanged("CurentBIK");
            }
        }

        /// <summary>
        /// The setter replaces the whole document set and notifies; the lazy getter does not notify
        /// on first creation.
        /// </summary>
        public BindingObjectDocumentsRouting PayDocuments
        {
            get
            {
                if (m_PayDocuments == null)
                {
                    m_PayDocuments = new BindingObjectDocumentsRouting(OperDate);
                }
                return m_PayDocuments;
            }
            set
            {
                m_PayDocuments = value;
                RaisePropertyChanged("PayDocuments");
            }
        }

        public RBaseRemittance SelectedDocument
        {
            get
            {
                return m_SelectedDocument;
            }
            set
            {
                m_SelectedDocument = value;
                RaisePropertyChanged("SelectedDocument");
            }
        }

        /// <summary>
        /// Decimal index of the selected document row, compared with -1 by the save rules.
        /// </summary>
        public decimal IndexSelectedDocument
        {
            get
            {
                return m_IndexSelectedDocument;
            }
            set
            {
                // Self-assignment fires the SaveButtonIsEnable notification as the document
                // selection changes.
                SaveButtonIsEnable = SaveButtonIsEnable;
                m_IndexSelectedDocument = value;
                RaisePropertyChanged("IndexSelectedDocument");
            }
        }

        /// <summary>
        /// Single shared source for both account lists; ReloadCorrAccountsCollections reuses this
        /// same instance and calls Load on it again.
        /// </summary>
        private CorrespondentAccountsWrapperCollection CorrAccounts
        {
            get
            {
                if (m_CorrespondentAccounts == null)
                {
                    m_CorrespondentAccounts = new CorrespondentAccountsWrapperCollection();
                    m_CorrespondentAccounts.Load();
                }
                return m_CorrespondentAccounts;
            }
        }

        /// <summary>
        /// Source list for the first selector: the "&lt;Нераспределенные&gt;" and "&lt;Все&gt;"
        /// placeholder entries first, then the real accounts by descending Rating.
        /// </summary>
        public IEnumerable<CorrespondentAccountWrapper> CorrAccounts1
        {
            get
            {
                if (m_CorrAccounts1 == null)
                {
                    CorrespondentAccountsWrapperCollection corrAccounts = new CorrespondentAccountsWrapperCollection();
                    // The placeholders are created once inside this branch; the stored Union query
                    // captures them, so every later enumeration yields the same two objects.
                    corrAccounts.Add(new CorrespondentAccountWrapper() { CorrespondentAcount = "<Нераспределенные>", New = true });
                    corrAccounts.Add(new CorrespondentAccountWrapper() { CorrespondentAcount = "<Все>", New = true });
                    // Union drops entries that compare equal under the wrappers' default equality,
                    // so the placeholders stay ahead of the rating-ordered accounts.
                    m_CorrAccounts1 = corrAccounts.Union(CorrAccounts.OrderByDescending(o => o.Rating));
                }

                return m_CorrAccounts1;
            }
            set
            {
                m_CorrAccounts1 = value;
                RaisePropertyChanged(() => CorrAccounts1);
            }
        }

        /// <summary>
        /// Selected source account; its value decides which documents PayDocuments.Reload shows.
        /// </summary>
        public CorrespondentAccountWrapper SelectedAcc1
        {
            get
            {
                if (m_SelectedAcc1 == null)
                {
                    // When nothing is selected, the getter falls back to the second entry, the
                    // "<Все>" placeholder, and reloads the documents for it. This also covers a
                    // failed ID match after routing.
                    m_SelectedAcc1 = CorrAccounts1.Skip(1).First();
                    PayDocuments.Reload(m_SelectedAcc1);
                }
                return m_SelectedAcc1;
            }
            set
            {
                m_SelectedAcc1 = value;
                RaisePropertyChanged(() => SelectedAcc1);
            }
        }

        public decimal IndexSelectedAcc1
        {
            get { return m_IndexSelectedAcc1; }
            set
            {
                m_IndexSelectedAcc1 = value;
                RaisePropertyChanged(() => IndexSelectedAcc1);
            }
        }

        /// <summary>
        /// Target accounts for routing, highest Rating first; route() walks them in this order, so
        /// in auto mode the highest-rated account that fits receives each document.
        /// </summary>
        public IEnumerable<CorrespondentAccountWrapper> CorrAccounts2
        {
            get
            {
                if (m_CorrAccounts2 == null)
                {
                    m_CorrAccounts2 = CorrAccounts.OrderByDescending(o => o.Rating);
                }

                return m_CorrAccounts2;
            }
            set
            {
                m_CorrAccounts2 = value;
                RaisePropertyChanged(() => CorrAccounts2);
            }
        }

        public CorrespondentAccountWrapper SelectedAcc2
        {
            get
            {
                return m_SelectedAcc2;
            }
            set
            {
                m_SelectedAcc2 = value;
                RaisePropertyChanged(() => SelectedAcc2);
            }
        }

        /// <summary>
        /// Selected target row for hand routing; -1 blocks both saving and hand routing in
        /// backgroundWorker_DoWork.
        /// </summary>
        public decimal IndexSelectedAcc2
        {
            get { return m_IndexSelectedAcc2; }
            set
            {
                SaveButtonIsEnable = SaveButtonIsEnable;
                m_IndexSelectedAcc2 = value;
                RaisePropertyChanged(() => IndexSelectedAcc2);
            }
        }

        /// <summary>
        /// Each command getter builds a new RDelegateCommand on every read.
        /// </summary>
        public ICommand Routing
        {
            get
            {
                return new RDelegateCommand(() => routing());
            }
        }

        public ICommand SelectedItemAcc
        {
            get
            {
                return new RDelegateCommand(() => selectedItemAcc());
            }
        }

        public ICommand SelectedItemAcc2
        {
            get
            {
                return new RDelegateCommand(() => selectedItemAcc2());
            }
        }

        public ICommand BackRouting
        {
            get
            {
                return new RDelegateCommand(() => backRouting());
            }
        }

        public ICommand SelectedItemDoc
        {
            get
            {
                return new RDelegateCommand(() => selectedItemDoc());
            }
        }

        public ICommand CloseForm
        {
            get
            {
                return new RDelegateCommand(() => closeForm());
            }
        }

        public ICommand ViewCorrAccountCommand1
        {
            get
            {
                // The can-execute check blocks opening when no account is selected or the selected
                // account has ID 0.
                return new RDelegateCommand(() => viewCorrAccount(SelectedAcc1),
                    () => SelectedAcc1 != null && SelectedAcc1.ID != 0);
            }
        }

        public ICommand ViewCorrAccountCommand2
        {
            get
            {
                return new RDelegateCommand(() => viewCorrAccount(SelectedAcc2),
                    () => SelectedAcc2 != null && SelectedAcc2.ID != 0);
            }
        }

        public ICommand ViewPayDocumentCommand
        {
            get
            {
                return new RDelegateCommand(() => viewPayDocument());
            }
        }

        public ICommand AcceptPayDocumentCommand
        {
            get
            {
                // The can-execute rule is the same formula as SaveButtonIsEnable.
                return new RDelegateCommand(() => acceptPayDocument(),
                                            () => (IsCheckedAuto && IndexSelectedDocument > -1) ||
                                            (IsCheckedHand && IndexSelectedAcc2 > -1 && IndexSelectedDocument > -1));
            }
        }
        #endregion
        #region Методы продукта
        /// <summary>
        /// Opens typical operation 1826 for the given account, passing its ID as CorrAccountID, and
        /// shows a busy state until that operation terminates.
        /// </summary>
        private void viewCorrAccount(CorrespondentAccountWrapper korrAccount)
        {
            IsLongAction = true;
            RNamedNullableValueListBase p = new RNamedNullableValueList();
            p.Add(new RNamedNullableValue("CorrAccountID", new NumberWrapper(korrAccount.ID)));
            // viewCorrAccount_Terminated clears IsLongAction when the operation engine signals
            // termination.
            ExecuteTypicalOperation(1826, p, viewCorrAccount_Terminated);
        }

        private void viewCorrAccount_Terminated(IActivity sender)
        {
            IsLongAction = false;
        }

        /// <summary>
        /// Opens the selected document through a typical operation, passing its ID as SourceDocID.
        /// </summary>
        private void viewPayDocument()
        {
            IsLongAction = true;
            RNamedNullableValueListBase p = new RNamedNullableValueList();
            p.Add(new RNamedNullableValue("SourceDocID", new NumberWrapper(SelectedDocument.ID)));
            // Documents of type 754 use operation 21742; every other type uses 1629.
            ExecuteTypicalOperation((SelectedDocument.TypeID == 754 ? 21742 : 1629), p, viewPayDocument_Terminated);
        }

        private void viewPayDocument_Terminated(IActivity sender)
        {
            IsLongAction = false;
        }

        /// <summary>
        /// Accepting runs the same background routing as the Routing command.
        /// </summary>
        private void acceptPayDocument()
        {
            routing();
        }

        //Закрыть форму
        private void closeForm()
        {
            OnOkCommand();
        }

        /// <summary>
        /// Re-evaluates the save button after the document selection changes.
        /// </summary>
        private void selectedItemDoc()
        {
            SaveButtonIsEnable = SaveButtonIsEnable;
        }

        private void backRouting()
        {
            int count = PayDocuments.SelectedCollectionDocument.Count;
        }

        //Выбран корр счет источник
        private void selectedItemAcc()
        {
            // Reloads the document grid for the newly chosen source account, which may be one of
            // the two placeholders, then refreshes the save button.
            PayDocuments.Reload(SelectedAcc1);
            SaveButtonIsEnable = SaveButtonIsEnable;
        }

        //Выбран корр счет получатель
        private void selectedItemAcc2()
        {
            // A new target account only affects the hand-mode save rule, so only the button is
            // refreshed.
            SaveButtonIsEnable = SaveButtonIsEnable;
        }

        /// <summary>
        /// Runs routing off the calling thread; the work is in backgroundWorker_DoWork, and
        /// backgroundWorker_RunWorkerCompleted clears the busy flag.
        /// </summary>
        private void routing()
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            // Определяем метод, который будет работать в фоновом потоке
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            // Определяем метод, который вызывается по окончанию работы фоновового потока
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            backgroundWorker.WorkerSupportsCancellation = false;
            // Cancellation is disabled, so once started the worker runs to the end.
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Routes the selected documents, then reloads the account lists and restores both
        /// selections by ID.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            IsLongAction = true;
            // Auto mode offers every target account in rating order and checks balances; hand mode
            // offers only SelectedAcc2 and skips the balance check.
            if (IsCheckedAuto)
            {
                if (PayDocuments.SelectedCollectionDocument.Count > 0 && CorrAccounts2.Count() > 0)
                {
                    // Auto mode runs only when documents are selected and at least one target
                    // account exists.
                    route(CorrAccounts2, PayDocuments.SelectedCollectionDocument, true);
                }
            }
            else
            {
                // Hand routing needs both a selected target row and a selected document row, and
                // at least one selected document.
                if (IndexSelectedAcc2 > -1 && IndexSelectedDocument > -1 &&
                    PayDocuments.SelectedCollectionDocument.Count > 0)
                {
                    // Wraps the single chosen account in a collection so route() can treat both
                    // modes the same way.
                    CorrespondentAccountsWrapperCollection col = new CorrespondentAccountsWrapperCollection();
                    col.Add(SelectedAcc2);
                    route(col, PayDocuments.SelectedCollectionDocument, false);
                }
            }
            // Keeps the current selections because the reload below replaces the objects both
            // lists yield.
            CorrespondentAccountWrapper tmpAcc1 = SelectedAcc1;
            CorrespondentAccountWrapper tmpAcc2 = SelectedAcc2;
            // Reloading creates fresh account wrappers with recalculated data, so the old selected
            // instances would no longer be in the lists.
            ReloadCorrAccountsCollections();
            // Matches by ID; if nothing matches, SelectedAcc1 becomes null, and the Reload call
            // below makes its getter fall back to the "<Все>" entry.
            SelectedAcc1 = CorrAccounts1.FirstOrDefault(cur => cur.ID == tmpAcc1.ID);
            // The lambda tests tmpAcc2 for null, so with no previous target selection SelectedAcc2
            // simply becomes null.
            SelectedAcc2 = CorrAccounts2.FirstOrDefault(cur => tmpAcc2 != null && cur.ID == tmpAcc2.ID);
            PayDocuments.Reload(SelectedAcc1);
            SaveButtonIsEnable = SaveButtonIsEnable;
        }

        /// <summary>
        /// Rebuilds both list queries over freshly loaded accounts with the same shape the lazy
        /// getters produce, without raising change notifications.
        /// </summary>
        private void ReloadCorrAccountsCollections()
        {
            // Reloads the shared collection in place, so both queries below read the new contents.
            CorrAccounts.Load();

            CorrespondentAccountsWrapperCollection corrAccounts = new CorrespondentAccountsWrapperCollection();
            corrAccounts.Add(new CorrespondentAccountWrapper() { CorrespondentAcount = "<Нераспределенные>", New = true });
            corrAccounts.Add(new CorrespondentAccountWrapper() { CorrespondentAcount = "<Все>", New = true });
            m_CorrAccounts1 = corrAccounts.Union(CorrAccounts.OrderByDescending(o => o.Rating));

            m_CorrAccounts2 = CorrAccounts.OrderByDescending(o => o.Rating);
        }

        /// <summary>
        /// Clears the busy flag when the worker finishes; route() also clears it when it returns
        /// normally.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsLongAction = false;
        }

        /// <summary>
        /// Assigns each document to the first suitable account. The account needs a matching
        /// currency and, when isAuto is true, enough remaining balance. On success, route() saves
        /// the routing result, lowers that account's Rest and moves to the next document. On
        /// completion it refreshes the document lists and recalculates every account's Rest.
        /// </summary>
        private void route(IEnumerable<CorrespondentAccountWrapper> CorrAccountCollection, System.Collections.IList CollectionDocument, Boolean isAuto)
        {
            IsLongAction = true;
            // Each element of the list is cast to PayDocument; an element of another type throws
            // InvalidCastException.
            foreach (PayDocument Doc in CollectionDocument)
            {
                // The inner loop stops at the first account that routes the document; a document
                // that fits no account stays unrouted.
                foreach (CorrespondentAccountWrapper CorrAcc in CorrAccountCollection)
                {
                    // Example: a document in one currency skips every account whose Rest is in a
                    // different currency.
                    if (CorrAcc.Rest.Currency.ID == Doc.Sum.Currency.ID)
                    {
                        // Example in auto mode: with Rest 1000 and two documents of 600 and 500,
                        // the first goes to this account, leaving 400, and the second moves on to
                        // the next account.
                        if (CorrAcc.Rest.Amount >= Doc.Sum.Amount || !isAuto)
                        {
                            IRSaveProvider swiftSavePoint = null;
                            IRSaveProvider sp = null;
                            IRSaveProvider spTransacions = null;
                            try
                            {
                                //Если документ ЗПС, то меняем получателя и обновляем счет и БИК корреспондента в документе
                                if (Doc.TypeID == 10065)
                                {
                                    // Documents of type 10065 are handled by updating their SWIFT
                                    // payment and message inside one transaction, sp.
                                    sp = REnvironment.Current.SaveProviderPool.GetProvider();
                                    sp.BeginTransaction(ScriptState);
                                    // Rejects an account whose external number is 20 characters
                                    // and starts with 30101; the exception reaches the catch
                                    // below, which rolls back sp and shows the message.
                                    if (CorrAcc.ExternalAccountNumber.Substring(0, 5) == "30101" &&
                                        CorrAcc.ExternalAccountNumber.Length == 20)
                                    {
                                        throw new RGeneralException("Невозможна маршрутизация ЗПС с корреспондентского счета в ЦБ: " + CorrAcc.ExternalAccountNumber);
                                    }

                                    // The SWIFT operation is built from the document ID, and the
                                    // message is found through that operation's ID.
                                    RSWIFTOperation SWPayment = new RSWIFTOperation(Doc.ID);
                                    RSWIFTMessageMT message = RSWIFTMessageMT.GetSWIFTMessageBySourceDocument(SWPayment.ID);
                                    // The message may be changed only while its status is
                                    // NotProcessed or Processed; any other status aborts this
                                    // document.
                                    if (message.Status != SWIFTMTStatuses.NotProcessed && message.Status != SWIFTMTStatuses.Processed)
                                    {
                                        throw new RGeneralException("Сообщение, связанное с ЗПС уже отправлено. Замена корреспондентского счета невозможна");
                                    }

                                    // The operation is loaded before comparing banks, because the
                                    // comparison reads the recipient's bank.
                                    SWPayment.Load();
                                    // The correspondent's bank is the bank of the legal entity
                                    // that owns the agreement that owns this account. Payment and
                                    // message are rewritten only when it differs from the
                                    // recipient's bank.
                                    if (SWPayment.Recipient.Bank.SWIFT != ((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).Bank.SWIFT)
                                    {
                                        // отсылаем банку-получателю
                                        SWPayment.Payer.Bank.LoroAccount = CorrAcc.ExternalAccountNumber;
                                        // Copies the correspondent's external number, SWIFT code,
                                        // transliterated name and transliterated legal address
                                        // into the sender-correspondent fields.
                                        SWPayment.SenderCorrespondentAccount = CorrAcc.ExternalAccountNumber;
                                        SWPayment.SenderCorrespondentSWIFTCode = ((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).Bank.SWIFT;
                                        SWPayment.SenderCorrespondentName = (SWIFTTransliteration.Convert(((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).Bank.Name));
                                        SWPayment.SenderCorrespondentAddressString = SWIFTTransliteration.Convert(((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).Bank.BankJurAddress.ToString());
                                        // The application state is set to 8 in both branches
                                        // before saving.
                                        SWPayment.AppStateID = 8;
                                        SWPayment.Save(sp);

                                        // Option letter for field 53: D when the payer bank's loro
                                        // account is empty, B when the account is set but the
                                        // sender-correspondent SWIFT code is empty, otherwise A.
                                        string Opt = "A";
                                        if (String.IsNullOrEmpty(SWPayment.Payer.Bank.LoroAccount))
                                        {
                                            Opt = "D";
                                        }
                                        else if (!String.IsNullOrEmpty(SWPayment.Payer.Bank.LoroAccount) && String.IsNullOrEmpty(SWPayment.SenderCorrespondentSWIFTCode))
                                        {
                                            Opt = "B";
                                        }
                                        else
                                        {
                                            Opt = "A";
                                        }

                                        RSWIFTMessageField fSender;
                                        // A missing field 53 is created with the chosen option; an
                                        // existing one is overwritten with the account and the
                                        // SWIFT code.
                                        if (message.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "53") == null)
                                        {
                                            RCreateFieldByMessageAndOptionAdapter fAdapter = new RCreateFieldByMessageAndOptionAdapter(message.ID, ScriptState.PHID,
                                                                                ScriptState.OperationDocuments.Count > 0 ? ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).ID : (decimal?)null, ScriptState.OPID);
                                            fAdapter.CreateField("53", Opt, null, 0, sp);
                                        }
                                        else
                                        {
                                            fSender = message.FieldsCollection.FirstOrDefault(cur => cur.TypicalField.Code == "53");
                                            // Value format: a slash, the external account number,
                                            // a line break, then the correspondent bank's SWIFT
                                            // code.
                                            fSender.Value = "/" + CorrAcc.ExternalAccountNumber + "\n" + ((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).Bank.SWIFT;
                                            fSender.Save(sp);
                                        }

                                        // The message is validated after field 53 is in place, so
                                        // the checks see the updated sender data.
                                        RSWIFTMessageMT.checkSWIFTFieldsOnPhaseOnExistence(message, sp, ScriptState, "1111");
                                        RSWIFTMessageMT.checkSWIFTRules(message, sp, ScriptState);
                                        // The HEADER_RECIPIENT_BANK_SWIFT system field is created
                                        // or updated with the correspondent bank's SWIFT code.
                                        if (message.FieldsCollection.FirstOrDefault(cur => cur.TypicalFieldType == (decimal)RObjectStandardTypes.RSWIFTMessageSystemTypicalField && (cur.TypicalField as RSWIFTMessageSystemTypicalField).StringID == "HEADER_RECIPIENT_BANK_SWIFT") == null)
                                        {
                                            RSWIFTMessageField field = RSWIFTMessageField.CreateNewSWIFTMessageSystemField(string.Empty, "HEADER_RECIPIENT_BANK_SWIFT",
                                                ((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).Bank.SWIFT, "MT103", message.ID, ScriptState, (decimal)SWIFTSystemMessageFieldOLADirectionTypes.Header);
                                            field.Save(sp);
                                        }
                                        else
                                        {
                                            RSWIFTMessageField field = message.FieldsCollection.FirstOrDefault(cur => cur.TypicalFieldType == (decimal)RObjectStandardTypes.RSWIFTMessageSystemTypicalField && (cur.TypicalField as RSWIFTMessageSystemTypicalField).StringID == "HEADER_RECIPIENT_BANK_SWIFT");
                                            field.Value = ((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).Bank.SWIFT;
                                            field.Save(sp);
                                        }
                                    }
                                    else
                                    {
                                        // Same bank as the recipient: only the state and the
                                        // header field change, and the header gets the recipient
                                        // bank's SWIFT code.
                                        SWPayment.AppStateID = 8;
                                        SWPayment.Save(sp);
                                        RSWIFTMessageMT.checkSWIFTRules(message, sp, ScriptState);
                                        if (message.FieldsCollection.FirstOrDefault(cur => cur.TypicalFieldType == (decimal)RObjectStandardTypes.RSWIFTMessageSystemTypicalField && (cur.TypicalField as RSWIFTMessageSystemTypicalField).StringID == "HEADER_RECIPIENT_BANK_SWIFT") == null)
                                        {
                                            RSWIFTMessageField field = RSWIFTMessageField.CreateNewSWIFTMessageSystemField(string.Empty, "HEADER_RECIPIENT_BANK_SWIFT",
                                                SWPayment.Recipient.Bank.SWIFT, "MT103", message.ID, ScriptState, (decimal)SWIFTSystemMessageFieldOLADirectionTypes.Header);
                                            field.Save(sp);
                                        }
                                        else
                                        {
                                            RSWIFTMessageField field = message.FieldsCollection.FirstOrDefault(cur => cur.TypicalFieldType == (decimal)RObjectStandardTypes.RSWIFTMessageSystemTypicalField && (cur.TypicalField as RSWIFTMessageSystemTypicalField).StringID == "HEADER_RECIPIENT_BANK_SWIFT");
                                            field.Value = SWPayment.Recipient.Bank.SWIFT;
                                            field.Save(sp);
                                        }
                                    }

                                    // The account, field and header changes for this document are
                                    // committed together.
                                    sp.Commit();
                                }
                                else
                                {
                                    //Удаление предыдущего документа МО и родительских документов
                                    foreach (IObjectLink link in Doc.ObjectLinkCollection)
                                    {
                                        if (link.TypicalLink.ID == 203)//Маршрутизация
                                        {
                                            // Each link with typical link ID 203 gets its own
                                            // transaction, committed before the new routing is
                                            // written.
                                            swiftSavePoint = REnvironment.Current.SaveProviderPool.GetProvider();
                                            swiftSavePoint.BeginTransaction(ScriptState);
                                            try
                                            {
                                                // The linked member's type is not checked first. It
                                                // is deleted in turn as an electronic document, a
                                                // debit payment and an operation document, and each
                                                // attempt that throws is silently skipped.
                                                RUFEBMElectronicDocument linkDoc = new RUFEBMElectronicDocument(link.Member.ID, OperDate);
                                                linkDoc.Load();
                                                linkDoc.Deleted = true;
                                                linkDoc.Save(swiftSavePoint);
                                            }
                                            catch (Exception) { }

                                            try
                                            {
                                                RBaseRemittance LinkDoc = new RDebitPayment(link.Member.ID);
                                                LinkDoc.Load();
                                                LinkDoc.Deleted = true;
                                                LinkDoc.Save(swiftSavePoint);
                                            }
                                            catch (Exception) { }

                                            try
                                            {
                                                // Accounting transactions of the linked operation
                                                // document are removed before the document itself is
                                                // marked deleted.
                                                ROperationDocument LinkOpDoc = new ROperationDocument(link.Member.ID);
                                                LinkOpDoc.Load();
                                                RAccountingProcess.RemoveAccountingTransactions(swiftSavePoint, LinkOpDoc, ScriptState.PHID);
                                                LinkOpDoc.Deleted = true;
                                                LinkOpDoc.Save(swiftSavePoint);
                                            }
                                            catch (Exception) { }
                                            // The link is marked deleted even when all three
                                            // delete attempts failed.
                                            link.Deleted = true;
                                            link.Save(swiftSavePoint);
                                            swiftSavePoint.Commit();
                                        }
                                    }

                                    // Writing the new routing takes three separate commits; an
                                    // error in a later stage rolls back only the transaction still
                                    // active, so earlier stages stay saved.
                                    sp = REnvironment.Current.SaveProviderPool.GetProvider();
                                    sp.BeginTransaction(ScriptState);
                                    ROperationDocument OpDoc = new ROperationDocument(ScriptState.BankOperation);
                                    OpDoc.New = true;
                                    // Primary object fields are filled only when an actual account
                                    // with the document's sender account name exists; otherwise
                                    // they are left unset.
                                    decimal? SenderID = RAccount.GetAccountIDByName(Doc.SenderAccount, AccountState.Actual);
                                    if (SenderID != null)
                                    {
                                        RAccount SenderAcc = RBusinessObjectFactory.Current.GetObject(SenderID, typeof(RAccount)) as RAccount;
                                        OpDoc.PrimaryObjectID = SenderAcc.Owner.ID;
                                        OpDoc.PrimaryObjectBaseTypeID = ((RAccount)CorrAcc).Owner.TypeID;
                                        OpDoc.PrimaryObjectDivisionID = ((RAccount)CorrAcc).OwnerDepartment.ID;
                                    }

                                    // The chosen correspondent account becomes the secondary
                                    // object of the new operation document.
                                    OpDoc.SecondaryObjectID = CorrAcc.ID;
                                    OpDoc.SecondaryObjectBaseTypeID = CorrAcc.TypeID;
                                    OpDoc.SecondaryObjectDivisionID = ((RAccount)CorrAcc).OwnerDepartment.ID;
                                    OpDoc.TypicalOperationDocumentID = Doc.Type.ID;
                                    OpDoc.Save(sp);
                                    //Создание документа МО
                                    RDebitPayment debitPayment = new RDebitPayment(Doc.ID);
                                    debitPayment.Load();
                                    // The debit payment starts as a copy of the source document,
                                    // then is marked new and takes the operation document's ID, so
                                    // it is saved as a separate record.
                                    debitPayment.New = true;
                                    // Sharing the ID links the payment to the operation document
                                    // saved just above.
                                    debitPayment.ID = OpDoc.ID;
                                    debitPayment.Date = REnvironment.Current.OperDate;

                                    debitPayment.Payer.INN = ((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).INN;
                                    debitPayment.Payer.KPP = ((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).CodeOfRegistration;
                                    debitPayment.Payer.Denomination = ((((RAccount)CorrAcc).Owner as RBaseAgree).Owner as RLegal).JuridicalPersonName;
                                    debitPayment.DebitAccountNumber = CorrAcc.Name;
                                    debitPayment.Payer.Bank.Name = ((RAccount)CorrAcc).OwnerDepartment.Bank.Name;
                                    debitPayment.Payer.Bank.LoroAccount = ((RAccount)CorrAcc).OwnerDepartment.Bank.LoroAccount;
                                    debitPayment.Payer.Bank.BIK = ((RAccount)CorrAcc).OwnerDepartment.Bank.BIK;

                                    // Payer data comes from the account's owning legal entity and
                                    // from the bank of the account's owning department.
                                    debitPayment.Payer.AgreeID = ((RAccount)CorrAcc).OwnerId;

                                    // A new legal-payment part is attached with a single parameter
                                    // named "@1" and an empty value.
                                    debitPayment.LegalPayment = new RBaseProviderLegalPayment();
                                    debitPayment.LegalPayment.New = true;
                                    RProviderLegalPaymentParameter p = new RProviderLegalPaymentParameter(true);
                                    p.Name = "@1";
                                    p.Value = "";
                                    debitPayment.LegalPayment.Parameters.Add(p);

                                    debitPayment.Save(sp);
                                    sp.Commit();
                                    // Second stage: accounting transactions, the typical link 203
                                    // between the source document and the new payment, and the
                                    // electronic document.
                                    spTransacions = REnvironment.Current.SaveProviderPool.GetProvider();
                                    spTransacions.BeginTransaction(ScriptState);
                                    //Создание проводок
                                    RAccountingProcess.MakeAccountingTransactions(spTransacions, OpDoc, ScriptState.PHID, true);
                                    RTypicalLink typicalLink = new RTypicalLink(203);
                                    RTypicalLinkMember linkMember = typicalLink.MemberCollection.FindLinkMember(Doc.TypeID, debitPayment.TypeID, 322, 323) as RTypicalLinkMember;
                                    // linkMember is taken from FindLinkMember with the two
                                    // document types and the values 322 and 323.
                                    RObjectLink rLink = linkMember.GetLink(Doc, debitPayment) as RObjectLink;
                                    Doc.ObjectLinkCollection.Add(rLink);
                                    Doc.Save(spTransacions);

                                    //Создание электронного документа
                                    RUFEBMElectronicDocument electron = null;
                                    // The electronic document is created under the debit payment's
                                    // ID and for the form's OperDate.
                                    electron = new RUFEBMElectronicDocument(debitPayment.ID, OperDate);
                                    electron.PayDocumentTypeID = debitPayment.TypeID;
                                    electron.New = true;
                                    electron.Save(spTransacions);
                                    spTransacions.Commit();
                                    // Third stage fills the electronic document's ReisID and
                                    // NumberInReis; a failure is rolled back without a message,
                                    // while the earlier stages stay saved.
                                    IRSaveProvider reisProvider = REnvironment.Current.SaveProviderPool.GetProvider();
                                    reisProvider.BeginTransaction(ScriptState);
                                    try
                                    {
                                        GetReisAndNumberInReisAdapter execElectron = new GetReisAndNumberInReisAdapter(electron.ID);
                                        ((RBaseExecServiceAdapter)execElectron).Execute(reisProvider);
                                        electron.ReisID = execElectron.ReisID;
                                        electron.NumberInReis = execElectron.IDInReis;
                                        electron.New = false;
                                        electron.Save(reisProvider);
                                        reisProvider.Commit();
                                    }
                                    catch (Exception)
                                    {
                                        reisProvider.Rollback();
                                    }
                                }
                                // Reduces the in-memory Rest so the next documents in this call
                                // see the lower balance.
                                CorrAcc.Rest.Amount = CorrAcc.Rest.Amount - Doc.Sum.Amount;
                                // A routed document leaves the account loop; after an error the
                                // loop goes on, so auto mode tries the next account.
                                break;
                            }
                            catch (Exception obj)
                            {
                                // Rolls back only the transactions still open; stages already
                                // committed are not undone.
                                if (swiftSavePoint != null && swiftSavePoint.IsTransactionActive)
                                {
                                    swiftSavePoint.Rollback();
                                }
                                if (sp != null && sp.IsTransactionActive)
                                {
                                    sp.Rollback();
                                }
                                if (spTransacions != null && spTransacions.IsTransactionActive)
                                {
                                    spTransacions.Rollback();
                                }
                                // Wraps the failure in RGeneralException and shows its errors;
                                // processing of other documents continues.
                                RGeneralException errows = new RGeneralException("Ошибка сохранения платежных документов", obj);
                                ShowErrors(errows.ErrorCollection);
                            }
                        }
                        else
                        {
                            if (!isAuto)
                            {
                                RGeneralException errows = new RGeneralException("На счете недостаточно средств");
                                ShowErrors(errows.ErrorCollection);
                            }
                        }
                    }
                    else
                    {
                        // Currency mismatches are reported only in hand mode; auto mode skips the
                        // account silently.
                        if (!isAuto)
                        {
                            RGeneralException errows = new RGeneralException("Валюта счета не соответствует валюте документов");
                            ShowErrors(errows.ErrorCollection);
                        }
                    }
                }
            }

            // Clears both cached document lists before reading their counts back.
            PayDocuments.UndistributedDocuments = null;
            PayDocuments.DistributedDocuments = null;
            PayDocuments.CountDocument = PayDocuments.UndistributedDocuments.Count;
            PayDocuments.CountRoutingDocument = PayDocuments.DistributedDocuments.Count;
            // The total count is the sum of undistributed and routed documents.
            PayDocuments.CountAllDocument = PayDocuments.CountDocument + PayDocuments.CountRoutingDocument;

            // Example: active rest 1000 and distributed documents of 300 and 200 give Rest 500,
            // the value auto routing compares against next time.
            foreach (CorrespondentAccountWrapper cpw in CorrAccounts)
            {
                RGetDistributedDocumentsService serv = new RGetDistributedDocumentsService(cpw.ID);
                cpw.PayDocuments.Adapter = serv;
                cpw.PayDocuments.Load();
                // Rest is rebuilt from the active account rest each time, so the in-memory
                // reductions made above are replaced.
                cpw.Rest = ((RAccount)cpw).AccountRest(AccountRestTypes.Active);
                foreach (PayDocument pd in cpw.PayDocuments)
                {
                    cpw.Rest.Amount = cpw.Rest.Amount - pd.Sum.Amount;
                }
            }

            // The grid is reloaded for the current source account after all balances are
            // recalculated.
            PayDocuments.Reload(SelectedAcc1);
            IsLongAction = false;
        }

        /// <summary>
        /// Starts a typical operation through the operation engine and calls handlerTerminate when
        /// the engine reports termination.
        /// </summary>
        private void ExecuteTypicalOperation(decimal operationID, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
            // The decimal ID is cast to long for the lookup; if no operation is found, nothing
            // starts and the handler is never called.
            ITypicalOperation operation = RTypicalOperation.GetOperation((long)operationID);
            if (operation != null)
            {
                // A null or empty parameter list is replaced with a new empty list.
                RNamedNullableValueListBase operationParam = (operationParameters != null && operationParameters.Count > 0) ?
                operationParameters : new RNamedNullableValueList();


                // класс для перехвата терминэйта - скрипта
                IOperationEngineActivity operationEngine;
                // The engine is resolved from the service locator on each call, and the handler is
                // subscribed before Start.
                operationEngine = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();

                // добавление обработчика на терминэйт
                operationEngine.Terminated += handlerTerminate.Invoke;

                // The call returns once the operation starts; the terminate handler does the
                // cleanup.
                operationEngine.Start(operation, operationParam);
            }
        }
        #endregion
    }
}
