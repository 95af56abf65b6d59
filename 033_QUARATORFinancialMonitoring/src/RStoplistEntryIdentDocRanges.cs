/*
 * Keeps the identity-document ranges read for one stop-list entry and rewrites the full set when
 * any of them changed. Save calls the deleter with the entry and stoplist IDs. It then sets New on
 * each stored range that is not deleted and records it in changedRanges. Finally it stamps all New
 * ranges with the entry ID, stoplist ID and number before the base save. RollbackSetNew uses
 * changedRanges to clear New again.
 */
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.Services;

namespace QUARATOR.FinancialMonitoring
{
    [RReadCollection("TERROR_PCKG.StoplistEntryIDocRanges_GetCRS")]
    public class RStoplistEntryIdentDocRanges : RBaseObjectCollection<IStoplistEntryIdentDocRange>,
                                                IStoplistEntryIdentDocRanges
    {
        public RStoplistEntryIdentDocRanges(IStoplistEntry StoplistEntry)
        {
            this.StoplistEntry = StoplistEntry;
        }

        /// <summary>
        /// Entry key exposed as the service property p_nSLEN, copied from the entry only when the
        /// entry is not null.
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

        /// <summary>
        /// Ranges re-marked as New by the last Save that had changes. It is cleared only at the
        /// start of such a Save.
        /// </summary>
        private System.Collections.Generic.List<RStoplistEntryIdentDocRange> changedRanges = new System.Collections.Generic.List<RStoplistEntryIdentDocRange>();

        public override void Save(IRSaveProvider provider)
        {
            if (Changed)
            {
                changedRanges.Clear();

                // Throws if StoplistEntry or its Stoplist is null.
                new StoplistEntryIdenDocRangesDeleter() { StoplistEntryID = StoplistEntry.ID, StoplistID = StoplistEntry.Stoplist.ID }
                    .Execute(provider);

                // Skipping Deleted ranges means the delete drops them and nothing writes them
                // back.
                var rangesToResave = this.Where(docRange => !docRange.New && !docRange.Deleted);
                foreach (RStoplistEntryIdentDocRange rangeToResave in rangesToResave)
                {
                    rangeToResave.New = true;
                    changedRanges.Add(rangeToResave);
                }

                // This query runs after the loop above, so ranges re-marked there are also
                // stamped. For example, one stored range and two added ranges give three stamped
                // rows.
                var newRanges = this.Where(docRange => docRange.New);
                foreach (RStoplistEntryIdentDocRange newRange in newRanges)
                {
                    newRange.StoplistEntryID = StoplistEntry.ID;
                    newRange.StoplistID = StoplistEntry.Stoplist.ID;
                    newRange.StoplistSubjectNumber = StoplistEntry.Number;
                }
            }

            base.Save(provider);
        }

        /// <summary>
        /// Only the ranges recorded by Save are reset. Ranges that were New already stay New.
        /// </summary>
        public void RollbackSetNew()
        {
            foreach (var changedRange in changedRanges)
                changedRange.New = false;
        }
    }
}
