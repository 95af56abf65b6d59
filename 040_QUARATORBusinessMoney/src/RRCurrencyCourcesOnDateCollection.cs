/*
 * Reads currency courses for one exchange-rate id and one effective date through the read service
 * named in RReadCollection. Both values go in as input parameters p_nRTYP and p_nDTEF, and callers
 * can pick one course by its base and second currency.
 */
using System;
using System.Data;
using System.Xml.Serialization;

using QUARATOR.Common;
using QUARATOR.Core.Metadata.EntityModel;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.ViewModel;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Money
{
    [RReadCollection("COURSE.GetExchRCourses", ThisOnly = true)]
    public class RRCurrencyCourcesOnDateCollection : RBaseObjectCollection<RCurrencyCourseOnDate>
    {
        #region Поля
        /// <summary>
        /// Protected so a subclass constructor can set them directly. The parameterless constructor
        /// leaves 0 and DateTime.MinValue.
        /// </summary>
        protected decimal m_IdExchangeRate;
        protected DateTime m_Date; 
        #endregion

        #region .ctor
        public RRCurrencyCourcesOnDateCollection() { }
        public RRCurrencyCourcesOnDateCollection(decimal exchRateId, DateTime date) 
        {
            m_IdExchangeRate = exchRateId;
            m_Date = date;
        }
        #endregion

        #region Свойства
        [RServiceProperty("p_nRTYP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
        public decimal IdExchangeRate
        {
            get { return m_IdExchangeRate; }
            set { m_IdExchangeRate = value; }
        }

        [RServiceProperty("p_nDTEF", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DATETIME)]
        public DateTime DateTimeEffective
        {
            get { return m_Date; }
            set { m_Date = value; }
        } 
        #endregion

        #region Методы
        public RCurrencyCourseOnDate FindByBaseCurrAndCuee(decimal idBase, decimal idCurr)
        {
            RCurrencyCourseOnDate oResult = null;
            // Linear scan in collection order. The first item whose base and second currency both
            // match wins, and null is returned when none matches or the collection is empty.
            foreach (RCurrencyCourseOnDate oItem in this)
            {
                if (oItem.IdBaseCurrency == idBase && oItem.IdSecondCurrency == idCurr)
                {
                    oResult = oItem;
                    break;
                }
            }

            return oResult;
        }
        #endregion
    }
}
