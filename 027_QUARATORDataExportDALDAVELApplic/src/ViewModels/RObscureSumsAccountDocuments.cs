/*
 * Describes the credit documents on one transit account, read as RObscureSummCreditDocument items
 * by the procedure named in the RReadCollection attribute. The three simple properties carry the
 * account number, the account id and a creation date as input parameters. Only the report
 * constructor also fills the report's named parameters. A caller that needs the account and date
 * applied there must use that constructor, because the other two set only the account number.
 */
using System;
using QUARATOR.Common;
using System.Data;

using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Платежные поручения на видимых транзитных счетах
    /// </summary>
    [RReadCollection("UFEBM_DATA_EXCHANGE.C_GetDocumentsCollection", ColID = "N52SEID", ThisOnly = true)]
    public class RObscureSumsAccountDocuments: RObjectCollection<RObscureSummCreditDocument>
    {
        protected string m_AccountNumber;
        private decimal m_AccountID;
        private DateTime m_DocCreateDate;

        public RObscureSumsAccountDocuments()
        {
            m_AccountNumber = string.Empty;
        }

        public RObscureSumsAccountDocuments(string accnum)
        {
            m_AccountNumber = accnum;
        }

        /// <summary>
        /// Each named parameter is cleared before its single value is added, so it holds exactly
        /// that one value. DateCreate_from and DateCreate_to both receive dateCreated, so both
        /// bounds of the range are the same date. The named parameters come from the report passed
        /// to the base constructor.
        /// </summary>
        public RObscureSumsAccountDocuments(string accnum, decimal accID, DateTime dateCreated, IReport rep)
            :base(rep)
        {
            this.m_AccountNumber = accnum;
            this.m_AccountID = accID;
            this.m_DocCreateDate  = dateCreated;

            this.Parameters["AccountID"].Values.Clear();
            this.Parameters["p_nAccNum"].Values.Clear();

            this.Parameters["DateCreate_from"].Values.Clear();
            this.Parameters["DateCreate_to"].Values.Clear(); 
               
            this.Parameters["AccountID"].Values.Add(accID);
            this.Parameters["p_nAccNum"].Values.Add(accnum);

            this.Parameters["DateCreate_from"].Values.Add(dateCreated);
            this.Parameters["DateCreate_to"].Values.Add(dateCreated); 
        }

        [RServiceProperty("p_nAccNum", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DbVarchar2)]
        public string AccountNumber
        {
            get
            {
                return m_AccountNumber;
            }

            set
            {
                this.m_AccountNumber = value;
            }
        }

        [RServiceProperty("AccountID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DbDecimal)]
        public decimal AccountID
        {
            get
            {
                return m_AccountID;
            }

            set
            {
                this.m_AccountID = value;
            }
        }

        [RServiceProperty("DocCreateDate", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DbDate)]
        public DateTime DocCreateDate
        {
            get
            {
                return m_DocCreateDate;
            }

            set
            {
                this.m_DocCreateDate = value;
            }
        }
    }
}
