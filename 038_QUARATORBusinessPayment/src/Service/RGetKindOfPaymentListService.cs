/*
 * Read-collection adapter for the named typical kind-of-payment list; it takes no input and
 * declares no service properties.
 */
using QUARATOR.Business.Payment;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
	[RReadCollectionAttribute("LEGAL_PAYMENT.TypicalKindOfPayment_GetLstCRS", Method = RReadMethod.Default)]
	internal class RGetKindOfPaymentListService : RCollectionServiceAdapter
	{
		public RGetKindOfPaymentListService()
		{
		}
	}
}
