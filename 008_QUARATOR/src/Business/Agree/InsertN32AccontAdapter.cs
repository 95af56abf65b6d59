/*
 * Collects the agreement, account, group number, currency and session IDs for the service that
 * inserts an account link, and takes its result back as a decimal return value.
 */
namespace QUARATOR.Business.Agree
{
    using System.Data;
    using QUARATOR.Common;
    
    
    [RServiceName("AC.INSERT_N32", AutoAddErrorParam = false)]
    internal class InsertN32AccontAdapter : RExecServiceAdapter
    {
        [RServiceProperty("AGID")]
        public decimal AGID
        {
            get; private set;
        }
        [RServiceProperty("ACNC")]
        public decimal ACNC
        {
            get; private set;
        }
        [RServiceProperty("ACGN")]
        public decimal ACGN
        {
            get; private set;
        }
        [RServiceProperty("ACRC")]
        public decimal ACRC
        {
            get; private set;
        }
        [RServiceProperty("INSC")]
        public decimal INSC
        {
            get; private set;
        }
        [RServiceProperty("PHID")]
        public decimal PHID
        {
            get; private set;
        }
        [RServiceProperty("SEID")]
        public decimal? SEID
        {
            get; private set;
        }
        [RServiceProperty("OBID")]
        public decimal OBID
        {
            get; private set;
        }
        [RServiceProperty("AHCD")]
        public string AHCD
        {
            get; private set;
        }
        /// <summary>
        /// Receives the service's return value after execution; the constructor does not set it.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public decimal _id { get; set; }
        /// <summary>
        /// INSC and OBID are never assigned, so both are sent as 0.
        /// </summary>
        public InsertN32AccontAdapter(RAgreeAccount acount, IRSaveProvider con)
        {
            AGID = acount.Agree.ID;
            // A positive AccountNumberCode wins; with 0 or less the linked account's ID is used,
            // so a code of 0 and an account ID of 12 give 12.
            ACNC = acount.AccountNumberCode <= 0 ? acount.Account.ID : acount.AccountNumberCode;
            // Получение номера по группе
            ACGN = acount.Acgn;
            ACRC = acount.CurrCode;
            PHID = con.ScriptState.PHID;
            SEID = con.ScriptState.SEID;
            // The value is always sent as an empty string, not null.
            AHCD = "";
        }
    }
}
