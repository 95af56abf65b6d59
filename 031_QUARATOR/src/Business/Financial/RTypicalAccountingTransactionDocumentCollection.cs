/*
 * Keeps a static list of typical accounting transaction documents read from T61 rows with T61TYPE
 * = 2, and defines a not-found exception. Each row's ID goes through the business object factory,
 * so the list holds the factory's objects. A row is applied to such an object only when it is not
 * already loaded. Load overloads either open a pooled connection or use the one given, and read
 * either the base SELECT or a service adapter's reader. Find searches by ID and throws rather than
 * returning null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Interfaces.Financial;
using QUARATOR.Core;

namespace QUARATOR.Business.Financial
{
	public class RTypicalAccountingTransactionDocumentNotFoundException : RGeneralException
	{
		/// <summary>
		/// Passes the code "SM001" and the ID as text to the base exception.
		/// </summary>
		public RTypicalAccountingTransactionDocumentNotFoundException(decimal p_nIDTP) : base("SM001",p_nIDTP.ToString())
		{}
	}

    public class RTypicalAccountingTransactionDocumentCollection : List<RTypicalAccountingTransactionDocument>
    {
        #region Статическая коллекия
        private static RTypicalAccountingTransactionDocumentCollection m_TypicalAccountingTransactionDocumentCollection;
        public static RTypicalAccountingTransactionDocumentCollection TypicalAccountingTransactionDocumentCollection
        {
            get
            {
                // Built and loaded on first access and stored statically, so later calls reuse the
                // same list without reloading.
                RTypicalAccountingTransactionDocumentCollection tmpVAl = m_TypicalAccountingTransactionDocumentCollection;
                if (tmpVAl == null)
                {
                    tmpVAl = new RTypicalAccountingTransactionDocumentCollection();
                    tmpVAl.Load();
                    m_TypicalAccountingTransactionDocumentCollection = tmpVAl;
                }
                return tmpVAl;
            }
        }
        #endregion

        public void Load()
        {
            using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Load(pConnection);
            }
        }


        public void Load(IRSaveProvider pConnection)
        {
            // The base SELECT gets the type condition appended and is ordered by its first column.
            string strCommandSql = RBaseTypicalOperationDocument.SQLStatement_Select + "T61TYPE = 2 ORDER BY 1";
            RBaseCommand command = new RBaseCommand(strCommandSql);
            using (IRDataReader commandReader = pConnection.ExecuteReader(command.SQL, command.Parameters))
            {
                // The rows are buffered into a DataTable before the objects are filled.
                DataTable dt = commandReader.FetchInDataTable(int.MaxValue);
                using (DataTableReader reader = new DataTableReader(dt))
                {
                    while (reader.Read())
                    {
                        decimal id = Convert.ToDecimal(reader["T61FHTP"]);
                        RTypicalAccountingTransactionDocument doc = RBusinessObjectFactory.Current.GetObject(id, RObjectStandardTypes.TypicalAccountingTransactionDocument) as RTypicalAccountingTransactionDocument;
                        // An object the factory already holds in a loaded state keeps its state;
                        // the row is applied only to an unloaded one.
                        if (doc != null && (!doc.IsLoaded))
                        {
                            doc.Load(reader);
                        }
                        this.Add(doc);
                    }
                }
            }
        }

        public void Load(RBaseCollectionServiceAdapter serviceAdapter, IRSaveProvider pConnection)
        {
            // This overload reads straight from the service adapter's reader without buffering,
            // and each row must carry T61FHTP.
            using (IRDataReader reader = serviceAdapter.GetDataReader(pConnection))
            {
                while (reader.Read())
                {
					decimal id = Convert.ToDecimal(reader["T61FHTP"]);
                    RTypicalAccountingTransactionDocument doc = RBusinessObjectFactory.Current.GetObject(id, RObjectStandardTypes.TypicalAccountingTransactionDocument) as RTypicalAccountingTransactionDocument;
					if (doc != null && (!doc.IsLoaded))
					{
						doc.Load(reader);
					}
                    this.Add(doc);
                }
            }
        }

        public void Load(RBaseCollectionServiceAdapter serviceAdapter)
        {
            using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Load(serviceAdapter, pConnection);
            }
        }


        /// <summary>
        /// Linear scan returning the first document with a matching ID; when none matches it throws
        /// RTypicalAccountingTransactionDocumentNotFoundException, so the result is never null.
        /// </summary>
        public RTypicalAccountingTransactionDocument Find(decimal idtp)
        {
            RTypicalAccountingTransactionDocument rA = null;
            foreach (RTypicalAccountingTransactionDocument ro in this)
            {
                if (ro.ID == idtp)
                {
                    rA = ro;
                    break;
                }
            }
            if (rA == null) throw new RTypicalAccountingTransactionDocumentNotFoundException(idtp);
            return rA;
        }
    }
}
