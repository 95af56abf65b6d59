/*
 * Passes one RAgreeAccount to VIRTUAL_TABLES.ADD_VIRTUAL_N32 as tagged parameters. Each getter
 * reads from the account when it is called, so Account and Account.Agree must be non-null by then;
 * the account object itself is not sent.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N32", AutoAddErrorParam = false)]
    internal class RAgreeAccountSaveVirtualService : RExecServiceAdapter
    {
        public RAgreeAccountSaveVirtualService(RAgreeAccount account)
        {
            Account = account;
        }

        [RNonServiceProperty]
        public RAgreeAccount Account { get; set; }

        /// <summary>
        /// ACNC, SEID, ACGN and ACRC read the same account members the N67 adapter sends under the
        /// same tags.
        /// </summary>
        [RServiceProperty("ACNC")]
        private decimal? ACNC
        {
            get { return Account.AccountNumberCode; }
        }

        [RServiceProperty("SEID")]
        private decimal? SEID
        {
            get { return Account.SEID; }
        }

        [RServiceProperty("AGID")]
        private decimal? AGID
        {
            get { return Account.Agree.ID; }
        }

        [RServiceProperty("ACGN")]
        private decimal? ACGN
        {
            get { return Account.Acgn; }
        }

        [RServiceProperty("ACRC")]
        private decimal? ACRC
        {
            get { return Account.CurrCode; }
        }

        [RServiceProperty("INSC")]
        private decimal? INSC
        {
            get { return Account.InterestShemaId; }
        }

        /// <summary>
        /// OBID carries the agreement account's own ID, while AGID carries the ID of its agreement.
        /// </summary>
        [RServiceProperty("OBID")]
        private decimal? OBID
        {
            get { return Account.ID; }
        }

        [RServiceProperty("PHID")]
        private decimal? PHID
        {
            get { return Account.PHID; }
        }
    }
}
