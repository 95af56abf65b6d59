/*
 * Draft operation document that holds identifiers for its source and parent documents and for its
 * primary and secondary objects with their base types and divisions, along with a typical-document
 * ID and a set of named parameters.
 */
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Core;

namespace QUARATOR.BankOperation
{
    public class RDraftOperationDocument : IDraftOperationDocument
    {
        private RNamedNullableValueListBase m_Parameters;

        public RDraftOperationDocument() { }

        public decimal ID { get; private set; }

        public int CreatedPhase { get; private set; }

        public decimal SourceDocumentID { get; set; }

        public decimal? ParentDocumentID { get; set; }

        public decimal PrimaryObjectID { get; set; }

        public decimal SecondaryObjectID { get; set; }

        public long PrimaryObjectBaseTypeID { get; set; }

        public long SecondaryObjectBaseTypeID { get; set; }

        public decimal PrimaryObjectDivisionID { get; set; }

        public decimal SecondaryObjectDivisionID { get; set; }

        public decimal TypicalOperationDocumentID { get; set; }

        public ITypicalOperationDocument TypicalOperationDocument
        {
            get
            {
                // Looks up the typical document again on every access through the static getter,
                // using the current TypicalOperationDocumentID. Nothing is cached here.
                return RTypicalOperationDocument.GetTypicalOperationDocument(this.TypicalOperationDocumentID);
            }
        }
        
        public INamedNullableValueList Parameters
        {
            // Creates the parameter list on first access and returns that same instance
            // afterwards.
            get
            {
                RNamedNullableValueListBase list = m_Parameters;
                if (list == null)
                {
                    list = new RNamedNullableValueList();
                    m_Parameters = list;
                }
                return list;
            }
        }
    }
}
