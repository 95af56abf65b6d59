using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Money
{
    /// <summary>
    /// Осуществляет конвертацию сумм (конвертация произоводится с текущей датой)
    /// </summary>
    [RServiceName("COURSE.ConvertCurrency", AutoAddErrorParam=false)]
    public class CurrencyConverter : RExecServiceAdapter
    {
        /// <summary>
        /// Исходная валюта
        /// </summary>
        [RServiceProperty("nCurFrom")]
        private decimal CurrencyFrom { get; set; }

        /// <summary>
        /// Конечная валюта
        /// </summary>
        [RServiceProperty("nCurTo")]
        private decimal CurrencyTo { get; set; }

        /// <summary>
        /// Величина конвертируемой суммы
        /// </summary>
        [RServiceProperty("nSumma")]
        private decimal Summa { get; set; }

        /// <summary>
        /// Дата проведения конвертации. По умолчанию используется текущая дата
        /// </summary>
        [RServiceProperty("dtDate")]
        public DateTime? Date { get; set; }

        /// <summary>
        /// Конвертированная сумма
        /// </summary>
        [RServiceProperty(Direction=System.Data.ParameterDirection.ReturnValue, OutDbType=DbParameterType.Double)]
        private double Result { get; set; }

        /// <summary>
        /// Тип курса валюты
        /// </summary>
        [RServiceProperty("nRTYP")]
        private decimal ExchangeRateID { get; set; }

        /// <summary>
        /// Направление обмена валюты
        /// </summary>
        [RServiceProperty("nPTYP")]
        private int CurrencyExchangeDirection { get; set; }

        private ISum m_SourceSum;

        /// <summary>
        /// Исходная сумма
        /// </summary>
        [RNonServiceProperty]
        public ISum SourceSum
        {
            get
            {
                return m_SourceSum;
            }
            set
            {
                m_SourceSum = value;
                // A null sum clears the reference but leaves the earlier currency and amount
                // parameters unchanged.
                if (value != null)
                {
                    CurrencyFrom = value.Currency.ID;
                    // The amount is sent in minimal units, not major units.
                    Summa = Convert.ToDecimal(value.AmountInMinimalUnit.Value);
                }
            }
        }

        /// <summary>
        /// Приемная валюта
        /// </summary>
        [RNonServiceProperty]
        public ICurrency DestinationCurrency
        {
            get
            {
                return m_DestinationCurrency;
            }
            set
            {
                m_DestinationCurrency = value;
                // A null value keeps the previous target currency ID.
                if (value != null)
                {
                    CurrencyTo = value.ID;
                }
            }
        }

        /// <summary>
        /// Результирующая (конвертированная) сумма
        /// </summary>
        [RNonServiceProperty]
        public ISum DestinationSum
        {
            get
            {
                // Wraps the routine's double return value as an amount in the destination
                // currency. It is built on each read, so it is 0 before the service runs.
                return new RSum(DestinationCurrency, Convert.ToDecimal(Result));
            }
            set
            {
                // Setting the destination sum sets the target currency only; the source sum and
                // the amount parameter are left unchanged.
                if (value != null)
                {
                    DestinationCurrency = value.Currency;
                }
            }
        }

        public CurrencyConverter(ISum sourceSum, ICurrency destinationCurrency)
        {
            // The source must be set before the destination; both setters only copy IDs, so their
            // order does not affect the result.
            this.SourceSum = sourceSum;
            this.DestinationCurrency = destinationCurrency;
        }

        public CurrencyConverter(ISum sourceSum, ICurrency destinationCurrency, DateTime date)
            : this(sourceSum, destinationCurrency)
        {
            this.Date = date;
        }

        public CurrencyConverter(ISum sourceSum, ICurrency destinationCurrency, DateTime date, decimal exchangeRateGroup, CurrencyExchangeDirection currencyExchangeDirection)
            : this(sourceSum, destinationCurrency, date)
        {
            ExchangeRateID = exchangeRateGroup;
            // The enum is sent to the routine as its integer value.
            this.CurrencyExchangeDirection = (int)currencyExchangeDirection;
        }

        public ICurrency m_DestinationCurrency;
    }
}
