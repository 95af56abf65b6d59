/*
 * Read-collection adapter for the named list of one template's individual parameters, sent under
 * the PAID parameter.
 */
using QUARATOR.Business.Payment;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
	[RReadCollectionAttribute("LEGAL_PAYMENT.IndividualParams_GetListCRS", Method = RReadMethod.Default)]
	internal class RGetIndividualTypicalLegalPaymentTemplateParametersService : RCollectionServiceAdapter
	{
		public RGetIndividualTypicalLegalPaymentTemplateParametersService(RTypicalLegalPaymentTemplate paymnetTemplate)
		{
			// TemplateID is copied once here, so the template must be non-null and its TemplateID
			// must hold a value; later template changes are not seen.
			PAID = paymnetTemplate.TemplateID.Value;
		}

		[RServicePropertyAttribute("PAID")]
		public decimal PAID { get; set; }
	}
}
