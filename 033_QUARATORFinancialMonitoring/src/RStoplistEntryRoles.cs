/*
 * Keeps the roles read for one stop-list entry and, after any change, replaces the stored rows by
 * writing every live role again. Save runs the deleter for the entry and stoplist. Each stored
 * role that is not deleted is turned into a New one carrying the entry and stoplist IDs, and every
 * New role gets the same IDs before the base save. Roles receive no subject number. RollbackSetNew
 * clears New on the roles that Save re-marked.
 */
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.Services;

namespace QUARATOR.FinancialMonitoring
{
    [RReadCollection("TERROR_PCKG.StoplistEntryRoles_GetCRS")]
    public class RStoplistEntryRoles : RBaseObjectCollection<IStoplistEntryRole>,
                                                IStoplistEntryRoles
    {
        public RStoplistEntryRoles(IStoplistEntry StoplistEntry)
        {
            this.StoplistEntry = StoplistEntry;
        }

        /// <summary>
        /// Entry key given as the service property p_nSLEN. It is 0 while no entry has been set.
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
        /// Stored roles that the last Save with changes turned into New ones.
        /// </summary>
        private System.Collections.Generic.List<RStoplistEntryRole> changedRoles = new System.Collections.Generic.List<RStoplistEntryRole>();

        public override void Save(IRSaveProvider provider)
        {
            if (Changed)
            {
                changedRoles.Clear();

                // StoplistEntry and its Stoplist must not be null here.
                new StoplistEntryRolesDeleter() { StoplistEntryID = StoplistEntry.ID, StoplistID = StoplistEntry.Stoplist.ID }
                    .Execute(provider);

                // Deleted roles are left out, so after the delete they are gone.
                var addressesToResave = this.Where(role => !role.New && !role.Deleted);
                foreach (RStoplistEntryRole addressToResave in addressesToResave)
                {
                    addressToResave.New = true;
                    // These IDs are set again by the next loop, because by then these roles are
                    // New as well.
                    addressToResave.StoplistEntryID = StoplistEntry.ID;
                    addressToResave.StoplistID = StoplistEntry.Stoplist.ID;
                    changedRoles.Add(addressToResave);
                }

                // Evaluated after the re-marking, so it covers both the re-marked roles and the
                // added ones.
                var newAddresses = this.Where(role => role.New);
                foreach (RStoplistEntryRole newAddress in newAddresses)
                {
                    newAddress.StoplistEntryID = StoplistEntry.ID;
                    newAddress.StoplistID = StoplistEntry.Stoplist.ID;
                }
            }

            base.Save(provider);
        }

        /// <summary>
        /// Resets New on the recorded roles only.
        /// </summary>
        public void RollbackSetNew()
        {
            foreach (var changedRole in changedRoles)
                changedRole.New = false;
        }
    }
}
