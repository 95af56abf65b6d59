/*
 * Backs the credit and repayment schedules form with bindable properties. These cover the inputs
 * for the schedule calculation, field captions, read-only texts derived from the credit product,
 * bank product and agreement, result totals, and switches for postponing parts of the schedule.
 * Almost every setter stores into a backing field and then passes the property to
 * NotifyPropertyChanged, and several also notify dependent properties or reset related fields so
 * the view sees linked values change together. Derived texts are built lazily on first read and
 * cached, so they reflect CreditProduct, BankProduct and CreditAgree as they were at that read.
 * Selecting the result tab runs CreateAll, and editing the end date, period count or periodic sum
 * re-enables the OK button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using QUARATOR.BankOperation.Activity;
using QUARATOR.BankOperation.Operation;
using QUARATOR.BankProduct.Product;
using QUARATOR.BankTopology;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.CoreActivities;
using QUARATOR.CoreActivities.External;
using QUARATOR.Interfaces;
using QUARATOR.Money.Account;
using QUARATOR.Payment.Module.XamlServices.XamlTariff;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Workflow;
using QUARATOR.Agree.DALDAVEL.Services.Schedule;
using QUARATOR.Agree.DALDAVEL.Services.Graphic;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Data;
using QUARATOR.Core.License;
using QUARATOR.ReportGeneration;
using QUARATOR.Payment.PurePayment.Module.XamlServices;
using QUARATOR.Credit;
using QUARATOR.Credit.Module.XamlServices.GraphCredit;
using QUARATOR.Payment.BankCash;
using QUARATOR.BankOperation.Loan.Operation;
using QUARATOR.BankOperation.PrimaryDocument;
using QUARATOR.Credit.Module.XamlServices.CreditDecision;
using QUARATOR.Payment.PurePayment.Document;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Credit;
using QUARATOR.Credit.Module.XamlServices.DisplayResult;
using QUARATOR.Agree.DALDAVEL.Activities;
using QUARATOR.Money.Account.XamlServices;
using QUARATOR.Credit.Module.XamlServices;
using QUARATOR.Credit.Module.XamlServices.GraphCredit.Schedule;
using QUARATOR.Activity.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Модель представления формы "Графики кредита и погашения"
    /// </summary>
    internal partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Возможные значения состояния процентной ставки (фиксированной или плавающей)
        /// </summary>
        public Dictionary<int, String> AvailStatusPerc
        {
            // Built once on first read and then reused. The keys -1 and 0 are the stored status
            // codes and the strings are their display labels, so a bound selector can show the
            // label while reading and writing the key.
            get
            {
                if (_availStatusPerc == null)
                {
                    _availStatusPerc = new Dictionary<int, String>()
                    {
                        {-1, "% не фиксир."}
                       ,{ 0, "% фиксир."}
                    };
                }
                return _availStatusPerc;
            }
        }

        /// <summary>
        /// Возможные значения состояния комиссионной ставки (фиксированной или плавающей)
        /// </summary>
        public Dictionary<int, String> AvailStatusComm
        {
            // Same lazy, build-once pattern as AvailStatusPerc, with its own pair of labels for
            // the commission rate status codes -1 and 0.
            get
            {
                if (_availStatusComm == null)
                {
                    _availStatusComm = new Dictionary<int, String>()
                    {
                        {-1, "ком. фиксир."}
                       ,{ 0, "ком. не фиксир."}
                    };
                }
                return _availStatusComm;
            }
        }
        /// <summary>
        /// Флаг, указывающий, что текущей является вкладка с исходными данными по кредиту и параметрами графика
        /// </summary>
        public bool IsFirstTab
        {
            get
            {
                return _isFirstTab;
            }
            set
            {
                // Unlike IsResultTab, selecting this tab only stores the flag and notifies; it
                // starts no calculation.
                _isFirstTab = value;
                NotifyPropertyChanged(() => IsFirstTab);
            }
        }

        /// <summary>
        /// Флаг, указывающий, что текущей является вкладка с результирующим графиком
        /// </summary>
        public bool IsResultTab
        {
            get
            {
                return _isResultTab;
            }
            // CreateAll runs before the notification, so anything reacting to IsResultTab sees the
            // results already built. It runs on every assignment of true, including a repeated one
            // while the tab is already selected, and assigning false builds nothing.
            set
            {
                _isResultTab = value;
                if (_isResultTab)
                    CreateAll();
                NotifyPropertyChanged(() => IsResultTab);
            }
        }

        /// <summary>
        /// Наименование категории кредитных договоров
        /// </summary>
        public string NameTypAgrCategory
        {
            // Rebuilt into the same builder on every read rather than cached. The category name
            // gets a suffix chosen by product kind, tested in the order overdraft, then one-off
            // credit, with any other product treated as a credit line. With no bank product or no
            // typical category, the builder is cleared and an empty string is returned.
            get
            {
                if (BankProduct != null && BankProduct.TypicalAgreeCategory != null)
                {
                    _nameTypAgrCategory.Clear();
                    _nameTypAgrCategory.Append(BankProduct.TypicalAgreeCategory.Name);
                    if (CreditProduct.IsOverdraft)
                    {
                        _nameTypAgrCategory.Append(" (овердрафт/револьверный кредит)");
                    }
                    else if (CreditProduct.IsCredit)
                    {
                        _nameTypAgrCategory.Append(" (разовый кредит)");
                    }

                    else
                    {
                        _nameTypAgrCategory.Append(" (кредитная линия)");
                    }
                }
                else
                {
                    _nameTypAgrCategory.Clear();
                }
                return _nameTypAgrCategory.ToString();
            }
        }

        /// <summary>
        /// Наименование банковского продукта
        /// </summary>
        public string NameBankProduct
        {
            get
            {
                // Returns an empty string instead of null, so a bound text field stays blank when
                // no bank product is attached.
                if (BankProduct == null)
                    return String.Empty;
                else
                    return BankProduct.Name;
            }
        }

        /// <summary>
        /// Наименование счета ссудной задолженности
        /// </summary>
        public string NameAccountNumber
        {
            get
            {
                return LoanDebtAccount.Name;
            }
        }

        /// <summary>
        /// Сокращенное наименование вылюты счета ссудной задолженности
        /// </summary>
        public string ShortNameCurrency
        {
            get
            { return Currency.ShortName; }
        }

        /// <summary>
        /// Ставка по вознаграждению по договору
        /// </summary>
        public decimal? EpsRate
        {
            // When no rate is stored, the getter calls GetRates(2) and returns whatever _epsRate
            // holds afterwards. If that is still null, the same call is made again on the next
            // read.
            get
            {
                if (!_epsRate.HasValue)
                    GetRates(2);
                return _epsRate;
            }
            set
            {
                // EpsRateS is computed from this value, so both properties are notified on every
                // assignment.
                _epsRate = value;
                NotifyPropertyChanged(() => EpsRate);
                NotifyPropertyChanged(() => EpsRateS);
            }
        }

        /// <summary>
        /// Составное поле для ставки по вознаграждению по договору
        /// </summary>
        public String EpsRateS
        {
            get
            {
                // Null and zero both display as blank; for example, 0 or 0.00 gives an empty
                // string, while 12.5 gives its text in the current culture. Reading EpsRate here
                // can itself trigger GetRates(2).
                if (EpsRate == 0 || EpsRate == null)
                    return string.Empty;
                return EpsRate.ToString();
            }
        }

        /// <summary>
        /// Ставка по процентам по договору
        /// </summary>
        public decimal PercentRate
        {
            get
            {
                // A null backing value reads as 0, so bindings never receive null even before any
                // rate is loaded. PercentConstSum, CommissionRate and CommissionConstSum below
                // follow the same rule.
                return _percentRate == null ? 0 : (decimal)_percentRate;
            }
            set
            {
                _percentRate = value;
                NotifyPropertyChanged(() => PercentRate);
            }
        }

        /// <summary>
        /// Постоянная составляющая процентной ставки (в денежном выражении) в минимальной единице расчетного счета, который является счетом ссудной задолженности
        /// </summary>
        public decimal PercentConstSum
        {
            get
            {
                return _percentConstSum == null ? 0 : (decimal)_percentConstSum;
            }
            set
            {
                _percentConstSum = value;
                NotifyPropertyChanged(() => PercentConstSum);
            }
        }

        /// <summary>
        /// Ставка комиссии по кредитному договору
        /// </summary>
        public decimal CommissionRate
        {
            get
            {
                return _commissionRate == null ? 0 : (decimal)_commissionRate;
            }
            set
            {
                _commissionRate = value;
                NotifyPropertyChanged(() => CommissionRate);
            }
        }

        /// <summary>
        /// Постоянная составляющая комиссионной ставки (в денежном выражении) в минимальной единице расчетного счета, который является счетом ссудной задолженности
        /// </summary>
        public decimal CommissionConstSum
        {
            get
            {
                return _commissionConstSum == null ? 0 : (decimal)_commissionConstSum;
            }
            set
            {
                _commissionConstSum = value;
                NotifyPropertyChanged(() => CommissionConstSum);
            }
        }

        /// <summary>
        /// Алгоритм расчета долга
        /// </summary>
        public string AlgCalcDebt
        {
            get
            {
                // The name is cached after the first non-empty result: the loan repayment schedule
                // type name plus a formula marker. If both annuity flags are set, the
                // first-payment check wins and only formula 2 is appended.
                if (String.IsNullOrEmpty(_algCalcDebt))
                {
                    _algCalcDebt = CreditProduct.ScheduleTypeOfLoanRepayment.Name;
                    if (CreditProduct.IsUseAnnuityFormulaWithFirstNotAnnuityPayment)
                        _algCalcDebt += " <формула 2>";
                    else if (CreditProduct.IsUseAnnuityFormulaWithFirstAndLastNotAnnuityPayment)
                        _algCalcDebt += " <формула 3>";
                }
                return _algCalcDebt;
            }
        }

        /// <summary>
        /// Алгоритм расчета процентов
        /// </summary>
        public string AlgCalcPercent
        {
            get
            {
                // Cached lazily. A null or empty type name is not cached, so it is looked up again
                // on every read.
                if (String.IsNullOrEmpty(_algCalcPercent))
                    _algCalcPercent = CreditProduct.ScheduleTypeOfInterestRepayment.Name;
                return _algCalcPercent;
            }
        }

        /// <summary>
        /// Алгоритм расчета комиссии
        /// </summary>
        public string AlgCalcCommission
        {
            get
            {
                // When the product puts commission in the schedule, the name comes from the first
                // tariff whose TariffType.ID is 2 on the bank product's loan debt account.
                // IsExistScheduleCommission becomes true only on that success path.
                if (String.IsNullOrEmpty(_algCalcCommission))
                {
                    if (CreditProduct.IsIncludeComissionInSchedule)
                    {
                        RProductAccount acc = BankProduct.AccountCollection.FirstOrDefault(a => a.IsLoanDebtAccount);
                        if (acc != null)
                        {
                            if (acc.TariffCollection.Count(t => t.TariffType.ID == 2) > 0)
                            {
                                // Any exception while reading the tariff's schedule type name is
                                // caught and treated as if no commission schedule existed, leaving
                                // the name empty.
                                try
                                {
                                    _algCalcCommission = acc.TariffCollection.First(t => t.TariffType.ID == 2).TariffRepaymentScheduleType.Name;
                                    IsExistScheduleCommission = true;
                                }
                                catch
                                {
                                    _algCalcCommission = string.Empty;
                                    IsExistScheduleCommission = false;
                                }
                            }
                        }
                        // Reached when there is no loan debt account, no tariff of type 2, or the
                        // lookup failed. The user chooses to continue without commission (Yes) or
                        // to stop the whole activity (No, which is also the default button).
                        if (string.IsNullOrEmpty(_algCalcCommission))
                        {
                            if (MessageBox.Show("Для счёта ссудной задолженности не задан тариф за обслуживание счёта! Построение графика погашения комиссии невозможно!\nПродолжить расчёт графиков без учёта комиссии?", "Ошибка!",
                                        MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No) == MessageBoxResult.Yes)
                            {
                                _algCalcCommission = string.Empty;
                                IsExistScheduleCommission = false;
                            }
                            else
                            {
                                // The running activity is terminated from inside a property
                                // getter, so a mere binding read of this property can end the
                                // scenario.
                                Activity.Terminate();
                            }
                        }
                    }
                    else
                    {
                        // Products that do not include commission in the schedule get a fixed
                        // explanatory text instead of an algorithm name, and
                        // IsExistScheduleCommission is left as it was.
                        _algCalcCommission = "График для погашения комиссии не строится";
                    }
                }
                return _algCalcCommission;
            }
        }

        /// <summary>
        /// Срок договора
        /// </summary>
        public string TermAgreement
        {
            get
            {
                // The text is cached only once the activation date exists; while that date is
                // null, the getter returns null and rechecks on each read. A missing deactivation
                // date leaves the range open after the dash.
                if (String.IsNullOrEmpty(_termAgreement))
                {
                    DateTime? d = CreditAgree.AgreeActivateDate;
                    if (d != null)
                    {
                        _termAgreement = "Срок договора: " + CreditAgree.AgreeActivateDate.Value.ToShortDateString() + " - "
                                        + (CreditAgree.AgreeDeActivateDate == null ? String.Empty : CreditAgree.AgreeDeActivateDate.Value.ToShortDateString());
                    }
                }
                return _termAgreement;
            }
        }

        /// <summary>
        /// Срок действия кредита
        /// </summary>
        public string TermActiveCredit
        {
            get
            {
                // Both branches use the agreement's overdraft effective and expiration dates; only
                // the caption differs, a limit period for overdrafts and an issue period for
                // everything else. The text is cached only once the effective date is known.
                if (String.IsNullOrEmpty(_termActiveCredit))
                {
                    DateTime? d = CreditAgree.OverdraftDateEffective;
                    if (d != null)
                    {
                        if(CreditProduct.IsOverdraft)
                        {
                            _termActiveCredit = "Срок действия лимита: " + CreditAgree.OverdraftDateEffective.Value.ToShortDateString() + " - "
                                            + (CreditAgree.OverdraftDateExpiration == null ? String.Empty : CreditAgree.OverdraftDateExpiration.Value.ToShortDateString());
                        }
                        else
                        {
                            _termActiveCredit = "Срок выдачи: " + CreditAgree.OverdraftDateEffective.Value.ToShortDateString() + " - "
                                            + (CreditAgree.OverdraftDateExpiration == null ? String.Empty : CreditAgree.OverdraftDateExpiration.Value.ToShortDateString());
                        }

                    }
                }
                return _termActiveCredit;
            }
        }

        /// <summary>
        /// Дата выдачи кредита
        /// </summary>
        public DateTime? DateStartingCredit
        {
            get
            {
                // Defaults to the agreement's effective date while nothing is stored, so assigning
                // null makes the next read fall back to that date again.
                if (!_dateStartingCredit.HasValue)
                    _dateStartingCredit = CreditAgree.OverdraftDateEffective;
                return _dateStartingCredit;
            }
            set
            {
                _dateStartingCredit = value;
                NotifyPropertyChanged(() => DateStartingCredit);
            }
        }

        /// <summary>
        /// Имя поля для даты выдачи кредита
        /// </summary>
        public string NameDateStartCred
        {
            get
            {
                // Caption properties like this one return their default text whenever the stored
                // caption is null or empty. Clearing a caption therefore restores the default
                // rather than showing nothing.
                if (String.IsNullOrEmpty(_nameDateStartCred))
                {
                    _nameDateStartCred = "Дата выдачи кредита";
                }
                return _nameDateStartCred;
            }
            set
            {
                _nameDateStartCred = value;
                NotifyPropertyChanged(() => NameDateStartCred);
            }
        }

        /// <summary>
        /// Сумма кредита
        /// </summary>

        public ISum SumCredit
        {
            get
            {
                // Created on first read in the Currency current at that moment. A later currency
                // change does not affect a sum that already exists.
                if (_sumCredit == null)
                {
                    _sumCredit = new RSum(Currency);
                }
                return _sumCredit;
            }
            set
            {
                // Notification is raised only when a new sum object is assigned here, not when the
                // amount inside the existing object changes.
                _sumCredit = value;
                NotifyPropertyChanged(() => SumCredit);
            }
        }

        /// <summary>
        /// Имя поля суммы кредита
        /// </summary>
        public string NameSumCredit
        {
            get
            {
                if (String.IsNullOrEmpty(_nameSumCredit))
                {
                    _nameSumCredit = "Сумма кредита";
                }
                return _nameSumCredit;
            }
            set
            {
                _nameSumCredit = value;
                NotifyPropertyChanged(() => NameSumCredit);
            }
        }

        /// <summary>
        /// Created lazily as an empty sum in the current Currency, like SumCredit, and replaced
        /// with notification when assigned.
        /// </summary>
        public ISum SumUnpaidDebt
        {
            get
            {
                if (_sumUnpaidDebt == null)
                    _sumUnpaidDebt = new RSum(Currency);
                return _sumUnpaidDebt;
            }
            set
            {
                _sumUnpaidDebt = value;
                NotifyPropertyChanged(() => SumUnpaidDebt);
            }
        }
        /// <summary>
        /// Дата начала расчета графиков
        /// </summary>
        public DateTime? DateStartCalcSchd
        {
            get
            {
                // Stored exactly as entered, with no default; null means no start date has been
                // set.
                return _dateStartCalcSchd;
            }
            set
            {
                _dateStartCalcSchd = value;
                NotifyPropertyChanged(() => DateStartCalcSchd);
            }
        }

        /// <summary>
        /// Имя поля даты начала расчета графиков
        /// </summary>
        public string NameDateStartCalcSchd
        {
            get
            {
                if (String.IsNullOrEmpty(_nameDateStartCalcSchd))
                {
                    _nameDateStartCalcSchd = "Дата начала расчёта графиков";
                }
                return _nameDateStartCalcSchd;
            }
            set
            {
                _nameDateStartCalcSchd = value;
                NotifyPropertyChanged(() => NameDateStartCalcSchd);
            }
        }

        /// <summary>
        /// Дата окончания кредита
        /// </summary>
        [RValidateProperty]
        public DateTime? ExpirationDate
        {
            get
            {
                return _expitationDate;
            }
            set
            {
                // Every edit re-enables the OK button before any clamping. When ExpdMax is set, a
                // later date is replaced by ExpdMax, so the notification carries the clamped
                // value; a null date stays null.
                _expitationDate = value;
                IsEnabledOkButton = true;
                if (ExpdMax != null)
                    if (_expitationDate != null & _expitationDate > ExpdMax)
                        _expitationDate = ExpdMax;
                NotifyPropertyChanged(() => ExpirationDate);
            }
        }

        /// <summary>
        /// Дата окончания кредита до изменения
        /// </summary>
        protected DateTime? OldExpirationDate
        {
            get;
            set;
        }

        /// <summary>
        /// Максимальная дата окончания кредита, по умолчанию задаётся в сценарии.
        /// </summary>
        protected DateTime? ExpdMax
        {
            // This bound is applied only inside the ExpirationDate setter. Changing ExpdMax does
            // not re-clamp a date already stored, and a null bound disables clamping.
            get;
            set;
        }

        /// <summary>
        /// Имя поля даты окончания кредита
        /// </summary>
        public string NameExpirationDate
        {
            get
            {
                if (String.IsNullOrEmpty(_nameExpirationDate))
                {
                    _nameExpirationDate = "Дата окончания погашения кредита";
                }
                return _nameExpirationDate;
            }
            set
            {
                _nameExpirationDate = value;
                NotifyPropertyChanged(() => NameExpirationDate);
            }
        }

        /// <summary>
        /// Число периодов погашения
        /// </summary>
        public decimal? NumberPeriodsRepay
        {
            get
            {
                return _numberPeriodsRepay;
            }
            set
            {
                // Any change re-enables the OK button, as with ExpirationDate and SumPeriodPaying.
                // ToolTipParametersForCalc ranks the end date above this count, and this count
                // above the periodic sum.
                _numberPeriodsRepay = value;
                IsEnabledOkButton = true;
                NotifyPropertyChanged(() => NumberPeriodsRepay);
            }
        }

        /// <summary>
        /// Имя поля числа периодов погашения
        /// </summary>
        public string NameNumPeriodsRepay
        {
            get
            {
                if (String.IsNullOrEmpty(_nameNumPeriodsRepay))
                {
                    _nameNumPeriodsRepay = "Число периодов погашения";
                }
                return _nameNumPeriodsRepay;
            }
            set
            {
                _nameNumPeriodsRepay = value;
                NotifyPropertyChanged(() => NameNumPeriodsRepay);
            }
        }

        /// <summary>
        ///Сумма периодического платежа (доли погашения) 
        /// </summary>
        public decimal? SumPeriodPaying
        {
            get
            {
                return _sumPeriodPaying;
            }
            set
            {
                // Editing the periodic sum also re-enables OK; it is the lowest-ranked of the
                // three calculation parameters listed in ToolTipParametersForCalc.
                _sumPeriodPaying = value;
                IsEnabledOkButton = true;
                NotifyPropertyChanged(() => SumPeriodPaying);
            }
        }

        /// <summary>
        /// Имя поля суммы периодического платежа (доли погашения)
        /// </summary>
        public string NameSumPeriodPaying
        {
            get
            {
                if (String.IsNullOrEmpty(_nameSumPeriodPaying))
                {
                    _nameSumPeriodPaying = "Сумма периодического платежа";
                }
                return _nameSumPeriodPaying;
            }
            set
            {
                _nameSumPeriodPaying = value;
                NotifyPropertyChanged(() => NameSumPeriodPaying);
            }
        }
        /// <summary>
        /// Состояния кредита
        /// </summary>
        public string StatusCredit
        {
            get
            {
                return _statusCredit;
            }
            set
            {
                _statusCredit = value;
                NotifyPropertyChanged(() => StatusCredit);
            }
        }
        /// <summary>
        /// Окончательная дата окончания кредита. Заполняется при расчете графиков
        /// </summary>
        public DateTime? ResultExpirationDate
        {
            get
            {
                return _resultExpirationDate;
            }
            // The setter is private, so only this class assigns the final end date. The other
            // result properties below have public setters.
            private set
            {
                _resultExpirationDate = value;
                NotifyPropertyChanged(() => ResultExpirationDate);
            }
        }

        /// <summary>
        /// Окончательное число периодов погашения. Заполняется при расчете графиков
        /// </summary>
        public decimal? ResNumPeriodRepay
        {
            get
            {
                return _resNumPeriodRepay;
            }
            set
            {
                _resNumPeriodRepay = value;
                NotifyPropertyChanged(() => ResNumPeriodRepay);
            }
        }

        /// <summary>
        /// Окончательная сумма периодического платежа. Заполняется при расчете графиков
        /// </summary>
        public decimal? ResultSumPaying
        {
            get
            {
                return _resultSumPaying;
            }
            set
            {
                _resultSumPaying = value;
                NotifyPropertyChanged(() => ResultSumPaying);
            }
        }

        /// <summary>
        /// Доля погашения по банковскому продукту.
        /// </summary>
        public ISum PartRepaymentByProduct
        {
            get
            {
                if (_partRepaymentByProduct == null)
                {
                    _partRepaymentByProduct = new RSum(Currency);
                }
                return _partRepaymentByProduct;
            }
            set
            {
                // Two display texts depend on this sum, so all three properties are notified
                // together. Only assigning a new sum object goes through here; changing the amount
                // inside the existing object does not refresh the texts.
                _partRepaymentByProduct = value;
                NotifyPropertyChanged(() => PartRepaymentByProduct);
                NotifyPropertyChanged(() => PartRepaymentByProductS);
                NotifyPropertyChanged(() => ToolTipPartRepayByProd);
            }
        }

        /// <summary>
        /// Для показа на экране
        /// </summary>
        public String PartRepaymentByProductS
        {
            get
            {
                // Text appears only for a positive amount in minimal units. For example, an Amount
                // of 15000 is formatted with the N specifier as 15,000.00 under an en-US culture,
                // while zero or a negative amount gives an empty string.
                if (PartRepaymentByProduct.AmountInMinimalUnit > 0)
                    return String.Format("Доля погашения по продукту {0:N}", PartRepaymentByProduct.Amount);
                else
                    return String.Empty;
            }
        }

        public string PaymentDay
        {
            get
            {
                return _paymentDay;
            }
            set
            {
                _paymentDay = value;
                NotifyPropertyChanged(() => PaymentDay);
            }
        }

        /// <summary>
        /// Информация о переносах (или разбивке) выбранного платежа.
        /// </summary>
        public String PostponementInfo
        {
            get
            {
                return _postponementInfo;
            }
            set
            {
                _postponementInfo = value;
                NotifyPropertyChanged(() => PostponementInfo);
            }
        }

        /// <summary>
        /// Показывать сумму задолженностей по процентам и ссуде 
        /// солько в пересчёте сколько до него
        /// </summary>
        public String ArrearString
        {
            get
            {
                // Any value equal to zero, however it is scaled, prints as a bare 0; any other
                // value uses its own ToString.
                return ("Текущая просрочка: " + (ArrearSum == 0 ? "0" : ArrearSum.ToString()));
            }
        }

        /// <summary>
        /// Строка информации по обещанию
        /// </summary>
        public String PromiseInfo
        {
            get
            {
                return _promiseInfo;
            }
            set
            {
                _promiseInfo = value;
                NotifyPropertyChanged(() => PromiseInfo);
            }
        }

        /// <summary>
        /// Оставшийся долг, не распределённый по счетам
        /// </summary>
        public decimal SumUndistrDebt
        {
            get
            {
                return _sumUndistDebt;
            }
            set
            {
                // Assigned with notification. ColorSumUndistrDebt, which holds the colour for this
                // amount, is not notified from here.
                _sumUndistDebt = value;
                NotifyPropertyChanged(() => SumUndistrDebt);
            }
        }

        /// <summary>
        /// Цвет перенесенной суммы
        /// </summary>
        public Brush ColorSumUndistrDebt
        {
            // An auto-property, so assigning a new brush raises no change notification of its own.
            get;
            set;
        }

        /// <summary>
        /// Окончательная сумма основного долга
        /// </summary>
        public decimal? ResultSumDebt
        {
            // The result sums from here down hold no logic of their own. Each stores the assigned
            // value, null included, and notifies.
            get
            {
                return _resultSumDebt;
            }
            set
            {
                _resultSumDebt = value;
                NotifyPropertyChanged(() => ResultSumDebt);
            }
        }

        /// <summary>
        /// Окончательная сумма процентов
        /// </summary>
        public decimal? ResultSumPerc
        {
            get
            {
                return _resultSumPerc;
            }
            set
            {
                _resultSumPerc = value;
                NotifyPropertyChanged(() => ResultSumPerc);
            }
        }

        /// <summary>
        /// Окончательная сумма комиссии
        /// </summary>
        public decimal? ResultSumComm
        {
            get
            {
                return _resultSumComm;
            }
            set
            {
                _resultSumComm = value;
                NotifyPropertyChanged(() => ResultSumComm);
            }
        }

        /// <summary>
        /// Полная сумма. Сумма выданного кредита + все проценты и комиссии 
        /// по нему к окончанию графика погашения
        /// </summary>
        public decimal? TotalSum
        {
            get
            {
                return _totaltSum;
            }
            set
            {
                _totaltSum = value;
                NotifyPropertyChanged(() => TotalSum);
            }
        }

        /// <summary>
        /// Сумма выданного кредита + (все проценты и комиссии по нему - комиссии ЦК)
        /// или сумма основного долга + остаток процентов +...
        /// </summary>
        public decimal? TotalSumToPay
        {
            get
            {
                return _totalSumToPay;
            }
            set
            {
                _totalSumToPay = value;
                NotifyPropertyChanged(() => TotalSumToPay);
            }
        }

        public string ToolTipMethodDistrPerc
        {
            get
            {
                // A constant tooltip that does not depend on state; it names the three ways
                // interest from postponed periods can be spread over the remaining periods.
                return "Метод распределения процентов из перенесенных "+
                    "периодов погашения в оставшихся периодах графика. Варианты: 1) гасятся в первом неперенесенном периоде, " + 
                    "2) гасятся в первом неперенесенном периоде, при этом сумма ссуды в этом периоде корректируется и перераспределяется" +
                    " по оставшимся периодам, если сумма отложенных процентов превышает текущую сумму платежа (аннуитета). 3) равномерно " +
                    "распределяются по всем оставшимся периодам.";
            }
        }

        public string ToolTipPartRepayByProd
        {
            get
            {
                // Shown only while the product-derived repayment share is positive. The text tells
                // the user that entering -1 switches that default off.
                if (PartRepaymentByProduct.AmountInMinimalUnit > 0)
                    return "Сумма доли погашения, расчитанная исходя из суммы кредита и параметров банковского продукта. Используется по умолчанию при расчёте графика. Для переопределения задайте свою сумму доли, для отключения умолчания  -1!";
                else
                    return string.Empty;
            }
        }

        public string ToolTipParametersForCalc
        {
            get
            {
                // A constant tooltip listing the order of precedence in the calculation: end date,
                // then number of periods, then the share sum.
                return "Приоритет параметров при расчёте графика:" + "\n" +
                       "1. Дата окончания действия кредита" + "\n" +
                       "2. Число периодов погашения" + "\n" +
                       "3. Сумма доли погашения"; 
            }
        }
        /// <summary>
        /// Кнопка Получить аннуитет. Подсказка
        /// </summary>
        public string ToolTipGetAnnuityPayment
        {
            get
            {
                // A constant tooltip naming the two system category names the annuity amount is
                // taken from.
                return "Установить значение аннуитета из доп. информации по договору. " +
                       "Используются категории промеченные системными именами AMOUNT_OF_ANNUITY_PAYMENT_WITH_DEFERRED_INTEREST и AMOUNT_OF_ANNUITY_PAYMENT";
            }
        }
        
        /// <summary>
        /// Перенос дня платежа в течении календарного месяца.
        /// Указанное в этом поле число указывает новую дату платежа в графике 
        /// погашения для текущего и всех последующих периодов за исключением 
        /// последнего
        /// </summary>
        public string ToolTipNewPaymentDay
        {
            get
            {
                return "Перенос дня платежа в течении календарного месяца. Указанное в этом поле число указывает новую дату платежа в графике " +
                "погашения для текущего и всех последующих периодов за исключением последнего.";
            }
        }

        /// <summary>
        /// Переносные комментарии при редактировании
        /// </summary>
        public string ToolTipMaxIter
        {
            get
            {
                // Returns the same constant text regardless of state.
                return "Сумма аннуитетного платежа, расчитанная по стандартной формуле оставляется без изменений.";
            }
        }

        /// <summary>
        /// флаг, указывающий режим работы процессинга
        /// true: процессинг в режиме массива больших кредитов (расчет графиков без перерасчета при переносах)
        /// false: обычный процессинг
        /// </summary>
        public bool IsNoAutoRecount
        {
            get
            {
                // Resolved lazily: the first read executes a GetNoAutoRecountInfo activity and
                // stores its NoAutoRecount value. Any exception from Execute stores false instead,
                // so a failing lookup falls back to normal processing without retrying on later
                // reads.
                if (_isNoAutoRecount == null)
                {
                    GetNoAutoRecountInfo ga = new GetNoAutoRecountInfo();
                    try
                    {
                        ga.Execute();
                        _isNoAutoRecount = ga.NoAutoRecount;
                    }
                    catch
                    {
                        _isNoAutoRecount = false;
                    }
                    
                }
                return _isNoAutoRecount.Value;
            }
        }

        /// <summary>
        /// Все переносы по графику делать вручную
        /// </summary>
        public bool IsGeneralPostpone
        {
            get { return _isGeneralPostpone; }
            set 
            { 
                _isGeneralPostpone = value;
                // Turning general postponement on sets its value to 0 and switches off the loan
                // and interest postponements, whose setters null their values. Turning it off
                // nulls GeneralPostpone but does not restore the others. The two enabled-state
                // properties are notified along with this flag.
                if (_isGeneralPostpone)
                {
                    GeneralPostpone = 0;
                    IsSsudPostpone = false;
                    IsPercPostpone = false;
                }
                else
                    GeneralPostpone = null;
                NotifyPropertyChanged(() => IsGeneralPostpone);
                NotifyPropertyChanged(() => IsEnabledMethodDistPerc);
                NotifyPropertyChanged(() => IsEnabledOthersPostpone);
            }
        }


        public bool IsEnabledOthersPostpone
        {
            get
            {
                // The inverse of IsGeneralPostpone, so the individual postponement controls are
                // disabled while general postponement is on.
                return !IsGeneralPostpone;
            }
        }

        public decimal? GeneralPostpone
        {
            get { return _generalPostpone; }
            set
            {
                // Null means general postponement is off; IsGeneralPostpone sets this to 0 when it
                // is switched on.
                _generalPostpone = value;
                NotifyPropertyChanged(() => GeneralPostpone);
            }
        }

        /// <summary>
        /// Перенос ссудной задолженности (по дате) в последующем периоде
        /// </summary>
        public bool IsSsudPostpone
        {
            get { return _isSsudPostpone; }
            set 
            { 
                _isSsudPostpone = value;
                // Each postponement switch keeps its value field in step: on stores 0, off stores
                // null, so a null value means the option is unused. Turning a switch on again
                // always resets a previously entered value to 0.
                SsudPostpone = _isSsudPostpone == false ? null : (decimal?)0;
                NotifyPropertyChanged(() => IsSsudPostpone);
            }
        }

        public decimal? SsudPostpone
        {
            get { return _ssudPostpone; }
            set
            {
                _ssudPostpone = value;
                NotifyPropertyChanged(() => SsudPostpone);
            }
        }

        /// <summary>
        /// Перенос процентов (по дате) в последующем периоде
        /// </summary>
        public bool IsPercPostpone
        {
            get { return _isPercPostpone; }
            set 
            {
                _isPercPostpone = value;
                // Besides its own value, this switch notifies IsEnabledMethodDistPerc, as
                // IsGeneralPostpone also does.
                PercPostpone = _isPercPostpone == false ? null : (decimal?)0;
                NotifyPropertyChanged(() => IsPercPostpone);
                NotifyPropertyChanged(() => IsEnabledMethodDistPerc);
            }
        }

        public decimal? PercPostpone
        {
            get { return _percPostpone; }
            set
            {
                _percPostpone = value;
                NotifyPropertyChanged(() => PercPostpone);
            }
        }

        /// <summary>
        /// Перенос суммы первого периода в последующие
        /// </summary>
        public bool IsSumFirstPer
        {
            get { return _isSumFirstPer; }
            set 
            { 
                _isSumFirstPer = value;
                // Same on/off pairing: enabling sets SumFirstPer to 0 and disabling sets it to
                // null.
                SumFirstPer = _isSumFirstPer == false ? null : (decimal?)0;
                NotifyPropertyChanged(() => IsSumFirstPer);
            }
        }

        public decimal? SumFirstPer
        {
            get { return _sumFirstPer; }
            set
            {
                _sumFirstPer = value;
                NotifyPropertyChanged(() => SumFirstPer);
            }
        }

        /// <summary>
        /// Перенос дня платежа в течении календарного месяца
        /// Указанное в этом поле число указывает новую дату платежа в графике 
        /// погашения для текущего и всех последующих периодов за исключением 
        /// последнего.
        /// В том числе он может использоваться при уже перенесенном дне платежа
        /// </summary>
        public bool IsNewPaymentDay
        {
            get { return _isNewPaymentDay; }
            set 
            { 
                _isNewPaymentDay = value;
                // Enabling stores 0 as the new payment day and disabling stores null, discarding
                // any day entered before.
                NewPaymentDay = _isNewPaymentDay == false ? null : (decimal?)0;
                NotifyPropertyChanged(() => IsNewPaymentDay);
            }
        }

        public decimal? NewPaymentDay
        {
            get { return _newPaymentDay; }
            set
            {
                _newPaymentDay = value;
                NotifyPropertyChanged(() => NewPaymentDay);
            }
        }

        /// <summary>
        /// Можно ли редактировать график погашения ссуд
        /// </summary>
        public bool IsCanEditSsudGraf
        {
            get
            {
                return _isCanEditSsudGraf;
            }
            set
            {
                // The three edit-permission flags are independent of one another; each only stores
                // its value and notifies.
                _isCanEditSsudGraf = value;
                NotifyPropertyChanged(() => IsCanEditSsudGraf);
            }
        }

        /// <summary>
        /// Можно ли редактировать график погашения процентов
        /// </summary>
        public bool IsCanEditPercGraf
        {
            get
            {
                return _isCanEditPercGraf;
            }
            set
            {
                _isCanEditPercGraf = value;
                NotifyPropertyChanged(() => IsCanEditPercGraf);
            }
        }

        /// <summary>
        /// Можно ли редактировать график погашения комиссии
        /// </summary>
        public bool IsCanEditCommGraf
        {
            get
            {
                return _isCanEditCommGraf;
            }
            set
            {
                _isCanEditCommGraf = value;
                NotifyPropertyChanged(() => IsCanEditCommGraf);
            }
        }

        /// <summary>
        /// Свойство для работы с активностью 
        /// "Выполнение сценария для разработки схем начисления процентов"
        /// </summary>
        public SchemaAccrualsPercentActivity SchemaPercentActivity
        {
            get
            {
                // A new activity is built only while IsEnabledButSchemaPerc is true and either
                // none exists yet or the last one is in ActivityState.Error. It is built from
                // ScriptState, a NumberWrapper of 0 and a NumberWrapper of _idSchemaPercent.
                // Otherwise the existing instance, possibly null, is returned, so a running or
                // completed activity is reused.
                if(IsEnabledButSchemaPerc)
                    if (_schemaPercentActivity == null || _schemaPercentActivity.State == ActivityState.Error)
                    {
                        _schemaPercentActivity = new SchemaAccrualsPercentActivity(ScriptState, new NumberWrapper(0), new NumberWrapper(_idSchemaPercent));
                    }
                return _schemaPercentActivity;
            }
            set
            {
                // Assigning replaces the cached activity with no state check and no notification.
                // Assigning null lets the next read build a fresh activity while the button is
                // enabled.
                _schemaPercentActivity = value;
            }
        }
    }
}
