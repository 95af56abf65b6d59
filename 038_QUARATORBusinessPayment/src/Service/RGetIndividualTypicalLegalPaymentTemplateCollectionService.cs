/*
 * Read-collection adapter for the named individual templates list, with the AGID given to the
 * constructor as its only parameter.
 */
using QUARATOR.Business.Payment;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
	[RReadCollectionAttribute("LEGAL_PAYMENT.IndividualTemplates_GetListCRS", Method = RReadMethod.Default)]
	internal class RGetIndividualTypicalLegalPaymentTemplateCollectionService : RCollectionServiceAdapter
	{
		public RGetIndividualTypicalLegalPaymentTemplateCollectionService(decimal agid)
		{
			AGID = agid;
		}

		/// <summary>
		/// Set only by the constructor, so the value sent as p_nAGID stays fixed for the object's
		/// life.
		/// </summary>
		[RServicePropertyAttribute("p_nAGID")]
		public decimal AGID { get; private set; }
	}
}
