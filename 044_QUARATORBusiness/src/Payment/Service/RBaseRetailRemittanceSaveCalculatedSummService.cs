/*
 * Supplies the parameters for saving a remittance's calculated fees: its ID plus the recipient and
 * payer fee amounts in minimal units. All three are read from the constructor's remittance, which
 * must be set and must carry both fee sums.
 */
using QUARATOR.Common;

using QUARATOR.Business.Money;

namespace QUARATOR.Business.Payment.Service
{
	[RServiceNameAttribute("SOURCEDOC.Save_N52SummService", AutoAddErrorParam = true)]
	internal class RBaseRetailRemittanceSaveCalculatedSummService : RExecServiceAdapter
	{
		public RBaseRetailRemittanceSaveCalculatedSummService(RBaseRetailRemittance remittance)
		{
			Remittance = remittance;
		}


		[RNonServiceProperty]
		public RBaseRetailRemittance Remittance { get; set; }

		[RServiceProperty("p_nSEID")]
		private decimal? SEID
		{
			get { return Remittance.ID; }
		}

		[RServiceProperty("p_nFEED")]
		private decimal? FEED
		{
			get { return Remittance.RecipientFeeSum.AmountInMinimalUnit; }
		}

		[RServiceProperty("p_nFEES")]
		private decimal? FEES
		{
			get { return Remittance.PayerFeeSum.AmountInMinimalUnit; }
		}
	}
}
