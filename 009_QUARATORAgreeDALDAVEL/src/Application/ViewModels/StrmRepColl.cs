/*
 * Declares a read collection of StreamRepayment rows loaded from CREDIT.GET_GENERAL_SHDREPAYS. It
 * takes an agreement id as P_AGID and an optional second numeric input, P_HTID.
 */
using System.Data;
using QUARATOR.Agree.Agree;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RReadCollection("CREDIT.GET_GENERAL_SHDREPAYS", 
    AutoAddErrorParam=false, ThisOnly = true)]
    public class StrmRepColl : RBaseObjectCollection<StreamRepayment>
    {
        public StrmRepColl(decimal agid)
        {
            this.agid = agid;
            // The one-argument constructor leaves htid null. The two-argument form first chains
            // here and then sets htid.
            htid = null;
        }

        public StrmRepColl(decimal agid, decimal htid)
            : this(agid)
        {
            this.htid = htid;
        }

        [RServiceProperty("P_AGID", Direction = ParameterDirection.Input,
        OutDbType = DbParameterType.Number)]
        public decimal agid { get; set; }

        [RServiceProperty("P_HTID", Direction = ParameterDirection.Input,
            OutDbType = DbParameterType.Number)]
        public decimal? htid { get; set; }
    }
}
