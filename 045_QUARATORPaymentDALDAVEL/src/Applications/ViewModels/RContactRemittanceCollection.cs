/*
 * Typed collection of RContactRemittance objects. Its attribute names a business read procedure
 * and N52SEID as the ID column. In findRemittance that read is replaced by a find service set as
 * Adapter. TrnReference feeds the p_EXNM input parameter and starts as an empty string.
 */
using QUARATOR.Common;
using QUARATOR.Business.Payment;
using System.Data;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Коллекция контактных переводов.
    /// </summary>
    [RReadCollection("CONTACTNG_ONLINE.GetContactRemittances", ColID = "N52SEID", ThisOnly = true)]
    public class RContactRemittanceCollection : RObjectCollection<RContactRemittance>
    {
        #region Поля
        string m_EXNM = string.Empty;
        #endregion // Поля
        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public RContactRemittanceCollection()
        {
        }
        #endregion // Конструкторы
        #region Свойства

        /// <summary>
        /// Идентификатор перевода в системе исходящей отправки
        /// </summary>
        [RServiceProperty("p_EXNM", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
        public string TrnReference
        {
            get { return m_EXNM; }
            set { m_EXNM = value; }
        }
        #endregion // Свойства
    }
}
