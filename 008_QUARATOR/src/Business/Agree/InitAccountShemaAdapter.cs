/*
 * Packs a tariff into the parameters of TARIFF.INIT_INSC_GRAF: the agreement ID, the bank account
 * ID, the operator, the tariff code, the graph ID and the base account's own ID. All the setters
 * are private, so only the constructor fills these values.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    [RServiceName("TARIFF.INIT_INSC_GRAF", AutoAddErrorParam = false)]
    internal class InitAccountShemaAdapter : RExecServiceAdapter
    {
        [RServiceProperty("AGID")]
        public decimal АgreeID { get; private set; }

        [RServiceProperty("ACNC")]
        public decimal? АccountID { get; private set; }

        [RServiceProperty("EMID")]
        public decimal EmployerID { get; private set; }

        [RServiceProperty("TSPC")]
        public decimal? TariffShemaPurposeCode { get; private set; }

        [RServiceProperty("APTR")]
        public decimal APTR { get; private set; }
        
        [RServiceProperty("OBID")]
        public decimal? OBID { get; private set; }

        public InitAccountShemaAdapter(RTarif tarif)
        {
            АgreeID = tarif.BaseAccount.Agree.ID;
            TariffShemaPurposeCode = tarif.ID;
            // ACNC stays null when the base account has no Account object yet.
            if (tarif.BaseAccount.Account != null)
                АccountID = tarif.BaseAccount.Account.ID;
            EmployerID = tarif.BaseAccount.Agree.OperatorID;
            OBID = tarif.GraphID;
            // APTR is the ID of the agreement account record, not the number of the bank account.
            APTR = tarif.BaseAccount.ID;
        }
    }
}
