/*
 * Keeps the birthdates read for one stop-list entry. On a save with changes it clears the stored
 * set through the deleter and writes the remaining dates again as new rows, each stamped with the
 * entry's ID, stoplist ID and number. changedDates records which stored dates Save re-marked as
 * New, so that RollbackSetNew can clear that flag again. After the base save, one more service
 * call runs for the entry whenever no live dates are left.
 */
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.Services;

namespace QUARATOR.FinancialMonitoring
{
    [RReadCollection("TERROR_PCKG.StoplistEntryBirtdates_GetCRS")]
    public class RStoplistEntryBirthdates : RBaseObjectCollection<IStoplistEntryBirthdate>,
                                                IStoplistEntryBirthdates
    {
        public RStoplistEntryBirthdates(IStoplistEntry StoplistEntry)
        {
            this.StoplistEntry = StoplistEntry;
        }

        /// <summary>
        /// Entry key passed as the service property p_nSLEN. It keeps its default of 0 if the entry
        /// given is null.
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
        /// Dates switched from stored to New by the last Save that had changes.
        /// </summary>
        private System.Collections.Generic.List<RStoplistEntryBirthdate> changedDates = new System.Collections.Generic.List<RStoplistEntryBirthdate>();

        public override void Save(IRSaveProvider provider)
        {
            if (Changed)
            {
                changedDates.Clear();

                // Needs StoplistEntry and its Stoplist to be set. The deleter gets both IDs.
                new StoplistEntryBirthdatesDeleter() { StoplistEntryID = StoplistEntry.ID, StoplistID = StoplistEntry.Stoplist.ID }
                    .Execute(provider);

                // Deleted dates are excluded, so the delete removes them for good.
                var datesToResave = this.Where(date => !date.New && !date.Deleted);
                foreach (RStoplistEntryBirthdate dateToResave in datesToResave)
                {
                    dateToResave.New = true;
                    changedDates.Add(dateToResave);
                }

                // Runs after the re-marking loop, so it stamps both the re-marked dates and the
                // added ones. For example, three stored dates with one deleted, plus one added
                // date, gives three rows.
                var newDates = this.Where(date => date.New);
                foreach (RStoplistEntryBirthdate newDate in newDates)
                {
                    newDate.StoplistEntryID = StoplistEntry.ID;
                    newDate.StoplistID = StoplistEntry.Stoplist.ID;
                    newDate.StoplistSubjectNumber = StoplistEntry.Number;
                }
            }

            base.Save(provider);

            // Runs after saving whenever no birthdates remain, even when nothing changed; rows
            // only marked Deleted do not count as remaining.
            if (!this.Any(date => !date.Deleted))
            {
                // This call reads StoplistEntry and its Stoplist even on a save with no changes,
                // so both must be set whenever Save is called.
                new StoplistEntry_Q06Fulfill()
                { StoplistEntryID = StoplistEntry.ID, StoplistID = StoplistEntry.Stoplist.ID }.Execute(provider);
            }
        }

        /// <summary>
        /// Clears New only on the dates recorded in changedDates.
        /// </summary>
        public void RollbackSetNew()
        {
            foreach (var changedDate in changedDates)
                changedDate.New = false;
        }
    }
}
