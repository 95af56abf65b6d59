/*
 * Wraps the COURSE.GETRATECB service call. The currency ID, base currency ID and date go in as the
 * CURC, BCUR and RTDT parameters, and the quote comes back in the SUMM output parameter as Course.
 * Every constructor sets the inputs and zeroes Course, so Course stays 0 until the call fills it.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Money
{
    [RServiceName("COURSE.GETRATECB", AutoAddErrorParam = false)]
    public class RGetNationalAmountAdapter : RExecServiceAdapter
    {
        private decimal m_CurrencyID;
        private decimal m_BaseCurrencyID;
        private DateTime m_Date;
        private double m_Course;

        /// <summary>
        /// The date-only form uses the resident currency's ID as the currency, which resolves
        /// ResidentCurrency from configuration on first use.
        /// </summary>
        public RGetNationalAmountAdapter(DateTime p_Date)
            : this(RCurrency.ResidentCurrency.ID, p_Date)
        { }

        public RGetNationalAmountAdapter(decimal currencyID, DateTime date)
        {
            m_CurrencyID = currencyID;
            // Without an explicit base currency, the BCUR parameter is sent as 0.
            m_BaseCurrencyID = 0;
            m_Date = date;
            m_Course = 0;
        }

        public RGetNationalAmountAdapter(decimal currencyID, DateTime date, decimal baseCurrencyID)
        {
            m_CurrencyID = currencyID;
            m_BaseCurrencyID = baseCurrencyID;
            m_Date = date;
            m_Course = 0;
        }

        #region Входные параметры

        /// <summary>
        /// Идентификатор валюты
        /// </summary>
        [RServiceProperty("CURC")]
        public decimal CurrencyID
        {
            get { return m_CurrencyID; }
            set { m_CurrencyID = value; }
        }

        /// <summary>
        /// Идентификатор базовой валюты
        /// </summary>
        [RServiceProperty("BCUR")]
        public decimal BaseCurrencyID
        {
            get { return m_BaseCurrencyID; }
            set { m_BaseCurrencyID = value; }
        }

        /// <summary>
        /// Дата
        /// </summary>
        [RServiceProperty("RTDT")]
        public DateTime Date
        {
            get { return m_Date; }
            set { m_Date = value; }
        }

        #endregion Входные параметры

        #region Результаты

        /// <summary>
        /// Котировка в валюте
        /// </summary>
        [RServiceProperty("SUMM", OutDbType = DbParameterType.Double, Direction = ParameterDirection.Output)]
        public double Course
        {
            get { return m_Course; }
            set { m_Course = value; }
        }

        #endregion Результаты
    }
}
