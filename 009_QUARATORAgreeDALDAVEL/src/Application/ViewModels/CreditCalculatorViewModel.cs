/*
 * Runs a WPF credit calculator screen. The user enters a credit type, currency, calculation
 * method, term and amounts, and the list of bank products is filtered to match. A stored-procedure
 * adapter then computes a repayment schedule, which is shown, compared with earlier runs, printed,
 * or written back to the activity as a loan request. IsFirstSelectedProduct holds one of two input
 * modes: picking a product first fills the other fields from it, while entering parameters first
 * narrows the product list and resets the selection to the ID 0 "no product" entry. Setters chain
 * into each other through NotifyPropertyChanged, the dirty flags for the close date, rate and
 * product filter, and UpdatePropertyAndToolTip.
 */
namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Activity.Core;
    using QUARATOR.Agree.DALDAVEL.Activity;
    using QUARATOR.ViewModel.Core;
    using System.Windows.Input;
    using QUARATOR.Core;
    using QUARATOR.Collection;
    using QUARATOR.BankProduct.Product;
    using QUARATOR.Business.Money;
    using System.Collections.ObjectModel;
    using QUARATOR.Core.Metadata.Reflection;
    using System.Windows;
    using System.Windows.Data;
    using QUARATOR.Agree.DALDAVEL.Service.Financial;
    using QUARATOR.Common;
    using QUARATOR.Client;
    using QUARATOR.Core.DALDAVEL;
    using QUARATOR.Core.DALDAVEL.Configuration.Extension;
    using QUARATOR.ReportGeneration;
    using System.Data;

    /// <summary>
    /// Модель представления "Кредитный калькулятор".
    /// </summary>
    internal class CreditCalculatorViewModel : RBaseEditablePhaseViewModel
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса модели представления "Кредитный калькулятор".
        /// </summary>
        /// <param name="activity">Деятельность "Кредитный калькулятор".</param>
        public CreditCalculatorViewModel(IActivity activity)
            : base(activity)
        {
            // The cast throws InvalidCastException for any other activity type, so construction
            // fails unless a CreditCalculatorActivity is passed.
            CreditCalculatorActivity creditCalcAct = (CreditCalculatorActivity)activity;
            this.Initialise();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Инициализация значений при создании модели представления "Кредитный калькулятор".
        /// </summary>
        private void Initialise()
        {
            // The opening date starts at the script state's ODDT. Most values below are written to
            // backing fields so that the setters' refiltering and notification chains do not run
            // before anything is bound. CurrCoeff is not set here and keeps its default of zero
            // until a currency is assigned.
            this._dateOpen = this.ScriptState.ODDT;
            this.CurrRange = 0;
            this.PeriodType = 0;
            this._numberPeriods = 0;
            this._sumCredit = 0;
            this._monthlyPayment = 0;
            this._monthlyIncome = 0;
            this._priceObject = 0;
            this._initialPayment = 0;
            this._initialPaymentPercent = 0;
            this._rate = 0;
            // The calculation counters go through their setters so that bound displays show zero
            // from the start.
            this.AllCalculation = 0;
            this.NumberCalculation = 0;
            // IDCalc stays null until the first successful calculation stores the adapter's CSID,
            // and every later calculation passes that CSID back to the adapter.
            this.IDCalc = null;

            this.IsShowWarning = false;
            // Null means no input mode is chosen yet. Picking a real product sets it to true, and
            // choosing a positive credit type while it is null sets it to false.
            this.IsFirstSelectedProduct = null;
            // Marks the filter dirty so the first read of ProductCollection runs
            // FiltredProductCollection.
            this.IsProductCollectionChanged = true;
        }

        #region Is enabled property

        /// <summary>
        /// Определяет доступность кнопки расчета кредита.
        /// </summary>
        public bool IsEnabledCalculationButton
        {
            // Enabled only with a currency, a positive sum, a term (period type and count both
            // above zero) or a positive payment, and a real product. Example: currency set, sum
            // 100000, NumberPeriods 0, MonthlyPayment 3000, product ID 12 passes through the
            // payment branch.
            get
            {
                if (this.Currency != null && this.SumCredit > 0)
                {
                    if ((this.PeriodType > 0 && this.NumberPeriods > 0) || this.MonthlyPayment > 0)
                    {
                        if (this.CurrentProduct != null)
                            return this.CurrentProduct.ID > 0;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Определяет доступность поля "Сумма кредита".
        /// </summary>
        public bool IsEnabledSumCredit
        {
            // In product-first mode the sum is always editable. In parameter-first mode methods 0,
            // 1 and 2 allow it, while method 3 derives SumCredit from PriceObject minus
            // InitialPayment. With no mode chosen the field is locked.
            get
            {
                if (this.IsFirstSelectedProduct == true)
                {
                    return this.IsFirstSelectedProduct.Value;
                }
                else if (IsFirstSelectedProduct == false)
                {
                    if (this.MethodCredit == 0 || this.MethodCredit == 1 || MethodCredit == 2)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Определяет доступность поля "Срок кредита".
        /// </summary>
        public bool IsEnabledPeriodCredit
        {
            // In product-first mode the unit is editable only when the product fixes none: both
            // unit type IDs empty, or both counts not positive. Otherwise the CurrentProduct
            // setter takes the unit from the product. In parameter-first mode methods 0, 2 and 3
            // allow a term, and method 1 does not.
            get
            {
                if (this.IsFirstSelectedProduct == true)
                {
                    return this.IsFirstSelectedProduct.Value ? 
                        (string.IsNullOrEmpty(this.CurrentProduct.MinimalPeriodOfAgree.PeriodUnitTypeID) && string.IsNullOrEmpty(this.CurrentProduct.MaximalPeriodOfAgree.PeriodUnitTypeID))
                        || (this.CurrentProduct.MaximalPeriodOfAgree.PeriodUnitCount <= 0 && this.CurrentProduct.MinimalPeriodOfAgree.PeriodUnitCount <= 0)
                        : false;
                }
                else if (this.IsFirstSelectedProduct == false)
                {
                    if (this.MethodCredit == 0 || this.MethodCredit == 2 || MethodCredit == 3)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Определяет доступность ввода числа периодов.
        /// </summary>
        public bool IsEnabledNumberPeriodCredit
        {
            get
            {
                // In parameter-first mode the count follows the same methods as the unit. In
                // product-first mode it is editable only while MethodCredit is null, which the
                // CurrentProduct setter ensures when a product is picked.
                if (this.IsFirstSelectedProduct == false && (this.MethodCredit == 0 || this.MethodCredit == 2 || MethodCredit == 3))
                    return true;
                else if (this.IsFirstSelectedProduct == true)
                    return !this.MethodCredit.HasValue;
                return false;
            }
        }
        /// <summary>
        /// Определяет доступность дополнительного поля для ввода дней.
        /// </summary>
        public bool IsEnabledAdditionalDaysCredit
        {
            get
            {
                // The extra days input follows the count, except when the unit is type 1, which
                // the period helpers below label as days.
                return this.IsEnabledNumberPeriodCredit && this.PeriodType != 1;
            }
        }
        /// <summary>
        /// Определяет доступность поля "Ежемесячный доход".
        /// </summary>
        public bool IsEnabledMonthlyIncome
        {
            get
            {
                // Income is entered only under method 2, where it caps the payment in
                // VirtCheckValue.
                return this.MethodCredit == 2;
            }
        }
        /// <summary>
        /// Определяет доступность поля "Ежемесячный платеж".
        /// </summary>
        public bool IsEnabledMonthlyPayment
        {
            get
            {
                // The payment is an input under methods 1 and 2.
                return (this.MethodCredit == 1 || this.MethodCredit == 2);
            }
        }
        /// <summary>
        /// Определяет доступность поля "Стоимость приобретения объекта".
        /// </summary>
        public bool IsEnabledPriceObject
        {
            get
            {
                // The object price, and with it the initial payment, is used only under method 3.
                return this.MethodCredit == 3;
            }
        }
        /// <summary>
        /// Определяет доступность кнопки сброса результатов расчета.
        /// </summary>
        public bool IsEnabledButtonResetCalculation
        {
            get
            {
                // GrafCollection is filled or cleared in OnCalculationCommand and
                // OnResetCalculation, and both notify this property explicitly afterwards.
                return this.GrafCollection.Count > 0;
            }
        }
        /// <summary>
        /// Определяет доступность кнопки добавления к сравнению.
        /// </summary>
        public bool IsEnabledButtonCompare
        {
            get
            {
                // Contains compares with Equals, so a calculation already in the comparison list
                // cannot be offered for adding again.
                return this.CurrentCreditCalc != null && !this.ListCreditCalculation.Contains(this.CurrentCreditCalc);
            }
        }
        /// <summary>
        /// Определяет доступность кнопки создания заявки на кредит.
        /// </summary>
        public bool IsEnabledButtonCreationRequest
        {
            get
            {
                // A loan request needs a finished calculation.
                return !(this.CurrentCreditCalc == null);
            }
        }
        /// <summary>
        /// Определяет доступность выбора РБП.
        /// </summary>
        public bool IsEnableSelectingProducts
        {
            get
            {
                // In parameter-first mode products may be chosen only after the type, a currency
                // with positive ID, a method and a positive sum are set, together with either a
                // term that moves DateClose past DateOpen or a positive payment. Example: with
                // PeriodType 0, DateClose equals DateOpen, so method 1 needs MonthlyPayment above
                // zero. In product-first mode, or before any choice, the list is open.
                if (this.IsFirstSelectedProduct == false)
                {
                    if (this.CreditType > 0 && this.Currency != null && this.Currency.ID > 0 && this.MethodCredit != null
                        && (this.DateClose > this.DateOpen || this.MonthlyPayment > 0) && this.SumCredit > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Определяет доступность кнопки удаления из сравнения.
        /// </summary>
        public bool IsEnabledButtonDeleteFromComparison
        {
            // Deleting needs a row selected in the comparison list.
            get { return this.SelectedCalculationCompar != null; }
        }
        #endregion
        #region Commands Methods
        /// <summary>
        /// Команда расчета кредита
        /// </summary>
        internal void OnCalculationCommand()
        {
            // Amounts are divided by CurrCoeff before the call, and schedule sums are multiplied
            // back by it below. Example: with a coefficient of 100, a sum of 500000 is sent as
            // 5000. The interest schema comes from the product's first loan-debt account, and
            // First throws if the product has none.
            StartCalculationProcedureAdapter spAdapter = new StartCalculationProcedureAdapter(
                this.ScriptState.OPID,
                this.IDCalc,
                CurrentProduct.ID,
                this.SumCredit / this.CurrCoeff,
                this.MonthlyPayment / this.CurrCoeff,
                this.CurrentProduct.AccountCollection.First(a => a.IsLoanDebtAccount).AccountInterestSchemaID ?? 0,
                this.Rate,
                0,
                this.DateOpen,
                this.DateClose > this.DateOpen ? (DateTime?)this.DateClose : null,
                0,
                this.NumberCalculation
            );

            try
            {
                // The provider is taken from the shared pool for this call and disposed in the
                // finally block whether the call succeeds or throws.
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                try
                {
                    spAdapter.Execute(provider);

                    // Errors other than warnings are shown and the previous results stay on
                    // screen. Warnings alone are shown only when IsShowWarning is set, and the
                    // results are still applied.
                    if (provider.ErrorCollection.Count > 0 && !provider.ErrorCollection.ContainsOnlyWarnings)
                        this.ShowErrors(provider.ErrorCollection);
                    else
                    {
                        if (this.IsShowWarning && provider.ErrorCollection.Count > 0)
                            this.ShowErrors(provider.ErrorCollection);

                        // The returned CSID and NUM are stored so the next run continues the same
                        // session and both counters show the latest calculation number. NUM is
                        // cast to int.
                        this.IDCalc = spAdapter.CSID;
                        this.NumberCalculation = (int)spAdapter.NUM;
                        this.AllCalculation = (int)spAdapter.NUM;

                        // The result is built from the adapter's outputs and then given the inputs
                        // the adapter does not return, so comparison, printing and the loan
                        // request can use them later. First throws if the returned product ID is
                        // not in ProductCollection.
                        this.CurrentCreditCalc = new CreditCalculatorData(spAdapter);
                        this.CurrentCreditCalc.Product = ProductCollection.First(p => p.ID == CurrentCreditCalc.ProductID);
                        this.CurrentCreditCalc.Currency = this.Currency;
                        this.CurrentCreditCalc.NumberPeriods = this.NumberPeriods;
                        this.CurrentCreditCalc.PeriodType = this.PeriodType;
                        this.CurrentCreditCalc.MonthlyIncome = this.MonthlyIncome;
                        this.CurrentCreditCalc.PriceObject = this.PriceObject;
                        this.CurrentCreditCalc.InitialPayment = this.InitialPayment;

                        // The parameter table is rebuilt from scratch as anonymous name/value
                        // pairs, and one notification is raised after all rows are in.
                        this.ListParam.Clear();
                        this.ListParam.Add(new { Name = "Банковский продукт", Value = this.CurrentCreditCalc.Product.Name });
                        this.ListParam.Add(new { Name = "Валюта кредита", Value = this.CurrentCreditCalc.Currency.Name });
                        this.ListParam.Add(new { Name = "Сумма кредита", Value = CurrentCreditCalc.SumCreditExp.ToString() });
                        this.ListParam.Add(new { Name = "Срок кредита", Value = this.CurrentCreditCalc.CreditPeriodString });
                        this.ListParam.Add(new { Name = "Сумма платежа", Value = CurrentCreditCalc.MonthlyPaymentExp.ToString() });
                        this.ListParam.Add(new { Name = "Количество платежей", Value = this.CurrentCreditCalc.NumberPeriodicPayments.ToString() });
                        this.ListParam.Add(new { Name = "Суммарные проценты по кредиту", Value = this.CurrentCreditCalc.SumPercentExp.ToString() });
                        this.ListParam.Add(new { Name = "Суммарная комиссия по кредиту", Value = this.CurrentCreditCalc.SumCommExp.ToString() });
                        this.ListParam.Add(new { Name = "Процентная ставка начисления", Value = this.CurrentCreditCalc.Rate.ToString() });
                        this.ListParam.Add(new { Name = "Процентная ставка комиссии/страховки", Value = this.CurrentCreditCalc.CommRate.ToString() });

                        this.NotifyPropertyChanged(() => this.ListParam);

                        // Schedule rows for this CSID and calculation number are loaded, and each
                        // distinct EXPD due date becomes one display row. dateHistory is a
                        // deferred query over the loaded collection and is enumerated again for
                        // the totals row.
                        HistoryDebtsCollection graCollection = new HistoryDebtsCollection(this.IDCalc ?? 0, this.NumberCalculation);
                        graCollection.Load();
                        IEnumerable<DateTime> dateHistory = new ObservableCollection<DateTime>();
                        dateHistory = (from HistoryDebtsItem i in graCollection select i.EXPD).Distinct();

                        this.GrafCollection.Clear();
                        foreach (DateTime item in dateHistory)
                        {
                            DateTime? datePerc = null;
                            decimal? sumPerc = null;
                            DateTime? dateComm = null;
                            decimal? sumComm = null;
                            DateTime? dateLoan = null;
                            decimal? sumLoan = null;
                            decimal totalSum = 0;

                            // For each due date, the first OTYP 0 row fills the interest columns
                            // from BEGD, the first OTYP 1 row fills the loan-part columns from
                            // PERD, and the first OTYP 2 row fills the commission columns from
                            // FIXD. Sums are scaled back by CurrCoeff, and a type absent on that
                            // date leaves its pair null.
                            if (graCollection.FirstOrDefault(g => g.OTYP == 0 && g.EXPD == item) != null)
                            {
                                datePerc = graCollection.FirstOrDefault(g => g.OTYP == 0 && g.EXPD == item).BEGD;
                                sumPerc = graCollection.FirstOrDefault(g => g.OTYP == 0 && g.EXPD == item).OSUM * CurrCoeff;
                            }

                            if (graCollection.FirstOrDefault(g => g.OTYP == 1 && g.EXPD == item) != null)
                            {
                                dateLoan = graCollection.FirstOrDefault(g => g.OTYP == 1 && g.EXPD == item).PERD;
                                sumLoan = graCollection.FirstOrDefault(g => g.OTYP == 1 && g.EXPD == item).OSUM * CurrCoeff;
                            }

                            if (graCollection.FirstOrDefault(g => g.OTYP == 2 && g.EXPD == item) != null)
                            {
                                dateComm = graCollection.FirstOrDefault(g => g.OTYP == 2 && g.EXPD == item).FIXD;
                                sumComm = graCollection.FirstOrDefault(g => g.OTYP == 2 && g.EXPD == item).OSUM * CurrCoeff;
                            }

                            // The row total adds only the parts present. Example: interest 1200
                            // and loan part 8000 with no commission give 9200.
                            if (sumPerc != null) totalSum += (decimal)sumPerc;
                            if (sumLoan != null) totalSum += (decimal)sumLoan;
                            if (sumComm != null) totalSum += (decimal)sumComm;

                            this.GrafCollection.Add(new GrafInfo(item, datePerc, sumPerc, dateLoan, sumLoan, dateComm, sumComm, totalSum));
                        }

                        #region Важные данные для окна "История расчетов"
                        // The first and last payments are the totals of the first and last
                        // schedule rows and are kept for history and the loan request. First and
                        // Last throw if no schedule rows were loaded.
                        this.CurrentCreditCalc.FirstPayment = (this.GrafCollection.First(g => g is GrafInfo) as GrafInfo).TotalSum;
                        this.CurrentCreditCalc.LastPayment = (this.GrafCollection.Last(g => g is GrafInfo) as GrafInfo).TotalSum;
                        decimal span = 0;
                        decimal spanLoan = 0;
                        decimal spanPerc = 0;
                        decimal spanComm = 0;

                        // The filter on GrafInfo keeps the separator row out of the sums, and null
                        // parts count as zero.
                        foreach (GrafInfo item in this.GrafCollection.Where(g => g is GrafInfo))
                        {
                            span += item.TotalSum;
                            spanLoan += item.SumPartLoan ?? 0;
                            spanPerc += item.SumPerc ?? 0;
                            spanComm += item.SumComm ?? 0;
                        }

                        // This caption row of empty strings is why GrafCollection holds object
                        // instead of GrafInfo. It separates the schedule from the totals row.
                        this.GrafCollection.Add(new { Date = "ИТОГ:", DatePerc = string.Empty, SumPerc = string.Empty, DatePartLoan = string.Empty, SumPartLoan = string.Empty, DateComm = string.Empty, SumComm = string.Empty, TotalSum = string.Empty });
                        // The totals row is dated with the last due date and carries the summed
                        // parts and the grand total. Totals of zero in the nullable columns are
                        // passed as null so those cells stay blank.
                        this.GrafCollection.Add(new GrafInfo(dateHistory.Last(), null, spanLoan, null, spanPerc != 0 ? (decimal?)spanPerc : null, null, spanComm != 0 ? (decimal?)spanComm : null, span));

                        #endregion

                        // The reset button depends on the row count, which has just changed.
                        this.NotifyPropertyChanged(()=> this.IsEnabledButtonResetCalculation);

                    }
                }
                finally
                {
                    if (provider != null)
                        provider.Dispose();
                }
            }
            catch (RDBSavedException dbEx)
            {
                // A database failure raised as RDBSavedException is shown through the base error
                // display. The provider has already been disposed by the finally block.
                base.ShowErrors(dbEx.ErrorCollection);
            }
        }
        /// <summary>
        /// Команда перехода к созданию заявки на кредит
        /// </summary>
        internal void OnCreationRequest()
        {
            CreditCalculatorData creditCalc;
            CreditCalculatorActivity actCalc;

            // While the comparison tab selection is active, the request uses the selected compared
            // calculation instead of the latest one.
            if (this.IsSelectedComparison)
                creditCalc = this.SelectedCalculationCompar;
            else
                creditCalc = this.CurrentCreditCalc;

            if (this.Activity is CreditCalculatorActivity && creditCalc != null)
            {
                actCalc = (CreditCalculatorActivity)this.Activity;

                actCalc.IdBankProduct.Value = creditCalc.ProductID;
                actCalc.SumCredit.Value = creditCalc.SumCredit;
                // The term is packed as count^unit StringID^0, with the unit found in
                // ListTimeInterval by the stored PeriodType. Example: 12 periods of type 5 give
                // "12^", then that item's StringID, then "^0". First throws if the type is missing
                // from the list.
                actCalc.TermCredit.Value = creditCalc.NumberPeriods + "^" + this.ListTimeInterval.First(t => t.ID == creditCalc.PeriodType).StringID + "^0";
                // Schema and tariffs share the form loan-debt account type ID^currency ID^schema
                // ID. They differ only in SchemaId versus CommSchemaId.
                actCalc.Schema.Value = creditCalc.Product.AccountCollection.First(a => a.IsLoanDebtAccount).AccountType.ID + "^" + creditCalc.Currency.ID + "^" + creditCalc.SchemaId;
                actCalc.Tariffs.Value = creditCalc.Product.AccountCollection.First(a => a.IsLoanDebtAccount).AccountType.ID + "^" + creditCalc.Currency.ID + "^" + creditCalc.CommSchemaId;
                actCalc.SumPayment.Value = creditCalc.MonthlyPayment;
                actCalc.FirstPayment.Value = creditCalc.FirstPayment;
                actCalc.LastPayment.Value = creditCalc.LastPayment;
                actCalc.NumberPayment.Value = creditCalc.NumberPeriodicPayments;
                actCalc.MonthlyIncome.Value = creditCalc.MonthlyIncome;
                actCalc.PriceObject.Value = creditCalc.PriceObject;
                actCalc.InitialPayment.Value = creditCalc.InitialPayment;

                this.Activity = actCalc;
            }

            // The activity is terminated even when there was no calculation to pass back.
            this.Activity.Terminate();
        }
        /// <summary>
        /// Команда добавления в сравнение
        /// </summary>
        internal void OnAddComparisonCommand()
        {
            // The guard keeps a calculation from appearing twice. The list and the compare button
            // state are both notified after adding.
            if (!this.ListCreditCalculation.Contains(CurrentCreditCalc))
            {
                this.ListCreditCalculation.Add(CurrentCreditCalc);
                this.NotifyPropertyChanged(() => this.ListCreditCalculation);
                this.NotifyPropertyChanged(() => this.IsEnabledButtonCompare);
            }
        }
        /// <summary>
        /// Команда удаления из сравнения
        /// </summary>
        private void OnDeleteFromComparisonCommand()
        {
            // Only an item actually in the list is removed. Clearing the selection afterwards also
            // disables the delete button through the SelectedCalculationCompar setter.
            if (this.ListCreditCalculation.Contains(this.SelectedCalculationCompar))
            {
                this.ListCreditCalculation.Remove(this.SelectedCalculationCompar);
                this.NotifyPropertyChanged(() => this.ListCreditCalculation);

                this.SelectedCalculationCompar = null;
                this.NotifyPropertyChanged(() => this.SelectedCalculationCompar);
            }
        }
        /// <summary>
        /// Команда сброса результатов расчета
        /// </summary>
        internal void OnResetCalculation()
        {
            // The prompt appears only for a finished calculation not yet compared, and No is the
            // default answer passed to MessageBox.
            if (this.CurrentCreditCalc != null && !this.ListCreditCalculation.Contains(this.CurrentCreditCalc)
                && MessageBox.Show("Текущий вариант расчета кредита не был добавлен к сравнению.\nДобавить текущий расчет к сравнению?",
                "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No)
                == MessageBoxResult.Yes)
            {
                this.ListCreditCalculation.Add(this.CurrentCreditCalc);
                this.NotifyPropertyChanged(() => this.ListCreditCalculation);
                this.NotifyPropertyChanged(() => this.IsEnabledButtonCompare);
            }

            // Clearing the mode first matters. With IsFirstSelectedProduct null, the setters below
            // neither switch modes nor refilter and reselect the ID 0 entry, and
            // UpdatePropertyAndToolTip does nothing, so each field is zeroed without chain
            // effects.
            this.IsFirstSelectedProduct = null;
            this.CurrentProduct = null;
            this.CreditType = 0;
            this.Currency = null;
            this.MethodCredit = null;
            this.NumberPeriods = 0;
            this.PeriodType = 0;
            this.SumCredit = 0;
            this.MonthlyIncome = 0;
            this.MonthlyPayment = 0;
            this.PriceObject = 0;
            this.InitialPayment = 0;

            // The filter is marked dirty and ProductCollection is re-announced, so the next read
            // reapplies FiltredProductCollection with the cleared criteria.
            this.IsProductCollectionChanged = true;

            this.NotifyPropertyChanged(()=> this.ProductCollection);

            // IDCalc and the counters are not cleared here, so the next calculation still passes
            // the same CSID.
            this.ListParam.Clear();
            this.CurrentCreditCalc = null;
            this.GrafCollection.Clear();

            this.NotifyPropertyChanged(() => this.IsEnabledButtonResetCalculation);
        }
        /// <summary>
        /// Команда для печати графика погашения
        /// </summary>
        protected void OnPrintGrafPay()
        {
            IActivityParameters parameters = new ActivityParameters();
            RMasterReportActivity masterAct = new RMasterReportActivity(this.ScriptState);

            // The report gets the term converted by GetNumberPeriod and a unit class: 1 for
            // day-based types 1 to 4, 2 for month-based types 5 and 6, 3 for type 7, and 0
            // otherwise. Example: 2 periods of type 6 give PERIOD=6 and P_TYPE=2. Requires
            // CurrentCreditCalc to be set.
            decimal numberPeriod = this.GetNumberPeriod(this.CurrentCreditCalc.PeriodType, this.CurrentCreditCalc.NumberPeriods);
            int isYear = 0;
            switch (this.CurrentCreditCalc.PeriodType)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                    isYear = 1;
                    break;
                case 5:
                case 6:
                    isYear = 2;
                    break;
                case 7:
                    isYear = 3;
                    break;
            }

            masterAct.TemplateFormNameBase = "Шаблон Crystal";

            parameters.Add(new RNamedNullableValue("ShowFilter", new StringWrapper("ShowIfNecessary")));
            parameters.Add(new RNamedNullableValue("ReportName", new StringWrapper("GraphPaysCreditCalcPrint")));
            // ParametersString is a semicolon-separated key=value list built from the session ID,
            // the calculation number, the rate, the sum, the currency ID and the converted term.
            parameters.Add(new RNamedNullableValue("ParametersString", new StringWrapper(
                String.Format("CSID={0};CALC={1};RATE={2};SUMM={3};ACRC={4};PERIOD={5};P_TYPE={6}",
                this.IDCalc,
                this.NumberCalculation,
                this.CurrentCreditCalc.Rate,
                this.CurrentCreditCalc.SumCredit,
                this.CurrentCreditCalc.Currency.ID,
                numberPeriod,
                isYear))));
            parameters.Add(new RNamedNullableValue("CloseMasterWindowIfOk", new NumberWrapper(1)));
            parameters.Add(new RNamedNullableValue("ReportDir", new StringWrapper("Screen")));

            // The current activity is passed as the visual owner when it implements
            // IVisualActivity; otherwise the as operator yields null.
            masterAct.Start(parameters, this.Activity as IVisualActivity, "Ожидание завершения печати графика погашения");
        }

        #endregion

        #endregion

        #region Properties
        #region Id текущего расчета
        /// <summary>
        /// Id текущего расчета
        /// </summary>
        public decimal? IDCalc { get; set; }
        #endregion


        #region AllCalculation

        /// <summary>
        /// Получает или задает всего расчетов
        /// </summary>
        public int AllCalculation
        {
            get { return this._allCalculation; }
            set
            {
                this._allCalculation = value;

                this.NotifyPropertyChanged(() => this.AllCalculation);
            }
        }

        private int _allCalculation;

        #endregion

        #region NumberCalculation
        /// <summary>
        /// Получает или задает номер текущего расчета
        /// </summary>
        public int NumberCalculation
        {
            get { return this._numberCalculation; }
            set
            {
                this._numberCalculation = value;

                this.NotifyPropertyChanged(() => this.NumberCalculation);
            }
        }

        private int _numberCalculation;

        #endregion

        #region CreditType
        /// <summary>
        /// Choosing a positive type while no mode is set switches to parameter-first mode. In that
        /// mode every change refilters products and reselects the ID 0 entry, because the earlier
        /// product may no longer match. In product-first mode the CurrentProduct setter writes this
        /// value without refiltering.
        /// </summary>
        public int CreditType
        {
            get { return this._creditType; }
            set
            {
                this._creditType = value;
                if (this.IsFirstSelectedProduct == null && this._creditType > 0)
                    this.IsFirstSelectedProduct = false;
                if (this.IsFirstSelectedProduct == false)
                {
                    this.IsProductCollectionChanged = true;
                    this.NotifyPropertyChanged(() => this.ProductCollection);
                    // FirstOrDefault searches the full list, not the filtered view, so the ID 0
                    // entry is found even while the view hides other products.
                    this.CurrentProduct = this.ProductCollection.FirstOrDefault(p => p.ID == 0);
                }

                this.NotifyPropertyChanged(() => this.CreditType);
                this.NotifyPropertyChanged(() => this.IsEnableSelectingProducts);
            }
        }

        private int _creditType;

        #endregion

        #region Currency

        /// <summary>
        /// Получает или задает выбранную валюту
        /// </summary>
        [RValidateProperty]
        public ICurrency Currency
        {
            get { return this._currency; }
            set
            {
                // The currency's CRRM and CRCF feed CurrRange and CurrCoeff. A null currency
                // resets them to 0 and 1, so later divisions by CurrCoeff stay defined.
                this._currency = value;
                if (this._currency != null)
                {
                    this.CurrRange = this._currency.CRRM;
                    this.CurrCoeff = this._currency.CRCF;
                }
                else
                {
                    this.CurrRange = 0;
                    this.CurrCoeff = 1;
                }

                this.NotifyPropertyChanged(() => this.Currency);
                this.NotifyPropertyChanged(() => this.IsEnableSelectingProducts);

                // In parameter-first mode the currency narrows the product list and resets the
                // selection. In product-first mode the currency came from the product, so only the
                // calculation button is rechecked.
                if (this.IsFirstSelectedProduct != null)
                {
                    if (this.IsFirstSelectedProduct == false)
                    {
                        this.IsProductCollectionChanged = true;
                        this.NotifyPropertyChanged(() => this.ProductCollection);
                        this.CurrentProduct = this.ProductCollection.FirstOrDefault(p => p.ID == 0);
                    }
                    else
                        this.NotifyPropertyChanged(() => this.IsEnabledCalculationButton);
                }

                this.UpdatePropertyAndToolTip();

            }
        }

        private ICurrency _currency;

        #endregion

        #region CurrRange, CurrCoeff

        /// <summary>
        /// Получает или задает курс валюты
        /// </summary>
        public int CurrRange
        {
            get { return this._currRange; }
            set
            {
                this._currRange = value;

                this.NotifyPropertyChanged(() => this.CurrRange);
            }
        }

        /// <summary>
        /// Получает или задает коэф. валюты
        /// </summary>
        public decimal CurrCoeff
        {
            get { return this._currCoeff; }
            set
            {
                this._currCoeff = value;

                this.NotifyPropertyChanged(() => this.CurrCoeff);
            }
        }

        private int _currRange;

        private decimal _currCoeff;

        #endregion

        #region MethodCredit
        /// <summary>
        /// Получает или задает Способ расчета кредита 
        /// </summary>
        [RValidateProperty]
        public decimal? MethodCredit
        {
            get { return this._methodCredit; }
            set
            {
                // A new method re-evaluates every field's availability, then
                // UpdatePropertyAndToolTip zeroes the inputs the method does not use. Example in
                // parameter-first mode: method 1 zeroes NumberPeriods, PeriodType, MonthlyIncome
                // and PriceObject but keeps MonthlyPayment.
                this._methodCredit = value;

                this.NotifyPropertyChanged(() => this.MethodCredit);
                this.NotifyPropertyChanged(() => this.IsEnabledSumCredit);
                this.NotifyPropertyChanged(() => this.IsEnabledPeriodCredit);
                this.NotifyPropertyChanged(() => this.IsEnabledNumberPeriodCredit);
                this.NotifyPropertyChanged(() => this.IsEnabledMonthlyPayment);
                this.NotifyPropertyChanged(() => this.IsEnabledMonthlyIncome);
                this.NotifyPropertyChanged(() => this.IsEnabledPriceObject);
                this.NotifyPropertyChanged(() => this.IsEnableSelectingProducts);
                this.UpdatePropertyAndToolTip();
            }
        }

        private decimal? _methodCredit;

        #endregion

        #region NumberPeriod

        /// <summary>
        /// Получает или задает число периодов
        /// </summary>
        [RValidateProperty]
        public decimal NumberPeriods
        {
            get { return this._numberPeriods; }
            set
            {
                // A new count marks DateClose stale so its next read recomputes it. In
                // parameter-first mode the products are then refiltered, because the period test
                // compares against DateClose.
                this._numberPeriods = value;

                this.NotifyPropertyChanged(() => this.NumberPeriods);
                this.IsDateCloseNeedChanged = true;
                this.NotifyPropertyChanged(() => this.DateClose);
                this.NotifyPropertyChanged(() => this.IsEnableSelectingProducts);

                if (this.IsFirstSelectedProduct.HasValue)
                {
                    if (this.IsFirstSelectedProduct == false)
                    {
                        this.IsProductCollectionChanged = true;
                        this.NotifyPropertyChanged(() => this.ProductCollection);
                        this.CurrentProduct = this.ProductCollection.FirstOrDefault(p => p.ID == 0);
                    }
                    else
                        this.NotifyPropertyChanged(() => this.IsEnabledCalculationButton);
                }
            }
        }
        private decimal _numberPeriods;

        #endregion

        #region PeriodType

        /// <summary>
        /// Получает или задает тип периода
        /// </summary>
        [RValidateProperty]
        public int PeriodType
        {
            get { return this._periodType; }
            set
            {
                // The unit changes the close date the same way as the count, and it also toggles
                // the extra days field.
                this._periodType = value;

                this.NotifyPropertyChanged(() => this.PeriodType);
                this.IsDateCloseNeedChanged = true;
                this.NotifyPropertyChanged(() => this.DateClose);
                this.NotifyPropertyChanged(() => this.IsEnableSelectingProducts);
                this.NotifyPropertyChanged(() => this.IsEnabledAdditionalDaysCredit);

                if (this.IsFirstSelectedProduct.HasValue)
                {
                    if (this.IsFirstSelectedProduct == false)
                    {
                        this.IsProductCollectionChanged = true;
                        this.NotifyPropertyChanged(() => this.ProductCollection);
                        this.CurrentProduct = this.ProductCollection.FirstOrDefault(p => p.ID == 0);
                    }
                    else
                        this.NotifyPropertyChanged(() => this.IsEnabledCalculationButton);
                }
            }
        }

        private int _periodType;

        #endregion

        #region DateOpen, DateClose

        /// <summary>
        /// Получает или задает дату открытия
        /// </summary>
        public DateTime DateOpen
        {
            get { return this._dateOpen; }
            set
            {
                // A new opening date only marks the close date stale. Products are not refiltered
                // here.
                this._dateOpen = value;

                this.NotifyPropertyChanged(() => this.DateOpen);
                this.IsDateCloseNeedChanged = true;
                this.NotifyPropertyChanged(() => this.DateClose);
            }
        }

        /// <summary>
        /// Получает или задает дату закрытия
        /// </summary>
        public DateTime DateClose
        {
            get
            {
                // The close date is computed lazily from DateOpen, PeriodType and NumberPeriods
                // once a setter has flagged it. Example: opening date D, type 6 and 3 periods give
                // D plus 9 months. A value written through the setter lasts only until one of
                // those inputs flags a recompute.
                if (this.IsDateCloseNeedChanged)
                {
                    this._dateClose = this.GetDateClose(
                        this.DateOpen,
                        this.PeriodType,
                        this.NumberPeriods,
                        0
                        );
                    this.IsDateCloseNeedChanged = false;
                }

                return this._dateClose;
            }
            set
            {
                this._dateClose = value;

                this.NotifyPropertyChanged(() => this.DateClose);
            }
        }

        private DateTime _dateOpen;

        /// <summary>
        /// Set by the DateOpen, NumberPeriods and PeriodType setters, and cleared by the DateClose
        /// getter after recomputing.
        /// </summary>
        private bool IsDateCloseNeedChanged { get; set; }

        private DateTime _dateClose;

        #endregion

        #region SumCredit

        /// <summary>
        /// Получает или задает сумму кредита
        /// </summary>
        [RValidateProperty]
        public decimal SumCredit
        {
            get { return this._sumCredit; }
            set
            {
                // In parameter-first mode each new sum refilters products against their minimum
                // and maximum sums and reselects the ID 0 entry.
                this._sumCredit = value;

                this.NotifyPropertyChanged(() => this.SumCredit);
                this.NotifyPropertyChanged(() => this.IsEnableSelectingProducts);

                if (this.IsFirstSelectedProduct.HasValue)
                {
                    if (this.IsFirstSelectedProduct == false)
                    {
                        this.IsProductCollectionChanged = true;
                        this.NotifyPropertyChanged(() => this.ProductCollection);
                        this.CurrentProduct = this.ProductCollection.FirstOrDefault(p => p.ID == 0);
                    }
                    else
                        this.NotifyPropertyChanged(() => this.IsEnabledCalculationButton);
                }
            }
        }

        private decimal _sumCredit;

        #endregion

        #region MonthlyIncome

        /// <summary>
        /// Получает или задает ежемесячный доход
        /// </summary>
        [RValidateProperty]
        public decimal MonthlyIncome
        {
            get { return this._monthlyIncome; }
            set
            {
                // MonthlyPayment is re-announced because its limit in VirtCheckValue is a
                // percentage of the income.
                this._monthlyIncome = value;

                this.NotifyPropertyChanged(() => this.MonthlyIncome);
                this.NotifyPropertyChanged(() => this.MonthlyPayment);
            }
        }

        private decimal _monthlyIncome;

        #endregion

        #region MonthlyPayment
        /// <summary>
        /// Получает или задает ежемесячный платеж
        /// </summary>
        [RValidateProperty]
        public decimal MonthlyPayment
        {
            get { return this._monthlyPayment; }
            set
            {
                this._monthlyPayment = value;

                this.NotifyPropertyChanged(() => this.MonthlyPayment);
                this.NotifyPropertyChanged(() => this.IsEnableSelectingProducts);
                this.NotifyPropertyChanged(() => this.IsEnabledCalculationButton);
            }
        }

        private decimal _monthlyPayment;

        #endregion

        #region PriceObject
        /// <summary>
        /// Получает или задает Цену приобретаемого объекта
        /// </summary>
        [RValidateProperty]
        public decimal PriceObject
        {
            get { return this._priceObject; }
            set
            {
                // The credit sum follows price minus initial payment. Example: price 1000000 with
                // initial payment 200000 gives SumCredit 800000, and a price of zero or less gives
                // 0. Going through the SumCredit setter also runs its refiltering.
                this._priceObject = value;
                if (value > 0)
                    this.SumCredit = this.PriceObject - this._initialPayment;
                else
                    this.SumCredit = 0;

                this.NotifyPropertyChanged(() => this.PriceObject);
            }
        }

        private decimal _priceObject;

        #endregion

        #region Rate

        /// <summary>
        /// Получает ставку операций по кредиту
        /// </summary>
        public decimal Rate
        {
            get
            {
                // The rate is 0 with no product, the ID 0 entry, or no currency. Otherwise it is
                // fetched through CreditRateAdapter for the product, its loan-debt account type
                // and the currency, but only while IsRateNeedChanged is set by the CurrentProduct
                // setter. A null result becomes 0.
                if (this.CurrentProduct == null || this.CurrentProduct.ID == 0 || this.Currency == null)
                    this._rate = 0;
                else
                {

                    if (this.IsRateNeedChanged)
                    {
                        CreditRateAdapter rateAdapter = new CreditRateAdapter(this.CurrentProduct.ID, this.CurrentProduct.AccountCollection.First(a => a.IsLoanDebtAccount).AccountType.ID, this.Currency.ID);
                        rateAdapter.Execute();
                        this._rate = rateAdapter.Exist ?? 0;
                        this.IsRateNeedChanged = false;
                    }
                }

                return this._rate;
            }
        }

        private bool IsRateNeedChanged { get; set; }

        private decimal _rate;

        #endregion

        #region InitialPayment

        /// <summary>
        /// Получает или задает Первоначальный взнос
        /// </summary>
        [RValidateProperty]
        public decimal InitialPayment
        {
            get { return this._initialPayment; }
            set
            {
                // Backing fields are written directly so the amount and percent setters never call
                // each other. Example: 200000 of a 1000000 price gives 20 percent and a sum of
                // 800000. With no price, the percent and the sum are left as they were.
                this._initialPayment = value;
                if (this.PriceObject > 0)
                    this._initialPaymentPercent = value * 100 / this.PriceObject;
                if (this.PriceObject > 0)
                    this.SumCredit = this.PriceObject - this._initialPayment;

                this.NotifyPropertyChanged(() => this.InitialPayment);
                this.NotifyPropertyChanged(() => this.InitialPaymentPercent);
            }
        }

        private decimal _initialPayment;

        #endregion

        #region InitialPaymentPercent

        /// <summary>
        /// Получает или задает Первоначальный взнос (в процентах)
        /// </summary>
        [RValidateProperty]
        public decimal InitialPaymentPercent
        {
            get { return this._initialPaymentPercent; }
            set
            {
                this._initialPaymentPercent = value;
                // The percent is turned back into an amount. Example: 15 percent of 2000000 is
                // 300000, which leaves a sum of 1700000. With a price of 0 the amount becomes 0
                // and the sum is not touched.
                this._initialPayment = this.InitialPaymentPercent * this.PriceObject / 100;
                if (this.PriceObject > 0)
                    this.SumCredit = this.PriceObject - this._initialPayment;

                this.NotifyPropertyChanged(() => this.InitialPaymentPercent);
                this.NotifyPropertyChanged(() => this.InitialPayment);
            }
        }

        private decimal _initialPaymentPercent;

        #endregion

        #region RbpCollection

        /// <summary>
        /// Получает или задает коллекцию РБП
        /// </summary>
        public List<RProductBase> ProductCollection
        {
            get
            {
                // The list is loaded once from IndividualProductCollection at ODDT. An ID 0 entry
                // named as "no bank product defined" is added, and everything is sorted by name
                // into a plain list.
                if (this._productCollection == null)
                {
                    IndividualProductCollection productCollectionNew = new IndividualProductCollection(this.ScriptState.ODDT);
                    productCollectionNew.Load();
                    productCollectionNew.Add(new RProductBase(0, 170));
                    productCollectionNew.First(p => p.ID == 0).New = true;
                    productCollectionNew.First(p => p.ID == 0).Name = "<БАНКОВСКИЙ ПРОДУКТ НЕ ОПРЕДЕЛЕН>";
                    this._productCollection = new List<RProductBase>(productCollectionNew.OrderBy(pr => pr.Name));
                }
                // The filter is reapplied only after a setter marks it dirty. The returned list
                // always holds every product, and bound selectors see the filtered default view.
                if (this._productCollection != null && this.IsProductCollectionChanged)
                {
                    this.FiltredProductCollection();
                    this.IsProductCollectionChanged = false;
                }
                return this._productCollection;
            }
            set
            {
                this._productCollection = value;
                this.NotifyPropertyChanged(()=>this.ProductCollection);
            }
        }

        /// <summary>
        /// Set by the setters that change filter criteria, and cleared once the filter has been
        /// reapplied.
        /// </summary>
        private bool IsProductCollectionChanged { get; set; }

        #endregion

        #region MaxPartOfProfit

        /// <summary>
        /// Получает максимальную часть от ежемесячного дохода
        /// </summary>
        public decimal MaxPartOfProfit
        {
            get
            {
                // The limit is read from the MaxPartOfProfit user collection. A single entry whose
                // name parses as a decimal supplies the percentage, and a single unparsable entry
                // gives 100. With any other count, or a parsed value of zero or less, the field
                // stays non-positive and the next read looks again.
                if (this._maxPartOfProfit <= 0)
                {
                    IUserCollection propertiesCollection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.MaxPartOfProfit);
                    if (propertiesCollection.Count == 1 && !decimal.TryParse(propertiesCollection[0].Name, out this._maxPartOfProfit))
                        this._maxPartOfProfit = 100;
                }
                return this._maxPartOfProfit;
            }
        }

        private decimal _maxPartOfProfit;

        #endregion

        #region MaxPartOfPrice

        /// <summary>
        /// Получает максимальную часть от стоимости приобретаемого объекта
        /// </summary>
        public decimal MaxPartOfPrice
        {
            get
            {
                // Read the same way as MaxPartOfProfit, from the MaxPartOfPrice user collection,
                // with 100 for an unparsable single entry.
                if (this._maxPartOfPrice <= 0)
                {
                    IUserCollection propertiesCollection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.MaxPartOfPrice);
                    if (propertiesCollection.Count == 1 && !decimal.TryParse(propertiesCollection[0].Name, out this._maxPartOfPrice))
                        this._maxPartOfPrice = 100;
                }
                return this._maxPartOfPrice;
            }
        }

        private decimal _maxPartOfPrice;

        #endregion

        #region MaxSumCredit

        public decimal? MaxSumCredit
        {
            get
            {
                // Product sum limits apply only in product-first mode with a real product. A
                // maximum that is null or not positive means no upper bound and yields null.
                if (this.IsFirstSelectedProduct == null || this.IsFirstSelectedProduct == false || this.CurrentProduct.ID <= 0
                    || this.CurrentProduct.CreditProductPart.CreditMaxSum == null || this.CurrentProduct.CreditProductPart.CreditMaxSum <= 0)
                    return null;

                return this.CurrentProduct.CreditProductPart.CreditMaxSum;
            }
        }

        #endregion

        #region MinSumCredit

        public decimal? MinSumCredit
        {
            get
            {
                // Outside product-first mode this falls back to 0 instead of null. VirtCheckValue
                // treats 0 like null, as no lower bound beyond zero.
                if (this.IsFirstSelectedProduct == null || this.IsFirstSelectedProduct == false || this.CurrentProduct.ID <= 0
                    || this.CurrentProduct.CreditProductPart.CreditMinSum == null)
                    return 0;

                return this.CurrentProduct.CreditProductPart.CreditMinSum;
            }
        }

        #endregion

        #region MaxNumberPeriod

        public decimal? MaxNumberPeriod
        {
            get
            {
                // Term limits are unit counts in the product's own unit. The CurrentProduct setter
                // sets PeriodType from that product's minimal, or else maximal, period unit, so
                // NumberPeriods is entered in the same unit. Null means no limit.
                if (this.IsFirstSelectedProduct == null || this.IsFirstSelectedProduct == false || string.IsNullOrEmpty(this.CurrentProduct.MaximalPeriodOfAgree.PeriodUnitTypeID)
                    || this.CurrentProduct.MaximalPeriodOfAgree.PeriodUnitCount <= 0)
                    return null;

                return this.CurrentProduct.MaximalPeriodOfAgree.PeriodUnitCount;
            }
        }

        #endregion

        #region MinNumberPeriod

        public decimal? MinNumberPeriod
        {
            get
            {
                if (this.IsFirstSelectedProduct == null || this.IsFirstSelectedProduct == false || string.IsNullOrEmpty(this.CurrentProduct.MinimalPeriodOfAgree.PeriodUnitTypeID)
                    || this.CurrentProduct.MinimalPeriodOfAgree.PeriodUnitCount <= 0)
                    return null;

                return this.CurrentProduct.MinimalPeriodOfAgree.PeriodUnitCount;
            }
        }

        #endregion

        #region CurrentProduct

        /// <summary>
        /// Получает или задает текущий выбранный РБП
        /// </summary>
        public RProductBase CurrentProduct
        {
            get { return this._currentProduct; }
            set
            {
                // In product-first mode, or before any mode is set, picking a real product
                // switches to product-first mode and fills the type, currency, method and unit
                // from the product. The mode is set to true before CreditType, because with a null
                // mode the CreditType setter would switch to parameter-first.
                this._currentProduct = value;
                this.NotifyPropertyChanged(() => this.CurrentProduct);

                if (this.IsFirstSelectedProduct == null || this.IsFirstSelectedProduct == true)
                {
                    if (this._currentProduct != null && this._currentProduct.ID > 0)
                    {
                        this.IsFirstSelectedProduct = true;
                        int intNumber;
                        // The type is read from product property "14" as an integer. A missing or
                        // non-integer value falls back to 4, the same type under which
                        // FiltredProductCollection accepts products lacking that property.
                        this.CreditType = this._currentProduct["14"].Value != null
                            && int.TryParse(this.CurrentProduct["14"].Value.ToString(), out intNumber) ? intNumber : 4;
                        this.Currency = this._currentProduct.Currency;
                        // Clearing the method lets IsEnabledNumberPeriodCredit, which in
                        // product-first mode tests for no method, open the term for typing.
                        this.MethodCredit = null;

                        if (!string.IsNullOrEmpty(this._currentProduct.MinimalPeriodOfAgree.PeriodUnitTypeID))
                            this.PeriodType = this._currentProduct.MinimalPeriodOfAgree.PeriodUnitType.ID;
                        else if (!string.IsNullOrEmpty(this._currentProduct.MaximalPeriodOfAgree.PeriodUnitTypeID))
                            this.PeriodType = this._currentProduct.MaximalPeriodOfAgree.PeriodUnitType.ID;
                    }
                }

                if (this.IsFirstSelectedProduct == true)
                {
                    this.UpdatePropertyAndToolTip();
                }

                this.NotifyPropertyChanged(() => this.IsEnabledPeriodCredit);
                this.NotifyPropertyChanged(() => this.IsEnabledNumberPeriodCredit);

                // Every product change, including choosing the ID 0 entry, marks the rate stale
                // and re-announces Rate, so a bound display fetches it again through the getter.
                this.IsRateNeedChanged = true;
                this.NotifyPropertyChanged(() => this.Rate);
                this.NotifyPropertyChanged(() => this.IsEnabledCalculationButton);
            }
        }

        private RProductBase _currentProduct;

        #endregion

        #region CurrentCreditCalc

        /// <summary>
        /// Получает или задает текущий кредитный расчет для кнопок "График погашения", "Добавить к сравнению"
        /// </summary>
        public CreditCalculatorData CurrentCreditCalc
        {
            get { return this._currentCreditCalc; }
            set
            {
                // Announcing IsEnabledButtonCompare here keeps the compare button in step with
                // each new or cleared result.
                this._currentCreditCalc = value;
                this.NotifyPropertyChanged(() => this.CurrentCreditCalc);
                this.NotifyPropertyChanged(() => this.IsEnabledButtonCompare);
            }
        }

        private CreditCalculatorData _currentCreditCalc;

        #endregion

        #region SelectedCalculationCompar

        /// <summary>
        /// Получает или задает выбранный кредитный расчет в списке для "Удалить из сравнения"
        /// </summary>
        public CreditCalculatorData SelectedCalculationCompar
        {
            get { return this._selectedCalculationCompar; }
            set
            {
                this._selectedCalculationCompar = value;
                this.NotifyPropertyChanged(() => this.SelectedCalculationCompar);
                this.NotifyPropertyChanged(() => this.IsEnabledButtonDeleteFromComparison);
            }
        }

        private CreditCalculatorData _selectedCalculationCompar;

        #endregion

        #region CurrencyCollection
        /// <summary>
        /// Коллекция валют.
        /// </summary>
        public RCurrencyCollection CurrencyCollection
        {
            get
            {
                if (this._currencyCollection == null)
                {
                    // Currencies are loaded once through CurrencyExistProductCollection at ODDT
                    // and wrapped in an RCurrencyCollection.
                    CurrencyExistProductCollection collection = new CurrencyExistProductCollection(this.ScriptState.ODDT);
                    collection.Load();
                    this._currencyCollection = new RCurrencyCollection(collection);
                }

                return this._currencyCollection;
            }
        }

        private RCurrencyCollection _currencyCollection;

        #endregion

        #region ListTimeInterval
        /// <summary>
        /// Получает коллекцию единиц времени
        /// </summary>
        public List<IStandardCollectionItem> ListTimeInterval
        {
            get
            {
                if (this._listTimeInterval == null)
                {
                    // Loaded once. Item IDs serve as the PeriodType codes used by the period
                    // helpers, and StringID is matched against product unit type IDs and written
                    // into the loan request term.
                    this._listTimeInterval = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.sctTimeInterval);
                }

                return this._listTimeInterval;
            }
        }

        private List<IStandardCollectionItem> _listTimeInterval;
        #endregion

        #region ListCreditType
        /// <summary>
        /// Получает коллекцию типов кредита
        /// </summary>
        public List<IStandardCollectionItem> ListCreditType
        {
            get
            {
                if (this._listCreditType == null)
                {
                    this._listCreditType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.sctLoanAndDebitPlan);
                }

                return this._listCreditType;
            }
        }

        private List<IStandardCollectionItem> _listCreditType;
        #endregion

        #region DicMethodCredit
        public Dictionary<decimal, string> DicMethodCredit
        {
            get
            {
                // Keys are the MethodCredit values used throughout: 0 by credit amount, 1 by
                // payment, 2 by income, 3 by the price of the pledged object.
                if (this._dicMethodCredit == null)
                    this._dicMethodCredit = new Dictionary<decimal, string>()
                        {
                            { 0, "По размеру кредита" },
                            { 1, "По размеру платежа" },
                            { 2, "По размеру дохода" },
                            { 3, "По стоимости залогового объекта" }                            
                        };
                return this._dicMethodCredit;
            }
        }

        private Dictionary<decimal, string> _dicMethodCredit;
        #endregion

        private List<RProductBase> _productCollection;
        #region ListParam

        /// <summary>
        /// Получает или задает список параметров на втоной вкладке "История расчетов"
        /// </summary>
        public ObservableCollection<object> ListParam
        {
            get
            {
                if (this._listParam == null)
                {
                    this._listParam = new ObservableCollection<object>();
                }

                return this._listParam;
            }
            set
            {
                this._listParam = value;

                this.NotifyPropertyChanged(() => this.ListParam);
            }
        }

        private ObservableCollection<object> _listParam;
        #endregion
        #region ListCreditCalculation

        /// <summary>
        /// Получает или задает список кредитов-калькуляций на втором вкладке "История расчетов"
        /// </summary>
        public ObservableCollection<CreditCalculatorData> ListCreditCalculation
        {
            get
            {
                if (this._listCreditCalculation == null)
                {
                    this._listCreditCalculation = new ObservableCollection<CreditCalculatorData>();
                }

                return this._listCreditCalculation;
            }
            set
            {
                this._listCreditCalculation = value;

                this.NotifyPropertyChanged(() => this.ListCreditCalculation);
            }
        }

        private ObservableCollection<CreditCalculatorData> _listCreditCalculation;

        #endregion

        #region GrafCollection

        /// <summary>
        /// Получает или задает результат расчетов для графика погашения кредита
        /// </summary>
        public ObservableCollection<object> GrafCollection
        {
            get
            {
                // Created on first read so the Clear and Add calls in the calculation and reset
                // methods never meet null.
                if (this._grafCollection == null)
                {
                    this._grafCollection = new ObservableCollection<object>();
                }

                return this._grafCollection;
            }
            set
            {
                this._grafCollection = value;

                this.NotifyPropertyChanged(() => this.GrafCollection);
                // Replacing the collection changes its count, which drives the reset button.
                this.NotifyPropertyChanged(() => this.IsEnabledButtonResetCalculation);
            }
        }

        private ObservableCollection<object> _grafCollection;

        #endregion

        #region  Warning

        public bool IsShowWarning
        {
            get { return this._isShowWarning; }
            set
            {
                this._isShowWarning = value;
                this.NotifyPropertyChanged(() => this.IsShowWarning);
            }
        }

        private bool _isShowWarning;

        #endregion
        #region IsFirstSelectedProduct
        public bool? IsFirstSelectedProduct
        {
            get { return this._isFirstSelectedProduct; }
            set
            {
                // Every visibility and availability property that depends on the mode is
                // re-announced, then UpdatePropertyAndToolTip refreshes or zeroes the inputs for
                // the new mode.
                this._isFirstSelectedProduct = value;
                this.NotifyPropertyChanged(() => this.IsFirstSelectedProduct);
                this.NotifyPropertyChanged(() => this.IsEnableSelectingProducts);
                this.NotifyPropertyChanged(() => this.IsShowMainParametersCredit);
                this.NotifyPropertyChanged(() => this.IsShowCreditType);
                this.NotifyPropertyChanged(() => this.IsShowParametersCredit);
                this.NotifyPropertyChanged(() => this.IsEnabledPeriodCredit);
                this.NotifyPropertyChanged(() => this.IsEnabledNumberPeriodCredit);
                this.UpdatePropertyAndToolTip();
            }
        }
        public bool IsShowMainParametersCredit
        {
            get
            {
                // True only in parameter-first mode, where type, currency and method are entered
                // by hand and validated.
                if (this.IsFirstSelectedProduct != null)
                    return (bool)!this.IsFirstSelectedProduct;
                return false;
            }
        }
        public bool IsShowCreditType
        {
            // The credit type stays visible before any choice and in parameter-first mode, and is
            // hidden once a product was picked first.
            get { return (this._isFirstSelectedProduct.HasValue ? (bool)!this._isFirstSelectedProduct : true); }
        }
        public bool IsShowParametersCredit
        {
            // Parameters appear once either mode is chosen.
            get { return this._isFirstSelectedProduct.HasValue; }
        }
        private bool? _isFirstSelectedProduct;
        #endregion

        #region Comparation

        /// <summary>
        /// Определяет выбрано ли сравнение
        /// </summary>
        public bool IsSelectedComparison
        {
            get { return this._isSelectedComparison; }
            set
            {
                this._isSelectedComparison = value;
                this.NotifyPropertyChanged(() => this.IsSelectedComparison);
            }
        }

        private bool _isSelectedComparison;

        #endregion
        #region ToolTips
        public string ToolTipInitialPayment
        {
            get
            {
                // Both tooltips are rebuilt on each read from the current MaxPartOfPrice and
                // MaxPartOfProfit.
                return "Минимальный первоначальный взнос должен составлять не более " + this.MaxPartOfPrice + "% от стоимости приобретаемого объекта.";
            }
        }
        public string ToolTipMonthlyPayment
        {
            get
            {
                return "Ежемесячный платеж не должен превышать " + this.MaxPartOfProfit + "% от суммы ежемесячного дохода.";
            }
        }
        #endregion
        #region Commands
        /// <summary>
        /// Adds property-specific checks to the base ones. Each check here runs only while its
        /// field is in use for the current mode and method.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errorCollection = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "Currency":
                    if (IsShowMainParametersCredit && Currency == null)
                    {
                        IError error = new RError("Text", "Не выбрана валюта кредита");
                        errorCollection.Add(error);
                    }
                    break;
                case "MethodCredit":
                    if (!IsShowMainParametersCredit)
                        break;
                    if (this.MethodCredit == null || this.MethodCredit < 0)
                    {
                        IError error = new RError("Text", "Не выбран способ расчета кредита");
                        errorCollection.Add(error);
                    }
                    break;
                case "NumberPeriods":
                    if (this.IsEnabledNumberPeriodCredit)
                    {
                        // Example: limits 3 and 36 with 48 periods give "must be greater than 3
                        // and less than 36". With no product limits and a count of 0, the message
                        // says the term is missing and must be greater than 0.
                        if (this.NumberPeriods == 0 || (this.MinNumberPeriod != null && this.NumberPeriods < this.MinNumberPeriod) || (this.MaxNumberPeriod != null && this.NumberPeriods > this.MaxNumberPeriod))
                        {
                            string text = (NumberPeriods == 0 ? "Не задан срок кредита.\n" : "");
                            text += (MinNumberPeriod == null || MinNumberPeriod <= 0 ? "Срок кредита должен быть больше 0" : "Срок кредита должен быть больше " + MinNumberPeriod);
                            text += (MaxNumberPeriod == null || MaxNumberPeriod <= 0 ? "." : " и меньше " + MaxNumberPeriod + ".");
                            IError error = new RError("Text", text);
                            errorCollection.Add(error);
                        }
                    }
                    break;
                case "PeriodType":
                    if (IsEnabledNumberPeriodCredit && PeriodType < 1)
                    {
                        IError error = new RError("Text", "Не задан тип периода кредитования");
                        errorCollection.Add(error);
                    }
                    break;
                case "SumCredit":
                    if (this.IsEnabledSumCredit)
                    {
                        if (this.SumCredit == 0 || (this.MinSumCredit != null && this.SumCredit < this.MinSumCredit) ||
                            (this.MaxSumCredit != null && this.SumCredit > this.MaxSumCredit))
                        {
                            string text = (SumCredit == 0 ? "Не задана сумма кредита.\n" : "");
                            text += (MinSumCredit == null || MinSumCredit <= 0 ? "Сумма кредита должна быть больше 0" : "Сумма кредита должна быть больше " + MinSumCredit);
                            text += (MaxSumCredit == null || MaxSumCredit <= 0 ? "." : " и меньше " + MaxSumCredit + ".");
                            IError error = new RError("Text", text);
                            errorCollection.Add(error);
                        }
                    }
                    break;
                case "MonthlyPayment":
                    if (IsEnabledMonthlyPayment)
                    {
                        // The cap is MaxPartOfProfit percent of income. Example: 50 percent of
                        // 80000 is 40000, so under method 2 a payment of 45000 fails, while under
                        // method 1 only a zero payment fails.
                        decimal partOfProfit = this.MaxPartOfProfit * this.MonthlyIncome / 100;
                        if (this.MonthlyPayment == 0 || (this.MethodCredit != null && this.MethodCredit == 2 && MonthlyPayment > partOfProfit))
                        {
                            string text = (MonthlyPayment == 0 ? "Ежемесячный платеж не задан" : "");
                            if (this.MethodCredit != null && this.MethodCredit == 2 && MonthlyPayment > partOfProfit)
                            {
                                var paymentLimit = this.MaxPartOfProfit * this.MonthlyIncome / 100;
                                text += "Ежемесячный платёж не должен превышать " + paymentLimit + " (" + this.MaxPartOfProfit + "% от ежемесячного дохода).";
                            }
                            IError error = new RError("Text", text);
                            errorCollection.Add(error);

                        }
                    }
                    break;
                case "MonthlyIncome":
                    if (IsEnabledMonthlyIncome && MonthlyIncome == 0)
                    {
                        {
                            IError error = new RError("Text", "Не задан ежемесячный доход.");
                            errorCollection.Add(error);
                        }
                    }
                    break;
                case "PriceObject":
                    if (IsEnabledPriceObject && PriceObject == 0)
                    {
                        IError error = new RError("Text", "Не задана стоимость приобретения залогового объекта.");
                        errorCollection.Add(error);
                    }
                    break;
                case "InitialPayment":
                    if (IsEnabledPriceObject)
                    {
                        // Example: MaxPartOfPrice 30 and price 1000000 cap the initial payment at
                        // 300000. The percent case below checks the same bound directly against
                        // 30.
                        decimal part = MaxPartOfPrice * (PriceObject) / 100;
                        if (InitialPayment > part)
                        {
                            IError error = new RError("Text", "Первоначальный взнос не должен превышать " + part + " (" + this.MaxPartOfPrice + "% от стоимости залогового объекта).");
                            errorCollection.Add(error);
                        }
                    }
                    break;
                case "InitialPaymentPercent":
                    if (IsEnabledPriceObject)
                    {
                        if (InitialPaymentPercent > this.MaxPartOfPrice)
                        {
                            IError error = new RError("Text", "Первоначальный взснос не должен превышать " + this.MaxPartOfPrice + "% от стоимости залогового объекта.");
                            errorCollection.Add(error);
                        }
                    }
                    break;
                default:
                    break;
            }

            return errorCollection;
        }

        /// <summary>
        /// Возвращает или задает команду закрытия окна.
        /// </summary>
        public ICommand CloseCommand
        {
            // Each read of a command property creates a new RDelegateCommand that wraps the
            // matching handler.
            get { return new RDelegateCommand(() => this.OnCloseCommand()); }
        }

        /// <summary>
        /// Возвращает или задает команду расчета.
        /// </summary>
        public ICommand CaltulationCommand
        {
            get { return new RDelegateCommand(() => this.OnCalculationCommand()); }
        }

        /// <summary>
        /// Возвращает или задает команду добавления в сравнение.
        /// </summary>
        public ICommand AddComparisonCommand
        {
            get { return new RDelegateCommand(() => this.OnAddComparisonCommand()); }
        }

        /// <summary>
        /// Возвращает или задает команду создания заявки на на кредит.
        /// </summary>
        public ICommand CreationRequest
        {
            get { return new RDelegateCommand(() => this.OnCreationRequest()); }
        }

        /// <summary>
        /// Возвращает или задает команду сброса резульатов расчета.
        /// </summary>
        public ICommand ResetCalculation
        {
            get { return new RDelegateCommand(() => this.OnResetCalculation()); }
        }

        /// <summary>
        /// Возвращает или задает команду печати графика погашения.
        /// </summary>
        public ICommand PrintGrafPay
        {
            get { return new RDelegateCommand(() => this.OnPrintGrafPay()); }
        }

        /// <summary>
        /// Возвращает или задает команду удаления графика из сравнения.
        /// </summary>
        public ICommand DeleteFromComparisonCommand
        {
            get { return new RDelegateCommand(() => this.OnDeleteFromComparisonCommand()); }
        }

        #endregion

        #endregion
        /// <summary>
        /// In product-first mode this re-announces the limits and values so bound validation and
        /// tooltips pick up the new product. In parameter-first mode it re-announces each input the
        /// current method uses and zeroes each one it does not, through the setters so their own
        /// chains run. With no mode it does nothing.
        /// </summary>
        protected void UpdatePropertyAndToolTip()
        {
            if (this.IsFirstSelectedProduct == true)
            {
                this.NotifyPropertyChanged(() => this.MinSumCredit);
                this.NotifyPropertyChanged(() => this.MaxSumCredit);
                this.NotifyPropertyChanged(() => this.SumCredit);

                this.NotifyPropertyChanged(() => this.MinNumberPeriod);
                this.NotifyPropertyChanged(() => this.MaxNumberPeriod);
                this.NotifyPropertyChanged(() => this.NumberPeriods);

                this.NotifyPropertyChanged(() => this.PeriodType);
            }
            else if (this.IsFirstSelectedProduct == false)
            {
                if (this.IsShowMainParametersCredit)
                {
                    this.NotifyPropertyChanged(() => this.Currency);
                    this.NotifyPropertyChanged(() => this.MethodCredit);
                }

                if (this.IsEnabledSumCredit)
                {
                    this.NotifyPropertyChanged(() => this.MinSumCredit);
                    this.NotifyPropertyChanged(() => this.MaxSumCredit);
                    this.NotifyPropertyChanged(() => this.SumCredit);
                }
                else
                    this.SumCredit = 0;

                if (this.IsEnabledNumberPeriodCredit)
                {
                    this.NotifyPropertyChanged(() => this.MinNumberPeriod);
                    this.NotifyPropertyChanged(() => this.MaxNumberPeriod);
                    this.NotifyPropertyChanged(() => this.NumberPeriods);
                }
                else
                    this.NumberPeriods = 0;

                if (this.IsEnabledPeriodCredit)
                {
                    this.NotifyPropertyChanged(() => this.PeriodType);
                }
                else
                    this.PeriodType = 0;

                if (this.IsEnabledMonthlyIncome)
                {
                    this.NotifyPropertyChanged(() => this.MonthlyIncome);
                    this.NotifyPropertyChanged(() => this.MonthlyPayment);
                }
                else
                {
                    // Under method 1 the payment stays and the income is cleared. Under methods 0
                    // and 3 both are cleared.
                    if (!this.IsEnabledMonthlyPayment)
                        this.MonthlyPayment = 0;
                    this.MonthlyIncome = 0;
                }

                if (this.IsEnabledPriceObject)
                {
                    this.NotifyPropertyChanged(() => this.PriceObject);
                    this.NotifyPropertyChanged(() => this.InitialPayment);
                    this.NotifyPropertyChanged(() => this.InitialPaymentPercent);

                }
                else
                {
                    this.PriceObject = 0;
                    // Clearing the percent also clears the initial payment amount, since the
                    // percent setter recomputes it from the price, which is already 0.
                    this.InitialPaymentPercent = 0;
                }
            }
        }

        /// <summary>
        /// Расчет даты закрытия
        /// </summary>
        /// <param name="dateOpen">Дата открытия</param>
        /// <param name="periodType">Тип периода</param>
        /// <param name="numberPeriod">Число периодов</param>
        /// <param name="addDays">Дополнительные дни</param>
        /// <returns></returns>
        private DateTime GetDateClose(DateTime dateOpen, int periodType, decimal numberPeriod, decimal addDays)
        {
            // Types 1 to 4 add days, types 5 and 6 add months and type 7 adds years, after
            // GetNumberPeriod converts the count. Month and year counts are truncated by the int
            // cast, so 1.5 months adds 1 month. Type 0 or an unknown type returns the opening date
            // unchanged. Example: 3 periods of type 3 add 30 days.
            DateTime res = dateOpen;

            decimal num = this.GetNumberPeriod(periodType, numberPeriod);

            switch (periodType)
            {
                case 1://днй
                case 2://неделя
                case 3://декада
                case 4://полумесяц
                    res = dateOpen.AddDays((double)num);
                    break;
                case 5://месяц
                case 6://квартал
                    res = dateOpen.AddMonths((int)num);
                    break;
                case 7://год
                    res = dateOpen.AddYears((int)num);
                    break;
            }

            return res;
        }
        /// <summary>
        /// Расчет числа периодов
        /// </summary>
        /// <param name="periodType">Тип периода</param>
        /// <param name="numberPeriod">Число периодов</param>
        /// <returns></returns>
        private decimal GetNumberPeriod(int periodType, decimal numberPeriod)
        {
            // Counts are converted to the base unit of their group: type 2 times 7, type 3 times
            // 10 and type 4 times 15 into days, and type 6 times 3 into months. Types 1, 5 and 7
            // pass through, and unknown types give 0.
            decimal res = 0;

            switch (periodType)
            {
                case 1://днй
                case 5://месяц
                case 7://год
                    res = numberPeriod;
                    break;
                case 2://неделя
                    res = numberPeriod * 7;
                    break;
                case 3://декада
                    res = numberPeriod * 10;
                    break;
                case 4://полумесяц
                    res = numberPeriod * 15;
                    break;
                case 6://квартал
                    res = numberPeriod * 3;
                    break;
            }

            return res;
        }
        private void FiltredProductCollection()
        {
            // The filter goes on the WPF default view of the product list, which bound selectors
            // share, so products are hidden without being removed. Assigning Filter refreshes the
            // view, and the predicate reads the current field values each time it runs.
            var view = ((CollectionView)CollectionViewSource.GetDefaultView(this._productCollection));

            var filter = new Predicate<object>(obj =>
            {
                var prod = (RProductBase)obj;

                bool boolTypeCredit;
                if (this.CreditType > 0)
                {
                    // Type test: a product passes when the text of property "14" contains the
                    // chosen type number as a substring. Products without that property pass only
                    // as the ID 0 entry or when type 4 is chosen.
                    if ((prod["14"].Value != null && prod["14"].Value.ToString().Contains(this.CreditType.ToString()))
                        || (prod["14"].Value == null && (prod.ID == 0 || this.CreditType == 4)))
                        boolTypeCredit = true;
                    else
                        boolTypeCredit = false;
                }
                else
                    boolTypeCredit = true;

                bool boolCurrency;
                if (this.Currency != null)
                {
                    // Currency test: the ID 0 entry always passes, and other products need a
                    // matching currency ID.
                    boolCurrency = (prod.ID == 0) || (prod.Currency != null && prod.Currency.ID == this.Currency.ID);
                }
                else
                    boolCurrency = true;

                bool boolSumCredit;
                if (this.SumCredit > 0)
                {
                    // Sum test: a null or zero product bound counts as unbounded. Example: minimum
                    // 10000 and maximum 500000 accept 300000 and reject 800000. Products without
                    // CreditProductPart are rejected.
                    boolSumCredit = (prod.ID == 0) || (prod.CreditProductPart != null
                        && (prod.CreditProductPart.CreditMaxSum == null || prod.CreditProductPart.CreditMaxSum == 0 || prod.CreditProductPart.CreditMaxSum >= this.SumCredit)
                        && (prod.CreditProductPart.CreditMinSum == null || prod.CreditProductPart.CreditMinSum == 0 || prod.CreditProductPart.CreditMinSum <= this.SumCredit));
                }
                else
                    boolSumCredit = true;

                bool boolPeriodCredit;

                // The period test applies to real products once a unit is chosen. DateClose must
                // lie between the dates reached from DateOpen by the product's minimal and maximal
                // terms. Example: a 6 month minimum and a 5 year maximum accept 3 periods of type
                // 6, which close 9 months after opening.
                if ((this.PeriodType > 0) && (prod.ID > 0))
                {
                    DateTime minDateClose;
                    DateTime maxDateClose;
                    if (prod.MaximalPeriodOfAgree.PeriodUnitCount > 0 && prod.MinimalPeriodOfAgree.PeriodUnitCount > 0)
                    {
                        DateTime minDateOpen = this.DateOpen;
                        // The product's unit type ID becomes a PeriodType through the first
                        // ListTimeInterval item whose StringID contains it, and First throws if
                        // none does.
                        minDateClose = GetDateClose(minDateOpen, this.ListTimeInterval.First(t => t.StringID.Contains(prod.MinimalPeriodOfAgree.PeriodUnitTypeID)).ID, prod.MinimalPeriodOfAgree.PeriodUnitCount, 0);
                        DateTime maxDateOpen = this.DateOpen;
                        maxDateClose = GetDateClose(maxDateOpen, this.ListTimeInterval.First(t => t.StringID.Contains(prod.MaximalPeriodOfAgree.PeriodUnitTypeID)).ID, prod.MaximalPeriodOfAgree.PeriodUnitCount, 0);
                    }
                    else
                    {
                        // When either product count is not positive, the allowed window runs from
                        // DateOpen to 100 years later.
                        minDateClose = this.DateOpen;
                        maxDateClose = this.GetDateClose(this.DateOpen, 7, 100, 0);
                    }

                    boolPeriodCredit = (this.DateClose >= minDateClose && this.DateClose <= maxDateClose);
                }
                else
                    boolPeriodCredit = true;

                // A product stays visible only when all four tests pass.
                return (boolTypeCredit && boolCurrency && boolSumCredit
                            && boolPeriodCredit);
            });

            view.Filter = filter;
        }
    }
}
