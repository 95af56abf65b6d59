/*
 * Holds the inputs and results of one loan calculation for binding to the calculator screen.
 * Values arrive one at a time from the UI or together through the constructor that copies a
 * finished StartCalculationProcedureAdapter. Setting Currency copies its range and coefficient,
 * and the coefficient then scales the four *Exp sums. NumberPeriods and CreditPeriodString depend
 * on PeriodType, and Product is loaded lazily from ProductID on first read.
 */
using System;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Money;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// View-model state for one loan calculation. Every settable property raises its own change
    /// notification so bound WPF controls refresh. The *Exp properties are computed on read and
    /// raise notifications when their base sum or the exchange rate changes.
    /// </summary>
    internal class CreditCalculatorData : ObservableObject
    {
        /// <summary>
        /// Numeric fields start at 0 and references at null, while the two dates start at
        /// DateTime.MinValue until assigned.
        /// </summary>
        private decimal _idCalc = 0;
        private decimal _numberCalc = 0;
        private int _creditType = 0;
        private ICurrency _currency = null;
        private int _currRange = 0;
        private decimal _currCoeff = 0;
        private decimal _numberPeriods = 0;
        private int _periodType = 0;
        private DateTime _dateOpen;
        private DateTime _dateClose;
        private decimal _sumCredit = 0;
        private decimal _monthlyIncome = 0;
        private decimal _monthlyPayment = 0;
        private decimal _priceObject = 0;
        private decimal _rate = 0;
        private decimal _initialPayment = 0;
        private decimal _productID = 0;
        private RProductBase _product = null;
        private decimal _schemaId = 0;
        private decimal _constAddRate = 0;
        private decimal _commSchemaId = 0;
        private decimal _commRate = 0;
        private decimal _commConstAddRate = 0;
        private decimal _firstPayment = 0;
        private decimal _lastPayment = 0;
        private decimal _numberPeriodicPayments = 0;
        private decimal _sumPercent = 0;
        private decimal _sumComm = 0;
        private int _effectivePercentRate = 0;

        /// <summary>
        /// Leaves every field at its default, so all *Exp sums read 0 until a currency is set.
        /// </summary>
        public CreditCalculatorData()
        {
        }

        /// <summary>
        /// Copies the procedure's results through the property setters, so each copied value raises
        /// its notification. Several fields have no source here: CreditType, Currency, PeriodType,
        /// NumberPeriods, MonthlyIncome, PriceObject, InitialPayment, FirstPayment, LastPayment and
        /// EffectivePercentRate keep their defaults, and OPID and Protocol are not read. With
        /// CurrCoeff still 0 the *Exp sums read 0 until Currency is assigned.
        /// </summary>
        public CreditCalculatorData(StartCalculationProcedureAdapter calc)
        {
            IDCalc = calc.CSID ?? 0;
            NumberCalc = calc.NUM;
            DateOpen = calc.DTEF;
            // Falling back to DTEF makes the period open and close on the same day when DTEX is
            // null.
            DateClose = calc.DTEX ?? calc.DTEF;
            SumCredit = calc.CSUM;
            MonthlyPayment = calc.PSUM;
            Rate = calc.INRT;
            ProductID = calc.AGRC;
            // In a new instance _product is already null, so this only raises the Product
            // notification; the getter will load the product for AGRC on first read.
            Product = null;
            SchemaId = calc.INSC;
            ConstAddRate = calc.INCS;
            CommSchemaId = calc.TINSC;
            CommRate = calc.TINRT;
            CommConstAddRate = calc.TINCS;
            NumberPeriodicPayments = calc.NORP ?? 0;
            SumPercent = calc.SumPerc;
            SumComm = calc.SumComm;
        }

        public decimal IDCalc
        {
            get { return _idCalc; }
            set
            {
                _idCalc = value;
                NotifyPropertyChanged(() => IDCalc);
            }
        }

        public decimal NumberCalc
        {
            get { return _numberCalc; }
            set
            {
                _numberCalc = value;
                NotifyPropertyChanged(() => NumberCalc);
            }

        }

        public int CreditType
        {
            get { return _creditType; }
            set
            {
                _creditType = value;
                NotifyPropertyChanged(() => CreditType);
            }
        }

        /// <summary>
        /// Sets the field before the two derived properties, and assigning CurrCoeff is what
        /// refreshes the *Exp sums.
        /// </summary>
        public ICurrency Currency
        {
            get { return _currency; }
            set
            {
                _currency = value;
                //Номинал валюты
                CurrRange = _currency.CRRM;
                //Курс валюты
                CurrCoeff = _currency.CRCF;
                NotifyPropertyChanged(() => Currency);
            }
        }

        public int CurrRange
        {
            get { return _currRange; }
            set
            {
                _currRange = value;
                NotifyPropertyChanged(() => CurrRange);
            }
        }

        public decimal CurrCoeff
        {
            get { return _currCoeff; }
            set
            {
                _currCoeff = value;
                NotifyPropertyChanged(() => CurrCoeff);
                // The *Exp sums are computed at this rate, so they refresh with it.
                NotifyPropertyChanged(() => SumCreditExp);
                NotifyPropertyChanged(() => MonthlyPaymentExp);
                NotifyPropertyChanged(() => SumPercentExp);
                NotifyPropertyChanged(() => SumCommExp);
            }
        }

        /// <summary>
        /// The stored count is kept but reads as 0 while PeriodType is 0 or negative; for example
        /// 12 stored with PeriodType 0 reads 0, and 12 after PeriodType becomes 5. PeriodType's
        /// setter announces only PeriodType, so a binding to NumberPeriods refreshes only when
        /// NumberPeriods itself is set.
        /// </summary>
        public decimal NumberPeriods
        {
            get { return (PeriodType > 0) ? _numberPeriods : 0; }
            set
            {
                _numberPeriods = value;
                NotifyPropertyChanged(() => NumberPeriods);
            }
        }

        public int PeriodType
        {
            get { return _periodType; }
            set
            {
                _periodType = value;
                NotifyPropertyChanged(() => PeriodType);
            }
        }

        /// <summary>
        /// Computed on every read and never announced by any setter. Types 2, 3 and 4 are converted
        /// to days, as weeks times 7, ten-day periods times 10 and half-months times 15, and type 6
        /// is converted to months as quarters times 3. Types 1, 5 and 7 show the count unchanged.
        /// For example, PeriodType 6 with 4 periods gives the months label, then 12, then the open
        /// and close dates in brackets.
        /// </summary>
        public string CreditPeriodString
        {
            get
            {
                string str = string.Empty;
                decimal periods = 0;

                switch (PeriodType)
                {
                    case 1: //Дни
                        {
                            str = "Дней: ";
                            periods = NumberPeriods;
                            break;
                        }
                    case 2: //Недели
                        {
                            str = "Дней: ";
                            periods = NumberPeriods * 7;
                            break;
                        }
                    case 3: //Декады
                        {
                            str = "Дней: ";
                            periods = NumberPeriods * 10;
                            break;
                        }
                    case 4: //Полумесяцы
                        {
                            str = "Дней: ";
                            periods = NumberPeriods * 15;
                            break;
                        }
                    case 5:  //Месяцы
                        {
                            str = "Месяцев: ";
                            periods = NumberPeriods;
                            break;
                        }
                    case 6: //Кварталы
                        {
                            str = "Месяцев: ";
                            periods = NumberPeriods * 3;
                            break;
                        }
                    case 7: //Года
                        {
                            str = "Лет: ";
                            periods = NumberPeriods;
                            break;
                        }
                    // Any other PeriodType, including 0, leaves the label empty, which sends the
                    // code to the date-only form below.
                    default:
                        {
                            str = string.Empty;
                            periods = NumberPeriods;
                            break;
                        }
                }
                // The label is empty only in the default case, so every known type shows the count
                // with the dates in brackets.
                if (!string.IsNullOrEmpty(str))
                    return str
                        + periods.ToString()
                        + " (" + DateOpen.ToShortDateString()
                        + " – " + DateClose.ToShortDateString()
                        + ")";

                return "С " + DateOpen.ToShortDateString()
                    + " – по " + DateClose.ToShortDateString();
            }
        }

        public DateTime DateOpen
        {
            get { return _dateOpen; }
            set
            {
                _dateOpen = value;
                NotifyPropertyChanged(() => DateOpen);
            }
        }

        public DateTime DateClose
        {
            get { return _dateClose; }
            set
            {
                _dateClose = value;
                NotifyPropertyChanged(() => DateClose);
            }
        }

        /// <summary>
        /// Also announces SumCreditExp, which is derived from this value.
        /// </summary>
        public decimal SumCredit
        {
            get { return _sumCredit; }
            set
            {
                _sumCredit = value;
                NotifyPropertyChanged(() => SumCredit);
                NotifyPropertyChanged(() => SumCreditExp);
            }
        }
        /// <summary>
        /// The product uses CurrCoeff only, not CurrRange; for example SumCredit 1000 at CurrCoeff
        /// 2.5 reads 2500. The other *Exp getters work the same way.
        /// </summary>
        public decimal SumCreditExp
        {
            get { return SumCredit * CurrCoeff; }

        }

        public decimal MonthlyIncome
        {
            get { return _monthlyIncome; }
            set
            {
                _monthlyIncome = value;
                NotifyPropertyChanged(() => MonthlyIncome);
            }
        }

        /// <summary>
        /// Filled from PSUM when built from a calculation run.
        /// </summary>
        public decimal MonthlyPayment
        {
            get { return _monthlyPayment; }
            set
            {
                _monthlyPayment = value;
                NotifyPropertyChanged(() => MonthlyPayment);
                NotifyPropertyChanged(() => MonthlyPaymentExp);
            }

        }

        public decimal MonthlyPaymentExp
        {
            get { return MonthlyPayment * CurrCoeff; }

        }

        public decimal PriceObject
        {
            get { return _priceObject; }
            set
            {
                _priceObject = value;
                NotifyPropertyChanged(() => PriceObject);
            }
        }

        public decimal Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                NotifyPropertyChanged(() => Rate);
            }
        }

        public decimal InitialPayment
        {
            get { return _initialPayment; }
            set
            {
                _initialPayment = value;
                NotifyPropertyChanged(() => InitialPayment);
            }
        }

        public decimal ProductID
        {
            get { return _productID; }
            set
            {
                _productID = value;
                NotifyPropertyChanged(() => ProductID);
            }
        }

        /// <summary>
        /// The first read with ProductID above 0 and nothing cached builds and loads the product,
        /// and later reads return the cached instance. The ProductID setter does not clear it, so a
        /// product cached earlier stays until Product is set to null. Loading inside the getter
        /// raises no notification.
        /// </summary>
        public RProductBase Product
        {
            get
            {
                if ((ProductID > 0) && (_product == null))
                {
                    _product = new RProductBase(ProductID);
                    _product.Load();
                }
                return _product;
            }
            set
            {
                _product = value;
                NotifyPropertyChanged(() => Product);
            }
        }

        /// <summary>
        /// SchemaId and ConstAddRate hold INSC and INCS from a run, and the Comm* trio below holds
        /// the matching TINSC, TINRT and TINCS values.
        /// </summary>
        public decimal SchemaId
        {
            get { return _schemaId; }
            set
            {
                _schemaId = value;
                NotifyPropertyChanged(() => SchemaId);
            }
        }

        public decimal ConstAddRate
        {
            get { return _constAddRate; }
            set
            {
                _constAddRate = value;
                NotifyPropertyChanged(() => ConstAddRate);
            }
        }

        public decimal CommSchemaId
        {
            get { return _commSchemaId; }
            set
            {
                _commSchemaId = value;
                NotifyPropertyChanged(() => CommSchemaId);
            }
        }

        public decimal CommRate
        {
            get { return _commRate; }
            set
            {
                _commRate = value;
                NotifyPropertyChanged(() => CommRate);
            }
        }

        public decimal CommConstAddRate
        {
            get { return _commConstAddRate; }
            set
            {
                _commConstAddRate = value;
                NotifyPropertyChanged(() => CommConstAddRate);
            }
        }

        public decimal FirstPayment
        {
            get { return _firstPayment; }
            set
            {
                _firstPayment = value;
                NotifyPropertyChanged(() => FirstPayment);
            }
        }

        public decimal LastPayment
        {
            get { return _lastPayment; }
            set
            {
                _lastPayment = value;
                NotifyPropertyChanged(() => LastPayment);
            }
        }

        /// <summary>
        /// Holds NORP from a run, or 0 when NORP is null.
        /// </summary>
        public decimal NumberPeriodicPayments
        {
            get { return _numberPeriodicPayments; }
            set
            {
                _numberPeriodicPayments = value;
                NotifyPropertyChanged(() => NumberPeriodicPayments);
            }
        }

        /// <summary>
        /// Also announces SumPercentExp, which is derived from this value.
        /// </summary>
        public decimal SumPercent
        {
            get { return _sumPercent; }
            set
            {
                _sumPercent = value;
                NotifyPropertyChanged(() => SumPercent);
                NotifyPropertyChanged(() => SumPercentExp);
            }
        }
        public decimal SumPercentExp
        {
            get { return SumPercent * CurrCoeff; }

        }

        /// <summary>
        /// Also announces SumCommExp, which is derived from this value.
        /// </summary>
        public decimal SumComm
        {
            get { return _sumComm; }
            set
            {
                _sumComm = value;
                NotifyPropertyChanged(() => SumComm);
                NotifyPropertyChanged(() => SumCommExp);
            }

        }

        public decimal SumCommExp
        {
            get { return SumComm * CurrCoeff; }

        }

        /// <summary>
        /// Stored as an int, unlike the decimal Rate and CommRate.
        /// </summary>
        public int EffectivePercentRate
        {
            get { return _effectivePercentRate; }
            set
            {
                _effectivePercentRate = value;
                NotifyPropertyChanged(() => EffectivePercentRate);
            }
        }

    }
}
