/*
 * Loads the accounts of one typical operation document from table T67, ordered by name. Each row
 * becomes an RFinAccount filled through Load. Both constructors run the query at once, and the one
 * that takes only an ID gives its accounts no base document.
 */
using System.Data;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Financial.OperationDocuments
{
    public class RFinAccountCollection : RBaseViewObjCollection<RFinAccount>
    {
        private decimal _baseDocumentID;
        private RTypicalOperationDocument _baseDocument;

        /// <summary>
        /// Делает выборку по TYPICAL_OPERATION_DOCUMENTS_ID
        /// и заполняет коллекцию.
        /// </summary>
        public RFinAccountCollection(RTypicalOperationDocument baseDocument)
        {
            _baseDocument = baseDocument;
            _baseDocumentID = baseDocument.ID;
            LoadAccounts();
        }

        public RFinAccountCollection(decimal baseDocumentID)
        {
            _baseDocumentID = baseDocumentID;
            LoadAccounts();
        }

        private void LoadAccounts()
        {
            RBaseCommand command = new RBaseCommand(_accounts_Select);
            command.Parameters.Add("IDTP", _baseDocumentID);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // IsLoading stays true while rows are read, so the accounts skip the name check
                // against this collection.
                IsLoading = true;
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    while (reader.Read())
                    {
                        RFinAccount f = new RFinAccount(_baseDocument);
                        f.Load(reader);
                        Add(f);
                    }
                }
                IsLoading = false;
            }
        }

       
        #region SQL

        /// <summary>
        /// The selected column names must match those read in RFinAccount.VirtLoad; :IDTP is the
        /// document ID.
        /// </summary>
        internal static string _accounts_Select = "SELECT T67ASID,T67ACTP, T67ACAS, T67ACFR ,T67IDTP ,T67TRID  FROM T67  " +
            "WHERE T67IDTP=:IDTP   ORDER BY T67ACTP";
        
        #endregion
    }
}
