/*
 * Holds the account ID, phase and operation document passed to the account-deletion service, built
 * either from an agreement account or from a bare account number code.
 */
namespace QUARATOR.Business.Agree
{
    using QUARATOR.Common;
    using QUARATOR.Utils;
    
    [RServiceName("AC.DELETE_ACCOUNT", AutoAddErrorParam = true)]
    internal class DeleteAccountAdapter2 : RExecServiceAdapter
    {
        public decimal ACNC { get; set; }
        public decimal? PHID { get; set; }
        public decimal? PSEID { get; set; }
        public DeleteAccountAdapter2(RAgreeAccount account)
        {
            ACNC = account.DeletedAccount.ID;
            // A missing phase or document ID becomes 0, not null.
            PHID = account.DeletedAccount.PhaseId??0M;
            PSEID = account.DeletedAccount.OperDocId??0M;
        }
        /// <summary>
        /// Here PHID and PSEID stay null.
        /// </summary>
        public DeleteAccountAdapter2(decimal acnc)
        {
            ACNC = acnc;
        }
    }
}
