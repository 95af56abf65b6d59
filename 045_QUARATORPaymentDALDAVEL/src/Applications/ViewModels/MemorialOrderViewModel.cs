/*
 * Drives the edit form for a memorial order. It builds or loads an RMemorialOrder and exposes its
 * accounts, names, amounts and three document flags to binding. Each setter writes into the
 * current item, reruns that field's check method and raises change notifications. Setting either
 * amount first recomputes the national-currency equivalent and then derives the opposite amount
 * from it. Saving writes the order, its operation document and the adapter's accounting documents
 * through one shared provider transaction. Account pickers and printing start typical operations
 * on the operation engine, whose Terminated callbacks feed the results back.
 */
using System;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// From the phase view model base it uses Activity, ScriptState, Title, ErrorCollection,
    /// AddError and RemoveError, ShowErrors, GetTemporaryErrors, OnValidate and CloseCommand.
    /// </summary>
    internal class MemorialOrderViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The launching activity, cast once so that the constructor and makeOperationDocument can
        /// read its document IDs, flag defaults and SEID. The cast throws InvalidCastException if
        /// the activity is of another type.
        /// </summary>
        private MemorialOrderActivity objActivity;

        /// <summary>
        /// Save provider taken from the environment's shared pool. The order's Save, the operation
        /// document's Save and every Begin, Commit and Rollback in saveForm go through this one
        /// provider.
        /// </summary>
        private IRSaveProvider m_provider;

        /// <summary>
        /// The memorial order under edit. The new-document branch of the constructor creates it,
        /// the edit branch loads it, and nearly every property reads it.
        /// </summary>
        private RMemorialOrder objCurrentItem;
        /// <summary>
        /// Copied from the activity once, at construction. View mode blocks saving and turns
        /// IsEditableMode off.
        /// </summary>
        private WorkModeType m_WorkMode;

        /// <summary>
        /// Holds the national-currency equivalent behind NationalAmount. calcNationalAmount writes
        /// it and calcSecondSum reads it, so it must be current before the second sum is computed.
        /// </summary>
        private ISum objNationalAmount;

        /// <summary>
        /// Rate lookup bound to the order's ValueDate at construction. The calc methods set
        /// CurrencyID, call Execute and then read Course.
        /// </summary>
        private RGetNationalAmountAdapter getCourseAdapter;

        // флаги для проверки правильности открытых счетов
        private bool m_bIsCorrectDebit = false;
        /// <summary>
        /// Each flag is true only when the last account resolved for that side is in the Opened
        /// state. The account-number checks turn a false flag into a validation error.
        /// </summary>
        private bool m_bIsCorrectCredit = false;

        /// <summary>
        /// Можно ли установить состояние флагов
        /// </summary>
        private bool m_bIsFlagsEditable;

        /// <summary>
        /// Флаг документа
        /// </summary>
        private string m_sDocumentFlag = "00000";

        /// <summary>
        /// Нажата кнопка ОК
        /// </summary>
        private bool m_bOkPressed = false;

        /// <summary>
        /// Adapter run at the end of makeOperationDocument. Its SEID, DFLG, DCID, FHTP and FDID
        /// inputs, plus DCFC when printing, are filled just before Execute.
        /// </summary>
        private MakeUchDocForMemorialDocument makeUchDocAdapter;

        /// <summary>
        /// Идентификатор учетного документа
        /// </summary>
        private decimal m_nUchDocID;

        /// <summary>
        /// ФХТП
        /// </summary>
        private decimal m_nFHTP = 3;


        /// <summary>
        /// Construction order matters. The provider and work mode are set first, CurrentItem is
        /// created or loaded next, and only then are properties self-assigned. Every setter reads
        /// CurrentItem and would throw on a null item.
        /// </summary>
        public MemorialOrderViewModel(IActivity activity)
            : base(activity)
        {
            objActivity = (MemorialOrderActivity)base.Activity;

            // Starts from five zeros so the flag getters have characters to read. The new branch
            // replaces this with DefaultFlagsValue and the edit branch with the stored flags.
            m_sDocumentFlag = "00000";

            //Сохранение производим в разделяемой транзакции
            m_provider = REnvironment.Current.SaveProviderPool.GetProvider();

            m_WorkMode = objActivity.WorkMode;
            objNationalAmount = new RSum();

            // A null document ID, a zero document ID or New mode each take the new-document
            // branch. For example, Edit mode with ID 0 still builds a fresh order.
            if (objActivity.OperationDocumentID == null ||
                objActivity.OperationDocumentID == 0 ||
                m_WorkMode == WorkModeType.New)
            {
                #region Новый документ
                // Without an explicit TypicalDoc the default memorial type ID is used. That type's
                // ObjectTypeID then decides which concrete type CreateObject builds.
                decimal typicalDocId = (objActivity.TypicalDoc != null ? objActivity.TypicalDoc.Value : RTypicalMemorialOrder.DefaultMemorialTypeID);

                RTypicalMemorialOrder typicalMemorialOrder = (RTypicalMemorialOrder)RBusinessObjectFactory.Current.GetObject(typicalDocId, typeof(RTypicalMemorialOrder));

                typicalMemorialOrder.Load();

                this.objCurrentItem = (RMemorialOrder)RBusinessObjectFactory.Current.CreateObject(typicalMemorialOrder.ObjectTypeID);

                // Assignment and number come from the typical order's templates, interpreted for
                // the operation date with an empty dictionary.
                this.objCurrentItem.Assigment = typicalMemorialOrder.AssigmentTemplate.Interpret(REnvironment.Current.OperDate, new System.Collections.Generic.Dictionary<string, string>()).Value;
                this.objCurrentItem.Number = typicalMemorialOrder.NumberTemplate.Interpret(REnvironment.Current.OperDate, new System.Collections.Generic.Dictionary<string, string>()).Value;
                this.objCurrentItem.New = true;

                // CreateDate records the local clock, while ValueDate takes the operation date.
                // ValueDate also fixes the date of the rate adapter built next.
                this.objCurrentItem.CreateDate = DateTime.Now;
                this.objCurrentItem.ValueDate = REnvironment.Current.OperDate;

                this.getCourseAdapter = new RGetNationalAmountAdapter(this.objCurrentItem.ValueDate);

                this.objCurrentItem.User = REnvironment.Current.User;
                this.objCurrentItem.Bank = REnvironment.Current.SettlementBank;
                this.objCurrentItem.Department = REnvironment.Current.Department;
                this.objCurrentItem.TypicalMemorialOrder = typicalMemorialOrder;
                // Flags for a new document come from the activity. The flag getters need a string
                // of at least three characters, or Substring throws.
                m_sDocumentFlag = objActivity.DefaultFlagsValue;

                this.Title = "Новый документ: " + this.objCurrentItem.TypicalMemorialOrder.Name;

                // When a source transaction is given, the order mirrors it: the original credit
                // account and sum become the debit side, and vice versa.
                if (objActivity.FDIDValue != null && objActivity.FDIDValue > 0)
                {
                    //платежка, для которой формируется сторно или исправительная запись
                    RAccountingTransaction fd = (RAccountingTransaction)RBusinessObjectFactory.Current.GetObject(objActivity.FDIDValue, typeof(RAccountingTransaction));
                    fd.Load();

                    this.objCurrentItem.Debit = (RAccount)fd.CreditAccount;
                    this.objCurrentItem.Credit = (RAccount)fd.DebitAccount;
                    // Self-assignment runs the setters. Each looks the account up again by its
                    // name, sets the correctness flag, copies the account comment into the name
                    // and records any validation error.
                    this.DebitAccountNumber = this.DebitAccountNumber;
                    this.CreditAccountNumber = this.CreditAccountNumber;

                    this.objCurrentItem.DebitSum = fd.CreditSum;
                    this.objCurrentItem.CreditSum = fd.DebitSum;
                    // DebitAmount recomputes the national amount and the credit sum, then
                    // CreditAmount does the same in the other direction. The debit sum therefore
                    // ends up derived from the credit sum; with equal currencies both stay equal.
                    this.DebitAmount = this.DebitAmount;
                    this.CreditAmount = this.CreditAmount;

                    // The assignment text is rebuilt only when a corrected document type is
                    // supplied. Otherwise the template text set above stays.
                    if (objActivity.CorrectedFHTPValue != null && objActivity.CorrectedFHTPValue > 0)
                    {
                        //КлассификаторВыборДокументовОпераций
                        RTypicalOperationDocument correctDoc = (RTypicalOperationDocument)RBusinessObjectFactory.Current.GetObject(objActivity.CorrectedFHTPValue.Value, typeof(RTypicalOperationDocument));
                        // Type 793 gets the СТОРНО prefix and also appends the source
                        // transaction's own assignment. Any other type gets only the document
                        // reference.
                        if (typicalMemorialOrder.ObjectTypeID == 793)
                        {
                            //Сторно
                            this.Assigment = "СТОРНО " + correctDoc.Name + " №" + fd.Number + " от " + fd.OperDate.ToShortDateString() + ". " + fd.Assignment;
                        }
                        else
                        {
                            this.Assigment = "По документу " + correctDoc.Name + " №" + fd.Number + " от " + fd.OperDate.ToShortDateString();
                        }
                    }

                    // Links the order to the source transaction, so the relation is saved with it.
                    this.objCurrentItem.FinDocument = fd;
                }
                else
                {
                    // A missing client account ID becomes 0. If the loaded account's ID is 0, the
                    // debit number setter reruns on the empty number, which only records the
                    // missing-account error.
                    decimal accountID = objActivity.ClientAccountID.GetValueOrDefault(0);
                    RAccount account = (RAccount)RBusinessObjectFactory.Current.GetObject(accountID, typeof(RAccount));
                    if (account.ID != 0)
                    {
                        this.DebitAccountNumber = account.Name;
                    }
                    else
                    {
                        this.DebitAccountNumber = this.DebitAccountNumber;
                    }

                    // The remaining self-assignments run each setter's check, so the form opens
                    // with every empty or invalid field already flagged. The name setters call
                    // Trim, so a null name in the item throws here.
                    this.DebitName = this.DebitName;
                    this.CreditAccountNumber = this.CreditAccountNumber;
                    this.CreditName = this.CreditName;
                    this.Assigment = this.Assigment;

                    this.DebitAmount = this.DebitAmount;
                    this.CreditAmount = this.CreditAmount;
                }

                #endregion
            }
            else
            {
                #region Редактирование существующего документа

                // The edit branch loads the stored order by its ID and does not rerun the account
                // setters. m_bIsCorrectDebit and m_bIsCorrectCredit keep their false defaults
                // until an account is set.
                this.objCurrentItem = (RMemorialOrder)RBusinessObjectFactory.Current.GetObject(objActivity.OperationDocumentID, typeof(RMemorialOrder));
                this.objCurrentItem.Load();

                this.getCourseAdapter = new RGetNationalAmountAdapter(this.objCurrentItem.ValueDate);

                // Reruns the amount setters to fill the national amount. Because CreditAmount runs
                // last, the debit sum is recalculated from the stored credit sum.
                this.DebitAmount = DebitAmount;
                this.CreditAmount = CreditAmount;

                this.Title = this.objCurrentItem.TypicalMemorialOrder.Name + " (" + this.objCurrentItem.ID.ToString() + ")";

                // With an SEID, the first accounting transaction of that operation document
                // supplies the stored flags and the ID later passed as FDID. If none is found,
                // FDID stays 0 and the flags stay at five zeros.
                if (objActivity.SEID != null && objActivity.SEID > 0)
                {
                    RAccountingTransactionCollection ud = new RAccountingTransactionCollection();
                    ud.OperationDocumentID = objActivity.SEID.Value;
                    ud.Load();

                    if (ud.Count > 0)
                    {
                        m_sDocumentFlag = ud[0].Flags;
                        m_nUchDocID = ud[0].ID;
                    }
                    else
                    {
                        m_nUchDocID = 0;
                    }
                }
                #endregion
            }

            m_bOkPressed = false;
            // Flags are editable only for a positive EditFlagsValue. IsFlagsEditable also hides
            // them in View mode.
            m_bIsFlagsEditable = objActivity.EditFlagsValue > 0 ? true : false;

            // FHTP falls back to 3 when the activity gives none. The value goes to the adapter's
            // FHTP input.
            if (objActivity.FHTPValue != null)
            {
                m_nFHTP = objActivity.FHTPValue.Value;
            }
            else
            {
                m_nFHTP = 3;
            }

            this.makeUchDocAdapter = new MakeUchDocForMemorialDocument();

            // Empties the base ErrorCollection once construction is done. OnCloseCommand later
            // adds USER_CANCEL to this same collection.
            base.ErrorCollection.Clear();
        }

        /// <summary>
        /// Текущий документ
        /// </summary>
        public RMemorialOrder CurrentItem
        {
            get { return this.objCurrentItem; }
        }

        /// <summary>
        /// Доступен ли документ для редактирования
        /// </summary>
        public bool IsEditableMode
        {
            // True in every mode except View. The trailing && true does not change the result.
            get { return (m_WorkMode != WorkModeType.View) && true; }
        }

        /// <summary>
        /// Доступности для редактирования разрешено, кроме мемориального ордера сторно
        /// </summary>
        public bool IsEditableNotSTORNO
        {
            // Also false for type 793, the same type that the constructor gives the СТОРНО text.
            get { return (this.IsEditableMode && (this.CurrentItem.TypicalMemorialOrder.ObjectTypeID != 793)); }
        }

        #region Field IsUploadBS

        /// <summary>
        /// Выгружать в БС
        /// 1-й флаг
        /// </summary>
        public bool IsUploadBS
        {
            // The flag string is positional: character 0 drives IsUploadBS, 1 drives
            // IsConsolidated and 2 drives IsPrint. The whole string, including any later
            // characters, is passed on as DFLG.
            get { return m_sDocumentFlag.Substring(0, 1) == "1"; }
            // Rebuilds the string around the changed position; for example, "00000" set to true
            // gives "10000". No change notification is raised here.
            set { m_sDocumentFlag = ((value == true) ? "1" : "0") + m_sDocumentFlag.Substring(1); }
        }
        #endregion Field IsUploadBS

        #region Field IsConsolidated

        /// <summary>
        /// Консолидировать проводки
        /// 2-й флаг
        /// </summary>
        public bool IsConsolidated
        {
            get { return m_sDocumentFlag.Substring(1, 1) == "1"; }
            // Keeps the first character and everything after the second. For example, "10000" set
            // to true gives "11000".
            set { m_sDocumentFlag = m_sDocumentFlag.Substring(0, 1) + ((value == true) ? "1" : "0") + m_sDocumentFlag.Substring(2); }
        }
        #endregion Field IsConsolidated

        #region Field IsPrint

        /// <summary>
        /// Вывести на печать
        /// 3-й флаг
        /// </summary>
        public bool IsPrint
        {
            get { return m_sDocumentFlag.Substring(2, 1) == "1"; }
            // Replaces the third character. For example, "11000" set to true gives "11100", and
            // makeOperationDocument then also passes the print form.
            set { m_sDocumentFlag = m_sDocumentFlag.Substring(0, 2) + ((value == true) ? "1" : "0") + m_sDocumentFlag.Substring(3); }
        }
        #endregion Field IsPrint

        #region Field NationalAmount

        /// <summary>
        /// Эквивалент суммы в нац. валюте
        /// </summary>
        public decimal? NationalAmount
        {
            // Reads and writes the shared RSum. Null propagates, so a null amount gives a null
            // equivalent.
            get { return objNationalAmount.Amount; }
            set
            {
                objNationalAmount.Amount = value;
                this.RaisePropertyChanged(() => NationalAmount);
            }
        }
        #endregion Field NationalAmount

        #region Field DebitName

        /// <summary>
        /// Наименование счета по дебету
        /// </summary>
        public string DebitName
        {
            get { return this.CurrentItem.DebitAccountName; }
            set
            {
                // Trims before storing, so a name made only of spaces is stored empty and fails
                // checkDebitName. A null value throws here.
                this.CurrentItem.DebitAccountName = value.Trim();
                checkDebitName();
                this.RaisePropertyChanged(() => DebitName);
            }
        }

        #endregion Field DebitName

        #region Field CreditName

        public string CreditName
        {
            get { return this.CurrentItem.CreditAccountName; }
            set
            {
                this.CurrentItem.CreditAccountName = value.Trim();
                checkCreditName();
                this.RaisePropertyChanged(() => CreditName);
            }
        }
        #endregion Field CreditName

        #region Field DebitAccountNumber

        public string DebitAccountNumber
        {
            get
            {
                if (this.CurrentItem.Debit != null)
                    return this.CurrentItem.Debit.Name;
                else
                    return string.Empty;
            }
            set
            {
                // An empty or null number skips the lookup and keeps the previous account and
                // flag, so only the check below runs.
                if (value != null && value.Length > 0)
                {
                    // Looks among opened accounts only. A null result marks the debit side invalid
                    // and leaves the old account in place.
                    RAccount acc = GetAccountByNumber(value);
                    if (acc != null)
                    {
                        m_bIsCorrectDebit = acc.ApplicationState == AccountState.Opened;
                        this.CurrentItem.Debit = acc;
                        this.DebitName = acc.Comment;
                    }
                    else
                    {
                        m_bIsCorrectDebit = false;
                    }

                }

                // Runs for every value, so an unknown number records the error even though the
                // displayed number still shows the old account.
                checkDebitAccountNumber();

                this.RaisePropertyChanged(() => DebitAccountNumber);
                this.RaisePropertyChanged(() => DebitName);
            }
        }
        #endregion Field DebitAccountNumber

        #region Field CreditAccountNumber

        public string CreditAccountNumber
        {
            get
            {
                if (this.CurrentItem.Credit != null)
                    return this.CurrentItem.Credit.Name;
                else
                    return string.Empty;

            }
            set
            {
                if (value != null && value.Length > 0)
                {
                    RAccount acc = GetAccountByNumber(value);
                    if (acc != null)
                    {
                        m_bIsCorrectCredit = acc.ApplicationState == AccountState.Opened;
                        // The credit side sets the name before the account, unlike the debit side.
                        // The order has no effect, since neither setter reads the other's field.
                        this.CreditName = acc.Comment;
                        this.CurrentItem.Credit = acc;
                    }
                    else
                    {
                        m_bIsCorrectCredit = false;
                    }

                }

                checkCreditAccountNumber();

                this.RaisePropertyChanged(() => CreditAccountNumber);
                this.RaisePropertyChanged(() => CreditName);
            }
        }
        #endregion Field CreditAccountNumber

        #region Field Assigment

        /// <summary>
        /// Назначение платежа
        /// </summary>
        public string Assigment
        {
            get { return this.CurrentItem.Assigment; }
            set
            {
                // Stored as given, without the trimming the account names get. A null value then
                // throws in checkAssigment on Length.
                this.CurrentItem.Assigment = value;
                checkAssigment();
                this.RaisePropertyChanged(() => Assigment);
            }
        }
        #endregion Field Assigment

        #region Field DebitSum

        /// <summary>
        /// Сумма по дебету
        /// </summary>
        public decimal? DebitAmount
        {
            // Reads the Amount of the order's DebitSum, which carries its own currency for the
            // conversions below.
            get { return this.CurrentItem.DebitSum.Amount; }
            set
            {
                this.CurrentItem.DebitSum.Amount = value;
                // Order matters here. The national amount is computed from this sum before
                // calcSecondSum reads it to derive the credit amount, and the credit check runs
                // only after the credit sum has changed.
                checkDebitSumma();

                // пересчет национальной суммы
                calcNationalAmount(this.CurrentItem.DebitSum);

                // пересчет суммы по кредиту
                calcSecondSum(this.CurrentItem.DebitSum, this.CurrentItem.CreditSum);
                checkCreditSumma();

                this.RaisePropertyChanged(() => DebitAmount);
                this.RaisePropertyChanged(() => CreditAmount);
            }
        }

        #endregion Field DebitSum

        #region Field CreditSum

        /// <summary>
        /// Сумма по кредиту
        /// </summary>
        public decimal? CreditAmount
        {
            get { return this.CurrentItem.CreditSum.Amount; }
            set
            {
                // Mirror of DebitAmount: the credit sum drives the national amount, and the debit
                // sum is derived from it.
                this.CurrentItem.CreditSum.Amount = value;
                checkCreditSumma();

                // пересчет национальной суммы
                calcNationalAmount(this.CurrentItem.CreditSum);

                // пересчет суммы по дебету
                calcSecondSum(this.CurrentItem.CreditSum, this.CurrentItem.DebitSum);
                checkDebitSumma();

                this.RaisePropertyChanged(() => CreditAmount);
                this.RaisePropertyChanged(() => DebitAmount);
            }
        }

        #endregion Field CreditSum

        #region Field IsFlagsEditable

        public bool IsFlagsEditable
        {
            // In View mode flags are never editable, whatever the stored field holds.
            get { return IsEditableMode ? m_bIsFlagsEditable : false; }
            set
            {
                m_bIsFlagsEditable = value;
                this.RaisePropertyChanged(() => IsFlagsEditable);
            }
        }

        #endregion Field IsFlagsEditable

        #region Field СloseFormCommand

        /// <summary>
        /// Кнопка Закрыть.
        /// </summary>
        /// <returns>Команда.</returns>
        public ICommand СloseFormCommand
        {
            get
            {
                // Each read of a command property returns a new RDelegateCommand.
                return new RDelegateCommand(() =>
                {
                    closeForm();
                });
            }
        }
        #endregion Field СloseFormCommand

        #region Field SaveFormCommand

        /// <summary>
        /// Кнопка ОК.
        /// </summary>
        /// <returns>Команда.</returns>
        public ICommand SaveFormCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    saveForm();
                });
            }
        }
        #endregion Field SaveFormCommand

        #region Field PrintCommand

        /// <summary>
        /// Кнопка вывести на печать.
        /// </summary>
        /// <returns>Команда.</returns>
        public ICommand PrintCommand
        {
            get
            {
                // Printing is enabled only once the order has an ID above zero, as PrintIsEnabled
                // checks. The preview command passes no such check.
                return new RDelegateCommand(PrintDoc,
                    PrintIsEnabled);
            }
        }

        public bool PrintIsEnabled()
        {
            return CurrentItem.ID > 0;
        }

        #endregion Field PrintCommand

        #region Field PreviewPrintCommand

        /// <summary>
        /// Кнопка предварительный просмотр.
        /// </summary>
        /// <returns>Команда.</returns>
        public ICommand PreviewPrintCommand
        {
            get
            {
                // Preview uses the same report path, with "Screen" as the report directory.
                return new RDelegateCommand(() =>
                {
                    PrintDoc("Screen");
                });
            }
        }
        #endregion Field PreviewPrintCommand

        #region Field SelectDebitCommand

        /// <summary>
        /// Команда выбора счета по дебету.
        /// </summary>
        /// <returns>Команда.</returns>
        public ICommand SelectDebitCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    selectDebit();
                });
            }
        }
        #endregion Field SelectDebitCommand

        #region Field SelectCreditCommand

        /// <summary>
        /// Команда выбора счета по кредиту.
        /// </summary>
        /// <returns>Команда.</returns>
        public ICommand SelectCreditCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    selectCredit();
                });
            }
        }
        #endregion Field SelectCreditCommand

        #region Methods

        /// <summary>
        /// Закрытие формы.
        /// </summary>
        private void closeForm()
        {
            this.OnCloseCommand();
        }

        /// <summary>
        /// Runs the base close first, then records USER_CANCEL when no save has succeeded. saveForm
        /// sets m_bOkPressed true only after a commit.
        /// </summary>
        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();

            if (!m_bOkPressed)
            {
                ErrorCollection.Add(new RError("USER_CANCEL"));
                return;
            }
        }

        /// <summary>
        /// Сохранение формы.
        /// </summary>
        private void saveForm()
        {
            // View mode never saves.
            if (m_WorkMode == WorkModeType.View)
                return;

            // Validation fills the temporary errors. Any entry stops the save before a transaction
            // starts, so nothing is written.
            this.OnValidate();
            IErrorCollection errCol = this.GetTemporaryErrors;

            if (errCol.Count > 0)
            {
                this.ShowErrors(GetTemporaryErrors);
                return;
            }

            try
            {
                // The order, its operation document and the adapter run share one transaction,
                // begun with the script state.
                this.m_provider.BeginTransaction(base.ScriptState);

                this.CurrentItem.Save(this.m_provider);

                // Runs after Save, because it reads CurrentItem.ID for ResultID, the operation
                // document and DCID.
                makeOperationDocument();

                this.m_provider.Commit();
                // Set before CloseCommand runs. OnCloseCommand reads this flag to decide whether
                // to add USER_CANCEL.
                m_bOkPressed = true;
                base.CloseCommand.Execute(null);
            }
            catch (RGeneralException gex)
            {
                // A business exception is shown first. When ShowErrors returns true, the
                // transaction is kept and the operation documents are built and committed without
                // running Save again. When it returns false, everything is rolled back.
                if (base.ShowErrors(gex.ErrorCollection))
                {
                    try
                    {
                        makeOperationDocument();
                        this.m_provider.Commit();
                    }
                    catch (Exception innerEx)
                    {
                        // Any failure on the retry rolls back the transaction and leaves the form
                        // open. A non-business exception is first wrapped in RGeneralException to
                        // get an error collection.
                        this.m_provider.Rollback();
                        RGeneralException innerGex = innerEx as RGeneralException ?? new RGeneralException(string.Empty, innerEx);
                        base.ShowErrors(innerGex.ErrorCollection);
                        return;
                    }
                    m_bOkPressed = true;
                    base.CloseCommand.Execute(null);
                }
                else
                {
                    this.m_provider.Rollback();
                    return;
                }
            }
            catch (Exception ex)
            {
                // Other exceptions roll back and are wrapped, so they show through the same error
                // display.
                this.m_provider.Rollback();

                RGeneralException gex = new RGeneralException(string.Empty, ex);
                base.ShowErrors(gex.ErrorCollection);
            }
        }

        /// <summary>
        /// Формирование или изменение операции и учетных документов.
        /// </summary>
        private void makeOperationDocument()
        {
            // Starts from the activity's SEID and publishes the order ID as the activity result.
            // The SEID is replaced below only when the script state has no operation document yet.
            decimal? seid = objActivity.SEID;
            (base.Activity as MemorialOrderActivity).ResultID.Value = this.CurrentItem.ID;

            // With no operation document yet, one is created for the current bank operation. It
            // points at this order by type, ID and department and is saved through the same
            // provider.
            if (objActivity.ScriptState.OperDocCount == 0)
            {
                IBankOperation bankOperation = this.ScriptState.BankOperation;
                ROperationDocument opDoc = new ROperationDocument(bankOperation);
                opDoc.New = true;
                opDoc.PrimaryObjectBaseTypeID = this.CurrentItem.TypeID;
                opDoc.PrimaryObjectID = this.CurrentItem.ID;
                opDoc.PrimaryObjectDivisionID = this.CurrentItem.Department.ID;
                m_provider.ErrorCollection.Clear();
                opDoc.Save(m_provider);

                // The new document's ID becomes the SEID for the adapter.
                seid = opDoc.ID;
            }

            // seid.Value throws InvalidOperationException when the activity gave no SEID and an
            // operation document already exists, since the branch above did not run.
            makeUchDocAdapter.SEID = seid.Value;
            makeUchDocAdapter.DFLG = m_sDocumentFlag;
            makeUchDocAdapter.DCID = this.CurrentItem.ID;
            makeUchDocAdapter.FHTP = m_nFHTP;
            // FDID is the stored accounting document ID from the edit branch. It is 0 for a new
            // order or when none was found.
            makeUchDocAdapter.FDID = m_nUchDocID;

            // The print form is passed only when the third flag is set.
            if (this.IsPrint)
                makeUchDocAdapter.DCFC = this.CurrentItem.TypicalMemorialOrder.PrintForm;

            makeUchDocAdapter.Execute();
        }

        /// <summary>
        /// Формирование печатного представления документа
        /// </summary>
        private void PrintDoc()
        {
            PrintDoc("Print");
        }

        private void PrintDoc(string reportDir)
        {
            try
            {
                RNamedNullableValueListBase operationParameters = new RNamedNullableValueList();
                RNamedNullableValue nnv;

                // The report name comes from the default expression of the order type's
                // MemorialOrderForm attribute. Without that attribute no report runs and a message
                // box is shown.
                IAttribute docForm = this.CurrentItem.MetadataObject.Attributes.FindBySystemName(AttributeSystemName.MemorialOrderForm);

                if (docForm != null)
                {
                    nnv = new RNamedNullableValue("ReportName", new StringWrapper(docForm.DefaultValueExpression));
                    operationParameters.Add(nnv);
                    nnv = new RNamedNullableValue("CloseMasterWindowIfOk", new StringWrapper("1"));
                    operationParameters.Add(nnv);
                    nnv = new RNamedNullableValue("ReportDir", new StringWrapper(reportDir));
                    operationParameters.Add(nnv);
                    nnv = new RNamedNullableValue("ShowFilter", new StringWrapper("2"));
                    operationParameters.Add(nnv);
                    // Passes the bank operation ID as a semicolon-terminated pair; for example, ID
                    // 42 gives "Операция=42;".
                    nnv = new RNamedNullableValue("ParametersString", new StringWrapper("Операция=" + this.ScriptState.BankOperation.ID + ";"));
                    operationParameters.Add(nnv);

                    // The report runs through the operation engine, and its Terminated handler
                    // does nothing.
                    ExecuteTypicalOperation(TypicalOperationSystemName.RunReport, operationParameters, voidTerminated);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Атрибут \"DocumentForm\" не найден, заведите атрибут и попробуйте снова", "Ошибка", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            catch (RGeneralException gex)
            {
                base.ShowErrors(gex.ErrorCollection);
            }
            catch (Exception ex)
            {
                RGeneralException gex = new RGeneralException(string.Empty, ex);
                base.ShowErrors(gex.ErrorCollection);
            }
        }

        /// <summary>
        /// Выполнение типовой операции
        /// </summary>
        /// <param name="operationCode">код операции</param>
        /// <param name="operationParameters">список параметров</param>
        /// <param name="handlerTerminate">метод - обработчик события Terminate</param>
        private void ExecuteTypicalOperation(decimal operationCode, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
            // The decimal code is cast to Int64 before the lookup, which cuts off any fractional
            // part; for example, 12.9 becomes 12.
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation((Int64)operationCode);
            ExecuteTypicalOperation(typicalOperation, operationParameters, handlerTerminate);
        }


        /// <summary>
        /// Выполнение типовой операции
        /// </summary>
        /// <param name="operationName">наименование операции</param>
        /// <param name="operationParameters">список параметров</param>
        /// <param name="handlerTerminate">метод - обработчик события Terminate</param>
        private void ExecuteTypicalOperation(TypicalOperationSystemName operationName, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(operationName);
            ExecuteTypicalOperation(typicalOperation, operationParameters, handlerTerminate);
        }

        /// <summary>
        /// Выполнение типовой операции
        /// </summary>
        /// <param name="typicalOperation">типовая операция</param>
        /// <param name="operationParameters">список параметров</param>
        /// <param name="handlerTerminate">метод - обработчик события Terminate</param>
        private void ExecuteTypicalOperation(ITypicalOperation typicalOperation, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
            // A null operation does nothing, and no error is reported.
            if (typicalOperation != null)
            {
                RNamedNullableValueListBase parameters;

                // A null or empty parameter list is replaced by a fresh empty one, so the engine
                // always receives a list.
                if (operationParameters != null && operationParameters.Count > 0)
                {
                    parameters = operationParameters;
                }
                else
                {
                    parameters = new RNamedNullableValueList();
                }

                // The engine is resolved from the service locator on each call.
                IOperationEngineActivity operationEngine = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IOperationEngineActivity>();

                // The handler is attached before Start, so a Terminated raised during Start still
                // reaches it.
                operationEngine.Terminated += new TerminateEventHandler(handlerTerminate);

                operationEngine.Start(typicalOperation, parameters);
            }
        }

        /// <summary>
        /// Terminated handler for report runs; it ignores the result.
        /// </summary>
        private void voidTerminated(IActivity sender)
        { }

        /// <summary>
        /// Получение счета по его коду
        /// </summary>
        /// <param name="p_AccountNumber"></param>
        /// <returns></returns>
        private RAccount GetAccountByNumber(string p_AccountNumber)
        {
            RAccount objAccount = null;

            // The lookup is limited to Opened accounts. A number with no opened account returns
            // null, and the caller marks that side invalid.
            if (RAccount.GetAccountIDByName(p_AccountNumber, AccountState.Opened) != null)
            {
                objAccount = (RAccount)RBusinessObjectFactory.Current.GetObject(RAccount.GetAccountIDByName(p_AccountNumber, AccountState.Opened), typeof(RAccount));
                objAccount.Load();
            }

            return objAccount;
        }

        #region Выбор счета по дебету

        /// <summary>
        /// Выбор счета по дебету
        /// </summary>
        private void selectDebit()
        {
            //Запуск типовой операции выбора счета
            RNamedNullableValueListBase runList = new RNamedNullableValueList();
            RNamedNullableValue nnv = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
            runList.Add(nnv);
            //Передать балансовый счет
            if (DebitAccountNumber.Length >= 5) // если указан др. внутр. счет, то берем его балансовый счет
            {
                // Five or more characters pass the first five as the balance filter, e.g.
                // "12345678" gives "12345". Three or four pass the first three, e.g. "1234" gives
                // "123", and shorter numbers pass no filter.
                nnv = new RNamedNullableValue("AccountBalance", new StringWrapper(DebitAccountNumber.Substring(0, 5)));
                runList.Add(nnv);
            }
            else if (DebitAccountNumber.Length >= 3) // если указан клиентский счет, то берем его синтетику
            {
                nnv = new RNamedNullableValue("AccountBalance", new StringWrapper(DebitAccountNumber.Substring(0, 3)));
                runList.Add(nnv);
            }

            // Completion comes back in selectDebit_Terminated.
            ExecuteTypicalOperation(TypicalOperationSystemName.SelectAccount, runList, selectDebit_Terminated);
        }

        #endregion

        #region Выбор счета по кредиту

        /// <summary>
        /// Выбор счета по кредиту
        /// </summary>
        private void selectCredit()
        {
            //Запуск типовой операции выбора счета
            RNamedNullableValueListBase runList = new RNamedNullableValueList();
            RNamedNullableValue nnv = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
            runList.Add(nnv);
            //Передать балансовый счет
            if (CreditAccountNumber.Length >= 5)
            {
                nnv = new RNamedNullableValue("AccountBalance", new StringWrapper(CreditAccountNumber.Substring(0, 5)));
                runList.Add(nnv);
            }
            else if (CreditAccountNumber.Length >= 3)
            {
                nnv = new RNamedNullableValue("AccountBalance", new StringWrapper(CreditAccountNumber.Substring(0, 3)));
                runList.Add(nnv);
            }

            // Completion comes back in selectCredit_Terminated. The prefix rules match the debit
            // side.
            ExecuteTypicalOperation(TypicalOperationSystemName.SelectAccount, runList, selectCredit_Terminated);
        }

        #endregion

        /// <summary>
        /// Обработчик события выбора внутреннего счета по дебету
        /// </summary>
        /// <param name="sender"></param>
        private void selectDebit_Terminated(IActivity sender)
        {
            // Only a succeeded result is applied. Cancelled or failed picks leave the order as it
            // was.
            if (sender.Result.Status == ActivityResultStatus.Succeeded)
            {
                string s = ((IBankOperationResult)sender.Result.ResultObject).Value.ToString();
                try
                {
                    // The result value is converted to an account ID, and an ID of zero or below
                    // is ignored. Any exception inside the try is caught without a message.
                    decimal decAccountID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (decAccountID > 0)
                    {
                        RAccount objAccount = (RAccount)RBusinessObjectFactory.Current.GetObject(decAccountID, typeof(RAccount));
                        objAccount.Load();

                        this.CurrentItem.Debit = objAccount;
                        this.CurrentItem.DebitAccountName = objAccount.Comment;
                        // The debit sum takes the picked account's currency, which the amount
                        // recalculation below then uses.
                        this.CurrentItem.DebitSum.Currency = objAccount.Currency;

                        // These self-assignments rerun the name check and the amount setter, so
                        // the national amount and the credit sum are recomputed for the new
                        // currency.
                        this.DebitName = DebitName;
                        this.DebitAmount = DebitAmount;
                        // The Opened check is done here directly, since this path does not go
                        // through GetAccountByNumber.
                        m_bIsCorrectDebit = objAccount.ApplicationState == AccountState.Opened;

                        checkDebitAccountNumber();

                        this.RaisePropertyChanged(() => DebitName);
                        this.RaisePropertyChanged(() => DebitAccountNumber);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Обработчик события выбора внутреннего счета по кредиту
        /// </summary>
        /// <param name="sender"></param>
        private void selectCredit_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.Succeeded)
            {
                string s = ((IBankOperationResult)sender.Result.ResultObject).Value.ToString();
                try
                {
                    decimal decAccountID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (decAccountID > 0)
                    {
                        RAccount objAccount = (RAccount)RBusinessObjectFactory.Current.GetObject(decAccountID, typeof(RAccount));
                        objAccount.Load();

                        this.CurrentItem.Credit = objAccount;
                        this.CurrentItem.CreditAccountName = objAccount.Comment;
                        this.CurrentItem.CreditSum.Currency = objAccount.Currency;

                        // Same steps as the debit handler: CreditAmount recomputes the debit sum
                        // from the credit sum in its new currency.
                        this.CreditAmount = CreditAmount;
                        this.CreditName = CreditName;
                        m_bIsCorrectCredit = objAccount.ApplicationState == AccountState.Opened;

                        checkCreditAccountNumber();

                        this.RaisePropertyChanged(() => CreditName);
                        this.RaisePropertyChanged(() => CreditAccountNumber);
                    }

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Проверка заполнения наименования по дебету
        /// </summary>
        private void checkDebitName()
        {
            // Errors are keyed by the property name, so RemoveError clears exactly the entry that
            // AddError set for this field.
            if (DebitName.Length == 0)
                AddError("DebitName", "Не заполнено наименование счета по дебету");
            else
                RemoveError("DebitName");
        }

        /// <summary>
        /// Проверка заполнения номера счета по дебету
        /// </summary>
        private void checkDebitAccountNumber()
        {
            // Reads only the flag left by the last account lookup, not the account itself.
            if (!m_bIsCorrectDebit)
                AddError("DebitAccountNumber", "По дебету должен быть указан зарегистрированный действующий счет");
            else
                RemoveError("DebitAccountNumber");
        }

        /// <summary>
        /// Проверка заполнения наименования по кредиту
        /// </summary>
        private void checkCreditName()
        {
            if (CreditName.Length == 0)
                AddError("CreditName", "Не заполнено наименование счета по кредиту");
            else
                RemoveError("CreditName");
        }

        /// <summary>
        /// Проверка заполнения номера счета по кредиту
        /// </summary>
        private void checkCreditAccountNumber()
        {
            if (!m_bIsCorrectCredit)
                AddError("CreditAccountNumber", "По кредиту должен быть указан зарегистрированный действующий счет");
            else
                RemoveError("CreditAccountNumber");
        }

        /// <summary>
        /// Проверка заполнения назначения платежа
        /// </summary>
        private void checkAssigment()
        {
            if (Assigment.Length == 0)
                AddError("Assigment", "Не заполнено назначение платежа");
            else
                RemoveError("Assigment");
        }

        /// <summary>
        /// Проверка заполнения суммы по дебету
        /// </summary>
        private void checkDebitSumma()
        {
            // Null, zero and negative amounts all fail; for example, 0.01 passes and 0 does not.
            if (this.DebitAmount == null || this.DebitAmount <= 0)
                AddError("DebitAmount", "Сумма по дебету должна быть положительной");
            else
                RemoveError("DebitAmount");
        }

        /// <summary>
        /// Проверка заполнения суммы по кредиту
        /// </summary>
        private void checkCreditSumma()
        {
            if (this.CreditAmount == null || this.CreditAmount <= 0)
                AddError("CreditAmount", "Сумма по кредиту должна быть положительной");
            else
                RemoveError("CreditAmount");
        }

        /// <summary>
        /// Рассчитывает национальную сумму
        /// </summary>
        /// <param name="sum">сумма</param>
        private void calcNationalAmount(ISum sum)
        {
            // Currencies are compared by ID, and an amount in the resident currency is copied one
            // to one.
            if (sum.Currency.ID == RCurrency.ResidentCurrency.ID)
            {
                // всегда приравнивать к сумме в валюте
                NationalAmount = sum.Amount;
            }
            else
            {
                // Other currencies use the rate for the value date fixed at construction; for
                // example, 100 at a rate of 75.5 gives 7550.
                getCourseAdapter.CurrencyID = sum.Currency.ID;
                getCourseAdapter.Execute();
                NationalAmount = sum.Amount * (Decimal)getCourseAdapter.Course;
            }
        }

        /// <summary>
        /// Рассчитывает вторую сумму
        /// </summary>
        /// <param name="sum1">сумма 1</param>
        /// <param name="sum2">сумма 2</param>
        private void calcSecondSum(ISum sum1, ISum sum2)
        {
            // Three cases: equal currencies copy the amount, e.g. 100 to 100. A resident target
            // takes the national amount, and any other target divides the national amount by its
            // own rate.
            if (sum1.Currency.ID == sum2.Currency.ID)
            {
                sum2.Amount = sum1.Amount;
            }
            else if (sum2.Currency.ID == RCurrency.ResidentCurrency.ID)
            {
                // если вторая валюта расчетная, то сумма эквивалента в нац. валюте и вторая сумма
                sum2.Amount = NationalAmount;
            }
            else
            {
                getCourseAdapter.CurrencyID = sum2.Currency.ID;
                getCourseAdapter.Execute();
                // Example: a debit of 100 at rate 75 gives a national 7500, and a credit currency
                // at rate 90 gets 7500 / 90 = 83.33... A zero rate throws DivideByZeroException,
                // and a null national amount gives null.
                sum2.Amount = NationalAmount / (Decimal)getCourseAdapter.Course;
            }
        }
        #endregion Methods
    }
}
