/*
 * Reads the documents on one account for one date through a report-defined read collection. The
 * account and the date are passed both as report parameters and as input service properties.
 */
using System;
using System.Data;

using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RReadCollectionAttribute("SWIFT_DATA_EXCHANGE.GetObscureAccDocsColl", ColID = "N52SEID", ThisOnly = true)]
    public class RSWIFTObscureSumsDocumentsCollection : RObjectCollection<RSWIFTObscureSumsDocument>
    {
        /// <summary>
        /// Leaves the report parameters and properties at their defaults.
        /// </summary>
        public RSWIFTObscureSumsDocumentsCollection(): base() {}

        public RSWIFTObscureSumsDocumentsCollection(decimal accID, DateTime dateCreated, IReport rep)
            : base(rep)
        {
            m_AccountID = accID;
            m_DocCreateDate = dateCreated;

            // Each parameter is cleared before its value is added, so it holds exactly one value;
            // "from" and "to" both get dateCreated, so the range covers that single date.
            Parameters["AccountID"].Values.Clear();
            Parameters["DateCreate_from"].Values.Clear();
            Parameters["DateCreate_to"].Values.Clear();

            Parameters["AccountID"].Values.Add(accID);
            Parameters["DateCreate_from"].Values.Add(dateCreated);
            Parameters["DateCreate_to"].Values.Add(dateCreated);
        }

        #region Поля
        decimal m_AccountID;
        /// <summary>
        /// Id счета, родительского для загружаемых документов
        /// </summary>
        [RServiceProperty("p_nAccID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Id)]
        public decimal AccountID
        {
            get { return m_AccountID; }
            set { m_AccountID = value; }
        }

        DateTime m_DocCreateDate;
        [RServiceProperty("DocCreateDate", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Date)]
        public DateTime DocCreateDate
        {
            get { return m_DocCreateDate; }
            set { m_DocCreateDate = value; }
        }
        #endregion
    }
}
