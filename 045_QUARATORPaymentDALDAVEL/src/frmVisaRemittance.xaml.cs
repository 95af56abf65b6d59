/*
 * Runs a WPF page for a Visa card remittance inside an operation phase. SaveParams must run first:
 * it stores the script state, the host form, the system name, the XAML window name and the work
 * regime. Page_Loaded then borrows the named window's content, wires its buttons and either
 * creates a new remittance from the payer card (regime 0) or loads an existing one (regime 1). In
 * regime 0, btnCalc_Click saves the remittance and the exchange-rate parameter and builds
 * accounting transactions, and btnCommit_Click checks the recipient card and closes the form. If
 * the page unloads in regime 0 without both a calculation and a commit, the phase's transactions
 * and the remittance are removed.
 */
namespace QUARATOR.Payment.DALDAVEL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Card;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Payment;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Card.Model.Implementation;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Controls;
    using QUARATOR.Controls.Xaml;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Payment;
    using QUARATOR.BankOperation;
    using Business.Accounting;

    /// <summary>
    /// Interaction logic for frmVisaRemittance.xaml
    /// </summary>
    public partial class VisaRemittanceForm : System.Windows.Controls.Page
    {
        #region Правило разбора назначения - objAssigmentCollection

        /// <summary>
        /// Cached on first read of AssigmentCollection and never rebuilt afterwards.
        /// </summary>
        private List<IAssignment> objAssigmentCollection;
        #endregion

        #region Список АДАП - objADAP

        private RAdap objADAP;
        #endregion

        #region Курс - objExchangeRate

        private RExchangeRate objExchangeRate;
        #endregion

        #region Карта плателщика - objPayerCard

        private RCardBase objPayerCard;
        #endregion

        /// <summary>
        /// Host form; every handler that ends the interaction closes it, which in turn triggers
        /// Page_Unloaded.
        /// </summary>
        private RForm frm;

        /// <summary>
        /// 0 wires the calculation, commit and card-check buttons and creates a new remittance; 1
        /// only loads an existing remittance and its payer card.
        /// </summary>
        private int nWorkRegime;

        private IScriptState SS;

        private RVisaRemittance objRemit;

        private string sSYSN;
        /// <summary>
        /// Accounting transactions from the last calculation that succeeded; set to null when stage
        /// 1 of a calculation fails, and shown in gridCalcResult when non-null.
        /// </summary>
        private RAccountingTransactionCollection colTC;

        /// <summary>
        /// Together with bOkPressed, decides in Page_Unloaded whether the phase is kept or rolled
        /// back.
        /// </summary>
        private bool bCalculated = false;
        private bool bOkPressed = false;
        /// <summary>
        /// Set by a successful card check and cleared by every recalculation, so commit re-checks
        /// the card after any change.
        /// </summary>
        private bool bValidated = false;

        /// <summary>
        /// Phase parameter holding the ID of the chosen exchange rate; it is saved during
        /// calculation only when its Changed flag is set.
        /// </summary>
        private RBankOperationParameter objExchangeRateParam;

        private string sXamlName;

        public VisaRemittanceForm()
        {
            InitializeComponent();
        }

        public void SaveParams(IScriptState p_SS, RForm p_Form, StringWrapper p_sSYSN, String p_sXamlName, int p_nWorkRegime)
        {
            SS = p_SS;
            frm = p_Form;
            sSYSN = p_sSYSN.Value;

            // Resets the flags so a reused page starts as not calculated, not committed and not
            // validated.
            bCalculated = bOkPressed = bValidated = false;

            // Ties the parameter to the first operation document's ID and to the current operation
            // and phase IDs; Page_Loaded relies on this object existing because the ExchangeRate
            // setter writes into it.
            objExchangeRateParam = new RBankOperationParameter(((IDraftOperationDocument)SS.OperationDocuments[0]).ID, SS.OPID, SS.PHID, "#HP_TYPE_CURRRATE", TypeOfParameter.Numeric,
                String.Empty);
            objExchangeRateParam.New = true;

            // Page_Loaded uses this name to find the window whose content the page takes over.
            sXamlName = p_sXamlName;
            nWorkRegime = p_nWorkRegime;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            frm.Close();
        }

        /// <summary>
        /// Функция обработки Unload
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cleanup runs only for regime 0, where this page created the remittance itself.
            if (nWorkRegime == 0)
            {
                RErrorCollection colErr = new RErrorCollection();
                // Unless a calculation succeeded and commit was pressed, the work done in this
                // phase is undone.
                if (!(bCalculated && bOkPressed))
                {
                    using (IRSaveProvider objSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        colErr = RollBackPhase(objSaveProvider);

                        // Rollback errors are shown and passed to the script state; no cancel
                        // marker is added in that case.
                        if (colErr.Count() > 0)
                        {
                            REnvironment.Current.ValidateResultForm.ShowErrors(colErr);
                            SS.ErrorCollection.AddRange(colErr);
                        }
                    }

                    // A clean rollback is reported to the script as a user cancel.
                    if (colErr.Count() == 0)
                        SS.AddError("USER_CANCEL", "");
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            IBankOperationParameter objParameter;
            ITypicalPhaseWindow objXAMLWindow;

            try
            {
                // An unknown window name raises RGeneralException; its errors go to the script
                // state and the form closes.
                objXAMLWindow = SS.Visual.Windows.Find(sXamlName);
            }
            catch (RGeneralException ex)
            {
                SS.ErrorCollection.AddRange(ex.ErrorCollection);
                frm.Close();
                return;
            }

            System.Windows.Controls.Page xamlPage = (System.Windows.Controls.Page)objXAMLWindow.XAMLContent;
            Object objObject = xamlPage.Content;

            // A WPF element can have only one logical parent, so the content is detached from the
            // source page before this page takes it.
            xamlPage.Content = null;
            this.Content = objObject;

            // The handlers below all index OperationDocuments[0], so exactly one document is
            // required.
            if (SS.OperationDocuments.Count != 1)
            {
                SS.AddError("OPERDOC004", SS.OPID.ToString());
                frm.Close();
                return;
            }

            // Buttons and controls are looked up by name in the borrowed content, because they
            // come from the loaded window rather than from this page's own markup.
            btnClose = LogicalTreeHelper.FindLogicalNode(this, "btnClose") as System.Windows.Controls.Button;
            btnClose.Click += new RoutedEventHandler(btnClose_Click);

            if (nWorkRegime == 0)
            {
                btnCalc = LogicalTreeHelper.FindLogicalNode(this, "btnCalc") as System.Windows.Controls.Button;
                btnCalc.Click += new RoutedEventHandler(btnCalc_Click);

                btnCommit = LogicalTreeHelper.FindLogicalNode(this, "btnCommit") as System.Windows.Controls.Button;
                btnCommit.Click += new RoutedEventHandler(btnCommit_Click);

                btnValidateCard = LogicalTreeHelper.FindLogicalNode(this, "btnValidateCard") as System.Windows.Controls.Button;
                btnValidateCard.Click += new RoutedEventHandler(ValidateCard_Click);

                gridCalcResult = LogicalTreeHelper.FindLogicalNode(this, "gridCalcResult") as RDataGrid;

                tabPayment = LogicalTreeHelper.FindLogicalNode(this, "tabPayment") as System.Windows.Controls.TabControl;

                //Извлекаем параметры из карточки
                objParameter = SS.BankOperation.Parameters.Find("CardID");
                // Without a CardID parameter there is no payer card, so the phase is aborted.
                if (objParameter == null)
                {
                    SS.AddError("R0117", "CardID");
                    frm.Close();
                    return;
                }
                try
                {
                    // The parameter value is parsed as a decimal ID; a parse failure lands in the
                    // general catch below and closes the form like any other error.
                    ICard cardPayer = REnvironment.Current.BusinessObjectFactory.GetObject<ICard>(decimal.Parse(objParameter.Value));
                    objPayerCard = cardPayer as RCardBase;
                }
                catch (RGeneralException objGeneralException)
                {
                    REnvironment.Current.ValidateResultForm.ShowErrors(objGeneralException.ErrorCollection);

                    SS.ErrorCollection.AddRange(objGeneralException.ErrorCollection);
                    frm.Close();
                    return;
                }
                catch (System.Exception objException)
                {
                    RErrorCollection colCardErr = new RErrorCollection(objException);
                    REnvironment.Current.ValidateResultForm.ShowErrors(colCardErr);

                    SS.ErrorCollection.AddRange(colCardErr);
                    frm.Close();
                    return;
                }

                objRemit = new RVisaRemittance();
                try
                {
                    // Creates the remittance for the card's client with two empty sums, the
                    // current bank operation, bank, workstation and user; failures close the form.
                    objRemit.Create((RClient)objPayerCard.Client, objPayerCard, SS.BankOperation as RBankOperation, Department.Bank as RBank, new RSum(), new RSum(),
                        SS.Workstation as RWorkstation, SS.User as RUser);
                }
                catch (RGeneralException objGeneralException)
                {
                    REnvironment.Current.ValidateResultForm.ShowErrors(objGeneralException.ErrorCollection);

                    SS.ErrorCollection.AddRange(objGeneralException.ErrorCollection);
                    frm.Close();
                    return;
                }

            }
            else if (nWorkRegime == 1)
            {
                objRemit = new RVisaRemittance();
                // Only the ID is set here; the payer is then read from this object to locate the
                // payer card.
                objRemit.ID = ((IDraftOperationDocument)SS.OperationDocuments[0]).PrimaryObjectID;
                try
                {
                    ICard objBusiness = REnvironment.Current.BusinessObjectFactory.CreateObject<ICard>();

                    objPayerCard = (RCardBase)objBusiness.GetCard(((RBaseRemittanceContractor)objRemit.Payer).Acc);
                }
                catch (System.Exception objException)
                {
                    // In this regime errors are shown but the form stays open, so objPayerCard may
                    // remain unset.
                    REnvironment.Current.ValidateResultForm.ShowErrors(new RErrorCollection(objException));
                }
            }

            
            // Picks the department's default rate; if several are marked default, the last one
            // wins. The setter also copies the rate ID into objExchangeRateParam.
            for (int i = 0; i < Department.DepartmentExchangeRatesCollection.Count; i++)
            {
                if (Department.DepartmentExchangeRatesCollection[i].IsDefault)
                {
                    ExchangeRate = Department.DepartmentExchangeRatesCollection[i];
                }
            }
            

            // XAML bindings resolve against this page's public properties, such as VisaRemittance,
            // ExchangeRate and Card.
            this.DataContext = this;
            
        }

        private void btnCalc_Click(object sender, RoutedEventArgs e)
        {
            // Without changes to the remittance, nothing is saved or recalculated and only the tab
            // switch below happens.
            if (objRemit.Changed)
            {
                using (IRSaveProvider objSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    bool bError = false;

                    // Transactions from an earlier calculation are removed in their own
                    // transaction before new ones are built; if that fails, the click stops here.
                    if (bCalculated)
                    {
                        // откатываем бухгалтерию
                        RErrorCollection colOfErrors = RollBackAccountingTransaction(objSaveProvider);
                        if (colOfErrors.Count() > 0)
                        {
                            objSaveProvider.Rollback(); // откатываем транзакцию, но не обрабатываем введненную информацию
                            REnvironment.Current.ValidateResultForm.ShowErrors(colOfErrors);
                            return;
                        }
                    }

                    // Cleared before the attempt, so a failed calculation leaves the commit state
                    // as not calculated.
                    bCalculated = false;

                    try
                    {
                        // Этап 1: Сохранение и попытка провести вывод средств
                        objSaveProvider.BeginTransaction(null);
                        objRemit.Save(objSaveProvider);

                        if (objExchangeRateParam.Changed)
                        {
                            objExchangeRateParam.Save(objSaveProvider);
                        }

                        // Stage 1 calls MakeAccountingTransactions with false and commits the save
                        // together with the transactions.
                        colTC = RAccountingProcess.MakeAccountingTransactions(objSaveProvider, SS.OperationDocuments[0], SS.PHID, false).AccountingTransactionCollection;

                        objSaveProvider.Commit();
                    }
                    catch (RGeneralException ex)
                    {
                        objSaveProvider.Rollback();
                        colTC = null;
                        // Отображаем и формируем отвент на ошибки
                        bError = REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                    }

                    // Each step below rolls back and returns on any error that is not only
                    // warnings; warnings are ignored and the next step still runs.
                    if (bError)
                    {
                        try
                        {
                            // Этап 2: Сохранение
                            objSaveProvider.BeginTransaction(null);
                            objRemit.Save(objSaveProvider);
                        }
                        catch (RGeneralException ex)
                        {
                            if (!ex.ErrorCollection.ContainsOnlyWarnings)
                            {
                                // Отображаем и формируем отвент на ошибки
                                objSaveProvider.Rollback();
                                bError = REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                                return;
                            }
                        }

                        try
                        {
                            if (objExchangeRateParam.Changed)
                            {
                                objExchangeRateParam.Save(objSaveProvider);
                            }
                        }
                        catch (RGeneralException ex)
                        {
                            if (!ex.ErrorCollection.ContainsOnlyWarnings)
                            {
                                // Отображаем и формируем отвент на ошибки
                                objSaveProvider.Rollback();
                                bError = REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                                return;
                            }
                        }

                        try
                        {
                            // Этап 3: Создаем и проводим бухгалтерские проводки
                            colTC = RAccountingProcess.MakeAccountingTransactions(objSaveProvider, SS.OperationDocuments[0], SS.PHID, true).AccountingTransactionCollection;
                        }
                        catch (RGeneralException ex)
                        {
                            if (!ex.ErrorCollection.ContainsOnlyWarnings)
                            {
                                // Отображаем и формируем отвент на ошибки
                                objSaveProvider.Rollback();
                                bError = REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                                return;
                            }
                        }

                        try
                        {
                            objSaveProvider.Commit();
                        }
                        catch (RGeneralException ex)
                        {
                            if (!ex.ErrorCollection.ContainsOnlyWarnings)
                            {
                                // Отображаем и формируем отвент на ошибки
                                objSaveProvider.Rollback();
                                bError = REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                                return;
                            }
                        }
                    }
                }

                // Any recalculation invalidates an earlier card check.
                bValidated = false;
                if (colTC != null)
                {
                    // Commit becomes available only once transactions exist to display.
                    gridCalcResult.ItemsSource = new RCollectionView(colTC);
                    bCalculated = true;
                    btnCommit.IsEnabled = true;
                }
            }
            // Switches to the tab at index 3; the early return paths above skip this.
            tabPayment.SelectedIndex = 3;
        }

        /// <summary>
        /// Перевод
        /// </summary>
        public RVisaRemittance VisaRemittance
        {
            get { return objRemit; }
        }

        public RCurrencyCollection ServicingCurrency
        {
            get
            {
                return RCurrencyCollection.CurrencyServicingCollection;
            }
        }

        /// <summary>
        /// Правило разбора назначения
        /// </summary>
        public List<IAssignment> AssigmentCollection
        {
            get
            {

                // Interprets the typical document's assignment rules against SS.ODDT with an empty
                // substitution dictionary, once per page.
                if (objAssigmentCollection == null)
                {
                    objAssigmentCollection = ((IDraftOperationDocument)SS.OperationDocuments[0]).TypicalOperationDocument.AssignmentCollection
                        .Interpret(SS.ODDT, new Dictionary<string, string>());
                }

                return objAssigmentCollection;

            }
        }

        /// <summary>
        /// АДАП
        /// </summary>
        public RAdap ADAP
        {
            get { return objADAP; }
            set { objADAP = value; }
        }

        /// <summary>
        /// Основной курс валют
        /// </summary>
        public RExchangeRate ExchangeRate
        {
            get { return objExchangeRate; }

            set
            {
                objExchangeRate = value;
                // Assigning a rate updates the phase parameter, which btnCalc_Click saves when it
                // is marked changed.
                objExchangeRateParam.Value = Convert.ToString(objExchangeRate.ID);
            }
        }

        /// <summary>
        /// Подразделение
        /// </summary>
        public RDepartment Department
        {
            get { return Common.REnvironment.Current.Department as RDepartment; }
        }

        /// <summary>
        /// Карта плательщика
        /// </summary>
        public RCardBase Card
        {
            get { return objPayerCard; }
        }

        /// <summary>
        /// Плательщик
        /// </summary>
        public RClient Payer
        {
            // Casts the client of the payer card, so it depends on objPayerCard having been
            // loaded.
            get { return (RClient)this.Card.Client; }
        }

        public RTypicalOperationDocument TypicalOperationDocument
        {
            get { return ((IDraftOperationDocument)SS.OperationDocuments[0]).TypicalOperationDocument as RTypicalOperationDocument; }
        }

        private void ValidateCard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks whether a Visa money transfer to the recipient account is possible for
                // this operation form and system name; on success the result is remembered for
                // commit.
                RCardBase.ValidateCardOnVMTPossibility(((RBaseRemittanceContractor)VisaRemittance.Recipient).Acc, SS.OFID, sSYSN);
                MessageBox.Show("Перевод возможен");
                bValidated = true;
            }
            catch (RDBSavedException ex)
            {
                REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
            }
            catch (RGeneralException ex)
            {
                REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
            }
        }

        private void btnCommit_Click(object sender, RoutedEventArgs e)
        {
            // Unsaved changes must go through a calculation first, because the displayed
            // transactions would otherwise not match the object.
            if (objRemit.Changed)
            {
                RErrorCollection colErr = new RErrorCollection();
                colErr.Add(new RError("SYS01", "Объект был изменен. Сначала проведите 'Расчет'"));
                REnvironment.Current.ValidateResultForm.ShowErrors(colErr);
                return;
            }
            // Skips the card check if it already passed since the last calculation.
            if (!bValidated)
            {
                try
                {
                    RCardBase.ValidateCardOnVMTPossibility(((RBaseRemittanceContractor)VisaRemittance.Recipient).Acc, SS.OFID, sSYSN);
                    bValidated = true;
                }
                catch (RDBSavedException ex)
                {
                    REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                    return;
                }
                catch (RGeneralException ex)
                {
                    REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
                    return;
                }
            }
            // Setting this before closing lets Page_Unloaded keep the saved remittance and its
            // transactions.
            bOkPressed = true;
            frm.Close();
        }

        /// <summary>
        /// Removes this phase's accounting transactions in a separate transaction; returns an empty
        /// collection on success, or the errors of an RDBSavedException after rolling back.
        /// </summary>
        private RErrorCollection RollBackAccountingTransaction(IRSaveProvider p_Connection)
        {
            RErrorCollection colErrors = new RErrorCollection();

            try
            {
                p_Connection.BeginTransaction(null);

                // Other exception types are not caught here and propagate to the caller.
                RAccountingProcess.RemoveAccountingTransactions(p_Connection, SS.OperationDocuments[0], SS.PHID);

                p_Connection.Commit();
            }
            catch (RDBSavedException ex)
            {
                p_Connection.Rollback();
                colErrors = ex.ErrorCollection;
            }

            return colErrors;
        }

        /// <summary>
        /// Undoes the whole phase in one transaction by removing its accounting transactions and
        /// deleting the remittance; both steps roll back together on an RDBSavedException.
        /// </summary>
        private RErrorCollection RollBackPhase(IRSaveProvider p_Connection)
        {
            RErrorCollection colErrors = new RErrorCollection();

            try
            {
                p_Connection.BeginTransaction(null);

                //Проводим сторнирующие проводки:
                RAccountingProcess.RemoveAccountingTransactions(p_Connection, SS.OperationDocuments[0], SS.PHID);

                // objRemit stays null when Page_Loaded stopped before creating it, and then only
                // the transactions are removed.
                if (objRemit != null)
                {
                    objRemit.Delete(p_Connection);
                }

                p_Connection.Commit();
            }
            catch (RDBSavedException ex)
            {
                p_Connection.Rollback();
                colErrors = ex.ErrorCollection;
            }
            return colErrors;

        }
        
    }
}
