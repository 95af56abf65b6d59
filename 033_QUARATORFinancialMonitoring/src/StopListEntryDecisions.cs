/*
 * Two read-only collections, neither of which overrides Save. One holds the decisions of a
 * stop-list entry and is read by the entry's ID under p_nSLEN. The other holds the subjects of one
 * decision and is read by that decision's ID under p_nOBID. Each collection keeps its parent
 * object out of the service properties and keeps only the parent's ID in them.
 */
using QUARATOR.DB.Metadata;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring
{
    [RReadCollection("TERROR_PCKG_XML.StoplistEntryDecisions_GetCRS")]
    public class RStopListEntryDecisions : RBaseObjectCollection<IStoplistEntryDecision>, IStopListEntryDecisions    
    {
        public RStopListEntryDecisions(IStoplistEntry stoplistEntry)
        {
            this.StoplistEntry = stoplistEntry;
        }
        /// <summary>
        /// Service property p_nSLEN. It stays 0 if a null entry is passed in.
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
    /// Child collection of a single decision, not of the whole entry.
    /// </summary>
    [RReadCollection("TERROR_PCKG_XML.StoplistEntrySubjDecis_GetCRS")]
    public class RStopListEntryDecisionSubjects : RBaseObjectCollection<IStopListEntryDecisionSubject>, IStopListEntryDecisionSubjects    
    {

        public RStopListEntryDecisionSubjects(IStoplistEntryDecision stoplistDecisionEntry)
        {
            this.StopListDecisionsEntry = stoplistDecisionEntry;
        }
        /// <summary>
        /// The decision's ID, sent as p_nOBID rather than the entry key p_nSLEN.
        /// </summary>
        [RServiceProperty("p_nOBID")]
        private decimal StopListDecisionID { get; set; }



        private IStoplistEntryDecision m_StopListDecisionsEntry;
        [RNonServiceProperty]
        private IStoplistEntryDecision StopListDecisionsEntry
        {
            get { return m_StopListDecisionsEntry; }
            set
            {
                m_StopListDecisionsEntry = value;
                if (value != null)
                    StopListDecisionID = value.ID;
            }
        }
    }
}
