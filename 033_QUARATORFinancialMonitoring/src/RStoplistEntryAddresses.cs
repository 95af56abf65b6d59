/*
 * Keeps the addresses read for one stop-list entry and, when they change, writes the whole set
 * again. Save runs the deleter for the entry and its stoplist first. It then marks every stored
 * address that is not deleted as New, so it is written again, and stamps every New address with
 * the entry's keys before the base class saves. RollbackSetNew reverses that re-marking using the
 * list Save fills.
 */
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.Services;

namespace QUARATOR.FinancialMonitoring
{
    [RReadCollection("TERROR_PCKG.StoplistEntryAddresses_GetCRS")]
    public class RStoplistEntryAddresses : RBaseObjectCollection<IStoplistEntryAddress>,
                                                IStoplistEntryAddresses
    {
        public RStoplistEntryAddresses(IStoplistEntry StoplistEntry)
        {
            this.StoplistEntry = StoplistEntry;
        }

        /// <summary>
        /// Key of the owning entry, held as the service property p_nSLEN. It stays 0 until a
        /// non-null entry is assigned.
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
        /// Holds the stored addresses that the last Save with changes re-marked as New. Only such a
        /// Save clears it.
        /// </summary>
        private System.Collections.Generic.List<RStoplistEntryAddress> changedAddresses = new System.Collections.Generic.List<RStoplistEntryAddress>();

        public override void Save(IRSaveProvider provider)
        {
            if (Changed)
            {
                changedAddresses.Clear();

                // A null entry or stoplist throws here, before anything is deleted.
                new StoplistEntryAddressesDeleter() { StoplistEntryID = StoplistEntry.ID, StoplistID = StoplistEntry.Stoplist.ID }
                    .Execute(provider);

                // Rows marked Deleted are skipped, so they are not written back after the delete.
                var addressesToResave = this.Where(addr => !addr.New && !addr.Deleted);
                foreach (RStoplistEntryAddress addressToResave in addressesToResave)
                {
                    addressToResave.New = true;
                    changedAddresses.Add(addressToResave);
                }

                // This filter is evaluated after the loop above, so it also sees the rows
                // re-marked there. For example, two stored addresses and one added address give
                // three stamped rows.
                var newAddresses = this.Where(addr => addr.New);
                foreach (RStoplistEntryAddress newAddress in newAddresses)
                {
                    newAddress.StoplistEntryID = StoplistEntry.ID;
                    newAddress.StoplistID = StoplistEntry.Stoplist.ID;
                    newAddress.StoplistSubjectNumber = StoplistEntry.Number;
                }
            }

            base.Save(provider);
        }

        /// <summary>
        /// Resets New only on the addresses in changedAddresses. Addresses that were already New
        /// before Save keep their flag.
        /// </summary>
        public void RollbackSetNew()
        {
            foreach (var changedAddress in changedAddresses)
                changedAddress.New = false;
        }
    }
}
