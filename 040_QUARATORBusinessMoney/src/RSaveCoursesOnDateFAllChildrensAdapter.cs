/*
 * Passes an exchange-rate id and an effective date to the service named in RServiceName, whose
 * summary describes saving courses on that date for all child course types. Both values go in as
 * input parameters p_nB40RTYP (number) and p_nB40DTEF (datetime).
 */
using System;
using System.Data;

using QUARATOR.Common;

namespace QUARATOR.Business.Money
{
    /// <summary>
    /// Адаптер сохранения курсов на дату для всех дочерних типов курса по фасету.
    /// </summary>
    [RServiceName("COURSE.SaveCoursesOnDtFAllChs", AutoAddErrorParam = true)]
    public class RSaveCoursesOnDateFAllChildrensAdapter : RExecServiceAdapter
    {
        private decimal m_ExchangeRateID;
        private DateTime m_DateTimeEffective;

        /// <summary>
        /// Both values are non-nullable here, unlike the nullable id of the criteria-check adapter.
        /// The property setters can still replace them after construction.
        /// </summary>
        public RSaveCoursesOnDateFAllChildrensAdapter(decimal rtyp, DateTime tm)
        {
            m_ExchangeRateID = rtyp;
            m_DateTimeEffective = tm;
        }

        #region Прорертис
        [RServiceProperty("p_nB40RTYP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
        public decimal ExchangeRateID
        {
            get { return m_ExchangeRateID; }
            set { m_ExchangeRateID = value; }
        }
        [RServiceProperty("p_nB40DTEF", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DATETIME)]
        public DateTime DateTimeEffective
        {
            get { return m_DateTimeEffective; }
            set { m_DateTimeEffective = value; }
        } 
        #endregion
    }
}
