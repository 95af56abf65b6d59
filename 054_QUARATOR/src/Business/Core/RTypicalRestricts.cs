/*
 * Gathers the inputs for testing an operation against a restriction template, and runs that test
 * in the database. A caller creates RTypicalRestrictTest from a template, fills the amounts,
 * counts, dates, currency, account and extra parameters it has, then calls Test with a connection.
 * Test converts the amounts to integer minor units, maps empty values to nulls, calls the
 * RESTRACC.TEST_RESTRICTION_RECORD table function and turns each returned row into a
 * RTypicalRestrictTestResultItem. The rows come back in a list ordered by their SN code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Business.Financial;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.Unity.Core;

namespace QUARATOR.Business.Core
{
    public class RTypicalRestrictTest
    {
        /// <summary>
        /// Шаблон ограничения
        /// </summary>
        public RTypicalRestrictTest(RTypicalRestrict typicalRestrict)
        {
            // Every optional input starts as null, so Test sends nothing for values the caller
            // leaves unset.
            m_pTypicalRestrict = typicalRestrict;
            m_nSumma = null;
            m_nCurrentSumma = null;
            m_nOperationCount = null;
            m_nCurrentOperationCount = null;
            ICurrencyManager currManager = ServiceLocator.Instance.Resolve<ICurrencyManager>();
            // The currency starts as the manager's Empty, which Test sends as null.
            m_pCurrency = currManager.Empty;
            // The document type comes from the template and can be overridden before Test.
            m_pTypicalOperationDocument = typicalRestrict.TypicalOperationDocument;
            m_dtOperationDate = null;
            m_nOperationSumma = null;
            m_Parameters = new RNamedNullableValueList();
        }

        private RTypicalRestrict m_pTypicalRestrict;
        public RTypicalRestrict TypicalRestrict
        {
            get { return m_pTypicalRestrict; }
        }

        IAccount m_pAccount;
        /// <summary>
        /// Счет
        /// </summary>
        public IAccount Account
        {
            get { return m_pAccount; }
            set	
            {
                m_pAccount = value;
            }
        }

        Decimal? m_nSumma;
        /// <summary>
        /// Сумма операции
        /// </summary>
        public Decimal? Summa
        {
            get { return m_nSumma; }
            set
            {
                m_nSumma = value;
            }
        }

        Decimal? m_nCurrentSumma;
        /// <summary>
        /// Сумма за период действия шаблона
        /// </summary>
        public Decimal? CurrentSumma
        {
            get { return m_nCurrentSumma; }
            set
            {
                m_nCurrentSumma = value;
            }
        }

        Decimal? m_nOperationCount;
        /// <summary>
        /// Количество операций в день
        /// </summary>
        public Decimal? OperationCount
        {
            get { return m_nOperationCount; }
            set
            {
                m_nOperationCount = value; 
            }
        }

        Decimal? m_nCurrentOperationCount;
        /// <summary>
        /// Количество операций за период действия шаблона
        /// </summary>
        public Decimal? CurrentOperationCount
        {
            get { return m_nCurrentOperationCount; }
            set
            {
                m_nCurrentOperationCount = value; 
            }
        }

        ICurrency m_pCurrency;
        /// <summary>
        /// Валюта
        /// </summary>
        public  ICurrency Currency
        {
            get { return m_pCurrency; }
            set
            {
                m_pCurrency = value;
            }
        }

        ITypicalOperationDocument m_pTypicalOperationDocument;
        /// <summary>
        /// Тип документа
        /// </summary>
        public  ITypicalOperationDocument TypicalOperationDocument
        {
            get { return m_pTypicalOperationDocument; }
            set
            {
                m_pTypicalOperationDocument = value;
            }
        }

        DateTime? m_dtOperationDate;
        /// <summary>
        /// Дата операции
        /// </summary>
        public DateTime? OperationDate
        {
            get { return m_dtOperationDate; }
            set
            {
                m_dtOperationDate = value;
            }
        }

        Decimal? m_nOperationSumma;
        /// <summary>
        /// Сумма оборотов на тек. день (входящая сумма за последнюю операцию)
        /// </summary>
        public Decimal? OperationSumma
        {
            get { return m_nOperationSumma; }
            set
            {
                m_nOperationSumma = value;
            }
        }

        private RNamedNullableValueList m_Parameters;
        /// <summary>
        /// Дополнительные параметры проверки
        /// </summary>
        public RNamedNullableValueList Parameters
        {
            get { return m_Parameters; }
        }

        /// <summary>
        /// Runs a new query on each call and does not keep the result; the test is decided by the
        /// database function.
        /// </summary>
        public RTypicalRestrictTestResult Test(IRSaveProvider connection)
        {
            #region SQLCommandDefinition
            // In rows whose SN is 'ERROR', the VS column carries the INTF value instead, so the
            // error text comes through the same field.
            string strSQL = @"select SN, SNAME, decode(SN, 'ERROR', INTF, VS) as VS from table (RESTRACC.TEST_RESTRICTION_RECORD(:LTYP,NULL,NULL,NULL,NULL,NULL,NULL,:SCNT,:DCNT,:SSUM,:TSUM,:CURC,:IDTP,:TURN,0,:TURNDATE,:ACNC,:PARAMS)) order by SN";
            #endregion
               RBaseCommand cmd = new RBaseCommand(strSQL);
			cmd.Parameters.Add("LTYP", TypicalRestrict.ID);
			cmd.Parameters.Add("SCNT", OperationCount);
			cmd.Parameters.Add("DCNT", CurrentOperationCount);
            decimal val;
            if (Summa != null)
            {
                // Amounts go to the database multiplied by 100; for example 12.34 becomes 1234,
                // and an unset amount is sent as null.
                val = Summa.Value * 100;
                cmd.Parameters.Add("SSUM", val);
            }
            else
            {
                cmd.Parameters.Add("SSUM", null);
            }

            if (CurrentSumma != null)
            {
                val = CurrentSumma.Value * 100;
                cmd.Parameters.Add("TSUM", val);
            }
            else
            {
                cmd.Parameters.Add("TSUM", null);
            }
			// The currency is compared with the manager's Empty and is sent as null when they
			// match, otherwise as its ID.
			cmd.Parameters.Add("CURC", Currency == ServiceLocator.Instance.Resolve<ICurrencyManager>().Empty ? null : Currency.ID);
			cmd.Parameters.Add("IDTP", TypicalOperationDocument == ServiceLocator.Instance.Resolve<ITypicalOperationDocumentManager>().Empty ? null : TypicalOperationDocument.ID);
            if (OperationSumma != null)
            {
                val = OperationSumma.Value * 100;
                cmd.Parameters.Add("TURN", val);
            }
            else
            {
                // Unlike the other amounts, an unset turnover is sent as 0 rather than null.
                val = 0;
                cmd.Parameters.Add("TURN", val);
            }
            
			cmd.Parameters.Add("TURNDATE", OperationDate);
			// With no account set, null is passed.
			cmd.Parameters.Add("ACNC", Account == null ? null : Account.ID);
            // The extra parameters go as one string joined with "^".
            cmd.Parameters.Add("PARAMS", Parameters.GetAsTokenizeString("^"));
			
            RTypicalRestrictTestResult rResult = new RTypicalRestrictTestResult();
            // The reader is disposed once all rows have been read, even if building an item
            // throws.
            using (IDataReader dr = connection.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                while (dr.Read())
                {
                    // SN and SNAME are read as strings directly, while VS may be null and goes
                    // through RParamConverter.nvl before being turned into a string.
                    RTypicalRestrictTestResultItem item = new RTypicalRestrictTestResultItem(dr.GetString(0), dr.GetString(1), Convert.ToString(RParamConverter.nvl(dr["VS"], typeof(string))));
                    rResult.Add(item);
                }
            }
            return rResult;
        }
    }

    /// <summary>
    /// One row of a test result: the restriction class code, its name and the check value; only
    /// this assembly can create it.
    /// </summary>
    public class RTypicalRestrictTestResultItem
    {
        internal RTypicalRestrictTestResultItem(string code, string name, string value)
        {
            m_sCode = code;
            m_sName = name;
            m_sValue = value;
        }

        private string m_sCode;
        /// <summary>
        /// Код класса ограничения
        /// </summary>
        public string Code
        {
            get { return m_sCode; }
        }

        private string m_sName;
        /// <summary>
        /// Наименование класса ограничения
        /// </summary>
        public string Name
        {
            get { return m_sName; }
        }

        private string m_sValue;
        /// <summary>
        /// Результат проверки
        /// </summary>
        public string Value
        {
            get { return m_sValue; }
        }
    }

    /// <summary>
    /// The rows from one Test call, kept in database order.
    /// </summary>
    public class RTypicalRestrictTestResult : List<RTypicalRestrictTestResultItem>
    {
    }
}
