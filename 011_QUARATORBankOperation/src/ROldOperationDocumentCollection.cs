/*
 * Declares two collections of operation documents, each read through the package method named in
 * its attribute, with ColID naming the identifier column. The operation ID property on each
 * collection is bound through RServiceProperty to the named request parameter, so it must be set
 * before reading. FindByID scans the loaded documents and returns the first whose ID equals the
 * argument, or null.
 */
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;
using QUARATOR.Configuration;

namespace QUARATOR.BankOperation
{
	/// <summary>
	/// Коллекция документов операции.
	/// </summary>
    [RReadCollectionAttribute("RMON.GetBankOperationDocuments", AutoAddErrorParam = false,
        Method = RReadMethod.Package, ColID = "n02seid" )]
    public class ROldOperationDocumentCollection1 : RObjectCollection<ROperationDocument>
    {
        private decimal m_nOperationID;

        [RServiceProperty("p_operationId")]
        public decimal OperationID
        {
            get { return m_nOperationID; }
            set { m_nOperationID = value; }
        }
    }

    [RReadCollection("OPERDOC.GetOperationDocuments",
        ColID = "N02SEID", ThisOnly = true)]
    public class ROperationDocumentsCollection : 
        RObjectCollection<ROperationDocument>
    {
        private decimal m_operationId;

        public ROperationDocumentsCollection()
        {
           // The operation ID stays zero until a caller sets it.
           m_operationId = new decimal(0);
        }

        [RServiceProperty("p_nOPID")]
        public decimal OperationId
        {
            get
            {
                return m_operationId;
            }
            set
            {
                m_operationId = value;
            }
        }

        /// <summary>
        /// The comparison is exact decimal equality, so for example 5 and 5.0 match.
        /// </summary>
        public IOperationDocument FindByID(decimal seid)
        {
            IOperationDocument retval = null;
            foreach (IOperationDocument op in this)
            {
                if (op.ID == seid)
                {
                    retval = op;
                    break;
                }
            }
            return retval;
        }
    }
}
