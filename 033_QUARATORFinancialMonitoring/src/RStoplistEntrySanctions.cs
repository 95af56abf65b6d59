/*
 * Keeps the sanctions read for one stop-list entry and rewrites all of them once any has changed.
 * Save first calls the deleter with the entry and stoplist IDs. It then re-marks each stored
 * sanction that is not deleted as New, sets its IDs and records it. Next it gives every New
 * sanction the entry and stoplist IDs, with no subject number, and the base class writes them.
 * RollbackSetNew undoes the re-marking.
 */
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.Services;

namespace QUARATOR.FinancialMonitoring
{
    [RReadCollection("TERROR_PCKG.StoplistEntrySanctions_GetCRS")]
    public class RStoplistEntrySanctions : RBaseObjectCollection<IStoplistEntrySanction>,
                                                IStoplistEntrySanctions
    {
        public RStoplistEntrySanctions(IStoplistEntry StoplistEntry)
        {
            this.StoplistEntry = StoplistEntry;
        }

        /// <summary>
        /// Key of the owning entry, passed on as the service property p_nSLEN. It is left at 0 for
        /// a null entry.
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
        /// Sanctions that the last Save with changes turned from stored into New.
        /// </summary>
        private System.Collections.Generic.List<RStoplistEntrySanction> changedSanctions = new System.Collections.Generic.List<RStoplistEntrySanction>();

        public override void Save(IRSaveProvider provider)
        {
            if (Changed)
            {
                changedSanctions.Clear();

                // Throws when StoplistEntry or its Stoplist is null.
                new StoplistEntrySanctionsDeleter() { StoplistEntryID = StoplistEntry.ID, StoplistID = StoplistEntry.Stoplist.ID }
                    .Execute(provider);

                // Sanctions marked Deleted are skipped, so the delete removes them permanently.
                var sanctionsToResave = this.Where(san => !san.New && !san.Deleted);
                foreach (RStoplistEntrySanction sanctionToResave in sanctionsToResave)
                {
                    sanctionToResave.New = true;
                    // These IDs are repeated by the next loop, since these sanctions are New once
                    // this line has run.
                    sanctionToResave.StoplistEntryID = StoplistEntry.ID;
                    sanctionToResave.StoplistID = StoplistEntry.Stoplist.ID;
                    changedSanctions.Add(sanctionToResave);
                }

                // Evaluated after the loop above, so it includes the re-marked sanctions. For
                // example, two stored sanctions and no added ones still give two stamped rows.
                var newSanctions = this.Where(san => san.New);
                foreach (RStoplistEntrySanction newSanction in newSanctions)
                {
                    newSanction.StoplistEntryID = StoplistEntry.ID;
                    newSanction.StoplistID = StoplistEntry.Stoplist.ID;
                }
            }

            base.Save(provider);
        }

        /// <summary>
        /// Sets New back to false only on the sanctions recorded in changedSanctions.
        /// </summary>
        public void RollbackSetNew()
        {
            foreach (var changedSanction in changedSanctions)
                changedSanction.New = false;
        }
    }
}
