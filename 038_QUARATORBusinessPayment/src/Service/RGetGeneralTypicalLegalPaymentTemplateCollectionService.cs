/*
 * Read-collection adapter for the named general templates list; it declares no service properties,
 * so it passes no parameters of its own.
 */
using QUARATOR.Business.Payment;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
	[RReadCollectionAttribute("LEGAL_PAYMENT.GeneralTemplates_GetListCRS", Method = RReadMethod.Default)]
	internal class RGetGeneralTypicalLegalPaymentTemplateCollectionService : RCollectionServiceAdapter
	{
		public RGetGeneralTypicalLegalPaymentTemplateCollectionService()
		{
		}
	}
}
