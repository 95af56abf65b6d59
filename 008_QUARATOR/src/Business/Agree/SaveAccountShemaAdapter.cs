/*
 * Builds the parameters of TARIFF.SAVE_INSC_GRAF from a tariff's base account: its account type,
 * its currency and its hash code, plus PHID and SEID from the connection's script state. The
 * numeric return value is declared under the name OBID and lands in n32obid.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RServiceName("TARIFF.SAVE_INSC_GRAF", AutoAddErrorParam = false)]
    internal class SaveAccountShemaAdapter : RExecServiceAdapter
    {
        public int PHID { get; set; }

        public decimal? SEID { get; set; }

        public decimal ACGN { get; set; }

        public decimal ACRC { get; set; }

        public string AHCD { get; set; }

        /// <summary>
        /// n32obid is a return value, so it is meaningful only after the service has run.
        /// </summary>
        [RServiceProperty("OBID", Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Numeric)]
        public decimal n32obid { get; set; }

        public SaveAccountShemaAdapter(RTarif tarif, IRSaveProvider pConnection)
        {
            PHID = pConnection.ScriptState.PHID;
            SEID = pConnection.ScriptState.SEID;

            ACGN = tarif.BaseAccount.ProductAccount.AccountType.ID;
            // CurrencyID.Value throws InvalidOperationException when the product account has no
            // currency.
            ACRC = tarif.BaseAccount.ProductAccount.CurrencyID.Value;
            AHCD = tarif.BaseAccount.Hashcode;
        }
    }
}
