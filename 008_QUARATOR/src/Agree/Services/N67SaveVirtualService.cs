/*
 * Passes one RAgreeAccount to VIRTUAL_TABLES.ADD_VIRTUAL_N67. Some values come from the agreement
 * account and the rest from the Account object nested inside it. Each getter reads when it is
 * called, so Account, Account.Agree and Account.Account must be non-null then, as must
 * OwnerDepartment and SettlementBank. The account object itself is excluded from the parameters.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N67", AutoAddErrorParam = false)]
    internal class N67SaveVirtualService : RExecServiceAdapter
    {
        public N67SaveVirtualService(RAgreeAccount account)
        {
            Account = account;
        }

        [RNonServiceProperty]
        public RAgreeAccount Account { get; set; }

        /// <summary>
        /// ACNC, ACGN, ACRC and SEID come straight from the agreement account; the getters from
        /// OWID on read its inner Account.
        /// </summary>
        [RServiceProperty("ACNC")]
        private decimal? ACNC
        {
            get { return Account.AccountNumberCode; }
        }

        /// <summary>
        /// MBID and AGID both return Account.Agree.ID, so the two parameters always carry the same
        /// value.
        /// </summary>
        [RServiceProperty("MBID")]
        private decimal? MBID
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

        [RServiceProperty("SEID")]
        private decimal? SEID
        {
            get { return Account.SEID; }
        }

        /// <summary>
        /// Goes a level deeper than most getters, through OwnerDepartment, so a missing department
        /// throws instead of sending null.
        /// </summary>
        [RServiceProperty("OWID")]
        private decimal? OWID
        {
            get { return Account.Account.OwnerDepartment.ID; }
        }

        /// <summary>
        /// Always sends 0, whatever the account holds.
        /// </summary>
        [RServiceProperty("CLSN")]
        private decimal? CLSN
        {
            get { return 0; }
        }

        /// <summary>
        /// STCD is the inner account's StartDate.
        /// </summary>
        [RServiceProperty("STCD")]
        private DateTime? STCD
        {
            get { return Account.Account.StartDate; }
        }

        [RServiceProperty("OEID")]
        private decimal? OEID
        {
            get { return Account.Account.OpenEmployeeID; }
        }

        [RServiceProperty("AGID")]
        private decimal? AGID
        {
            get { return Account.Agree.ID; }
        }

        /// <summary>
        /// Also reaches through a nested object, SettlementBank, which must be non-null.
        /// </summary>
        [RServiceProperty("SBCD")]
        private decimal? SBCD
        {
            get { return Account.Account.SettlementBank.ID; }
        }

        [RServiceProperty("ACPR")]
        private decimal? ACPR
        {
            get { return Account.Account.ACPR; }
        }

        [RServiceProperty("BACC")]
        private string BACC
        {
            get { return Account.Account.BalanceAccountNumber; }
        }

        [RServiceProperty("MBST")]
        private decimal? MBST
        {
            get { return Account.Account.OwnerTypeID; }
        }

        [RServiceProperty("ATYP")]
        private string ATYP { get; set; }

        [RServiceProperty("PHID")]
        private decimal? PHID { get; set; }

        [RServiceProperty("CEID")]
        private decimal? CEID { get; set; }

        [RServiceProperty("CLDT")]
        private DateTime? CLDT { get; set; }

        [RServiceProperty("COAC")]
        private string COAC { get; set; }

        [RServiceProperty("ACCN")]
        private string ACCN { get; set; }

        [RServiceProperty("SANM")]
        private decimal? SANM { get; set; }

        [RServiceProperty("VALD")]
        private DateTime? VALD { get; set; }

        [RServiceProperty("ACST")]
        private decimal? ACST { get; set; }

        [RServiceProperty("DSCT")]
        private decimal? DSCT { get; set; }

        [RServiceProperty("CSCT")]
        private decimal? CSCT { get; set; }

        [RServiceProperty("TAGO")]
        private decimal? TAGO { get; set; }

        [RServiceProperty("BLV1")]
        private string BLV1 { get; set; }
    }
}
