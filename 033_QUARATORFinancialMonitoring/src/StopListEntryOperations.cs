/*
 * Four read-only collections for the operations recorded against stop-list entries. The operations
 * collection is keyed by the entry's ID under p_nSLEN. The other three collections are each keyed
 * by one operation's ID under p_nOBID: primary documents, codes and cancel reasons. Each
 * constructor stores its parent, and the parent's setter copies the parent's ID into the service
 * property, leaving it at 0 when the parent is null. None of the four overrides Save.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.DB.Metadata;

namespace QUARATOR.FinancialMonitoring
{
    [RReadCollection("TERROR_PCKG_XML.StoplistEntryOperations_GetCRS")]
    public class RStopListEntryOperations : RBaseObjectCollection<IStoplistEntryOperation>, IStopListEntryOperations    
    {

        public RStopListEntryOperations(IStoplistEntry stoplistEntry)
        {
            this.StoplistEntry = stoplistEntry;
        }
        /// <summary>
        /// Entry ID sent as p_nSLEN when the operations are read.
        /// </summary>
        [RServiceProperty("p_nSLEN")]
        private decimal StoplistEntryID { get; set; }

        private IStoplistEntry m_StoplistEntry;
        [RNonServiceProperty]
        private IStoplistEntry StoplistEntry
        {
            get { return m_StoplistEntry; }
            set
            {
                m_StoplistEntry = value;
                if (value != null)
                    StoplistEntryID = value.ID;
            }
        }
    }

    /// <summary>
    /// Primary documents of one operation, read through a different procedure from the operation
    /// list itself.
    /// </summary>
    [RReadCollection("TERROR_PCKG_XML.StoplistEntryPrimDocs_GetCRS")]
    public class RStopListEntryOperationPrimaryDocuments : RBaseObjectCollection<IStoplistEntryOperationPrimaryDocument>, IStopListEntryOperationPrimaryDocuments
    {

        public RStopListEntryOperationPrimaryDocuments(IStoplistEntryOperation stoplistEntryOperation)
        {
            this.StoplistEntryOperation = stoplistEntryOperation;
        }
        /// <summary>
        /// The ID of the owning operation, sent as p_nOBID.
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private decimal StoplistEntryOperationID { get; set; }



        private IStoplistEntryOperation m_StoplistEntryOperation;
        [RNonServiceProperty]
        private IStoplistEntryOperation StoplistEntryOperation
        {
            get { return m_StoplistEntryOperation; }
            set
            {
                m_StoplistEntryOperation = value;
                // A null operation leaves the ID at 0, so the read runs with that value.
                if (value != null)
                    StoplistEntryOperationID = value.ID;
            }
        }
    }


    /// <summary>
    /// Codes attached to one operation, keyed the same way as the primary documents.
    /// </summary>
    [RReadCollection("TERROR_PCKG_XML.StoplistEntryStgOpCodes_GetCRS")]
    public class RStopListEntryOperationStrangeCodes : RBaseObjectCollection<IStoplistEntryOperationStrangeCode>, IStopListEntryOperationStrangeCodes
    {

        public RStopListEntryOperationStrangeCodes(IStoplistEntryOperation stoplistEntryOperation)
        {
            this.StoplistEntryOperation = stoplistEntryOperation;
        }
        /// <summary>
        /// Operation ID under p_nOBID.
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private decimal StoplistEntryOperationID { get; set; }



        private IStoplistEntryOperation m_StoplistEntryOperation;
        [RNonServiceProperty]
        private IStoplistEntryOperation StoplistEntryOperation
        {
            get { return m_StoplistEntryOperation; }
            set
            {
                m_StoplistEntryOperation = value;
                if (value != null)
                    StoplistEntryOperationID = value.ID;
            }
        }
    }

    /// <summary>
    /// Cancel-reason codes of one operation, also keyed by the operation's ID.
    /// </summary>
    [RReadCollection("TERROR_PCKG_XML.StoplistEntryCancRsnCds_GetCRS")]
    public class RStopListEntryOperationCancelReasons : RBaseObjectCollection<IStopListEntryOperationCancelReason>, IStopListEntryOperationCancelReasons
    {

        public RStopListEntryOperationCancelReasons(IStoplistEntryOperation stoplistEntryOperation)
        {
            this.StoplistEntryOperation = stoplistEntryOperation;
        }
        /// <summary>
        /// Operation ID passed as p_nOBID, the same key as the other two child collections of an
        /// operation.
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private decimal StoplistEntryOperationID { get; set; }



        private IStoplistEntryOperation m_StoplistEntryOperation;
        [RNonServiceProperty]
        private IStoplistEntryOperation StoplistEntryOperation
        {
            get { return m_StoplistEntryOperation; }
            set
            {
                m_StoplistEntryOperation = value;
                if (value != null)
                    StoplistEntryOperationID = value.ID;
            }
        }
    }
}
