/*
 * Holds a money amount together with its currency and keeps two views of it. Amount is stored,
 * while AmountInMinimalUnit is derived by dividing Amount by the currency's CRCF; when set, it is
 * multiplied back and rounded to two decimals. Changing Currency keeps the minimal-unit value and
 * rescales Amount to the new CRCF. Conversion to the resident currency goes through
 * CurrencyConverter, and ToString prints Amount with CRRM decimals and the currency symbol.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using QUARATOR.Core.Metadata.EntityModel;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.ViewModel;

namespace QUARATOR.Business.Money
{
    /// <summary>
    /// Реализация структуры описания финансового значения.
    /// </summary>
    public class RSum : RBaseObject, ISum, INotifyPropertyChanged
    {
        /// <summary>
        /// Конструктор класса <see cref="RSum"/>.
        /// </summary>
        public RSum()
        {
            // Amount is set to 0 before Currency. With no currency yet, the Currency setter takes
            // the minimal-unit value as 0, so Amount stays 0 after the resident currency is
            // assigned.
            _IsLoad = true;
            Amount = 0;
            Currency = new RCurrencyManager().ResidentCurrency;
        }

        /// <summary>
        /// Конструктор класса <see cref="RSum"/>.
        /// </summary>
        /// <param name="currency">Валюта.</param>
        /// <param name="amountInMinimalUnit">Сумма в минимальной единице валюты.</param>
        public RSum(ICurrency currency, decimal amountInMinimalUnit)
        {
            _IsLoad = true;
            // Assigns the field directly, so no rescaling happens. The following setter needs a
            // non-null currency because it multiplies by CRCF.
            objCURR = currency;
            AmountInMinimalUnit = amountInMinimalUnit;
        }

        public RSum(ICurrency currency)
        {
            _IsLoad = true;
            // Amount is left null, so AmountInMinimalUnit stays null until an amount is set.
            objCURR = currency;
        }

        #region ISum Members

        decimal? m_nAmount = null;

        /// <summary>
        /// Сумма
        /// </summary>
        [RValidateProperty]
        public decimal? Amount
        {
            get { return m_nAmount; }
            set
            {
                // Notifies only on a real change. AmountInMinimalUnit is announced too because it
                // is computed from Amount.
                if (m_nAmount != value)
                {
                    m_nAmount = value;
                    NotifyPropertyChanged(() => Amount);
                    NotifyPropertyChanged(() => AmountInMinimalUnit);
                }
            }
        }

        ICurrency objCURR;
        /// <summary>
        /// Валюта
        /// </summary>
        public ICurrency Currency
        {
            get { return objCURR; }
            set
            {
                if (objCURR != value)
                {
                    // Captures the minimal-unit value under the old currency before switching;
                    // with no old currency or no amount it counts as 0. Example: Amount 50 with
                    // CRCF 100 gives 0.5, and a new currency with CRCF 1 then makes Amount 0.5.
                    decimal decAmountInMinimalUnit = (this.AmountInMinimalUnit != null ? (decimal)this.AmountInMinimalUnit : 0);
                    objCURR = value;
                    // Setting Currency to null leaves Amount untouched.
                    if (objCURR != null)
                    {
                        Amount = decAmountInMinimalUnit * objCURR.CRCF;
                    }
                    NotifyPropertyChanged(() => Currency);
                }
            }

        }

        /// <summary>
        /// Сумма в минимальной единице валюты
        /// </summary>
        [RValidateProperty]
        public decimal? AmountInMinimalUnit
        {
            get
            {
                lock (SyncObject)
                {
                    return (Currency != null && Amount != null) ? (Amount / Currency.CRCF) : null;
                }
            }
            set
            {
                decimal decAmount = 0;
                lock (SyncObject)
                {
                    // Convert.ToDecimal turns null into 0, so assigning null sets Amount to 0
                    // rather than null. Example: value 1.2345 with CRCF 10 gives 12.345, which
                    // Math.Round's default to-even rounding makes 12.34.
                    decAmount = Math.Round(Convert.ToDecimal(value) * Currency.CRCF, 2);
                }
                Amount = decAmount;
            }
        }

        public override string ToString()
        {
            string strResult = string.Empty;
            if (this.Currency != null)
            {
                // Builds a format such as {0:#,0.00} when CRRM is 2: a grouped integer part with
                // at least one digit, and exactly CRRM decimals.
                StringBuilder strFormat = new StringBuilder("{0:#,0.");
                int cnt = 0;
                if (this.Currency.CRRM > 0)
                {
                    for (cnt = 0; cnt < this.Currency.CRRM; cnt++)
                    {
                        strFormat.Append("0");
                    }
                }
                else
                {
                    // With CRRM zero or negative the format becomes {0:#,0.#}, which shows at most
                    // one decimal and none when it is zero.
                    strFormat.Append("#");
                }
                strFormat.Append("}");

                // A null Amount prints as 0, and separators follow the current culture. Example:
                // Amount 1234.5 with CRRM 2 prints as 1,234.50 followed by a space and the symbol.
                string DisplayStr = String.Format(strFormat.ToString(), Amount ?? 0);
                string strSymbol = this.Currency.Symbol;
                strResult = string.Format("{0} {1}", DisplayStr, strSymbol);
            }
            return strResult;
        }

    #endregion

        /// <summary>
        /// Возвращает сумму в виде <see cref="RSum"/>.sum_V2 и валюте "sum" для указанной даты.
        /// </summary>
        /// <param name="date">Дата.</param>
        /// <returns>Требуемый результат.</returns>
        public ISum GetResidentCurrencySumEquivalent(DateTime date)
        {
            // AmountInMinimalUnit is null when either Currency or Amount is null, so both must be
            // set before converting.
            if (this.AmountInMinimalUnit == null) throw new RGeneralException("Не указана сумма для конвертации");
            CurrencyConverter oConv = new CurrencyConverter(this, new RCurrencyManager().ResidentCurrency, date);
            oConv.Execute();
            return oConv.DestinationSum;
        }

        /// <summary>
        /// Возвращает сумму в виде <see cref="RSum"/>.sum_V2 и валюте "sum" для операционного дня.
        /// </summary>
        /// <returns>Требуемый результат.</returns>
        public ISum GetResidentCurrencySumEquivalent()
        {
            // Uses the operational date from REnvironment.Current.
            return GetResidentCurrencySumEquivalent(REnvironment.Current.OperDate);
        }

        /// <summary>
        /// Копирование суммы
        /// </summary>
        /// <param name="pSum">Сумма</param>
        public void CopyFromSum(ISum pSum)
        {
            if (pSum != null)
            {
                // Currency is set first: its setter rescales the current amount, and the next line
                // then overwrites Amount from the source's minimal-unit value using the cloned
                // currency's CRCF.
                Currency = (ICurrency)pSum.Currency.Clone();
                AmountInMinimalUnit = pSum.AmountInMinimalUnit;
            }
            else
            {
                Currency = null;
                Amount = null;
            }
        }

        /// <summary>
        /// Модуль суммы
        /// </summary>
        public void AbsSum()
        {
            // Works through the minimal-unit view, so the result is rounded again to two decimals
            // after it is multiplied back by CRCF.
            if (Amount != null && AmountInMinimalUnit != null)
            {
                AmountInMinimalUnit = Math.Abs(AmountInMinimalUnit.Value);
            }
        }
    }
}
