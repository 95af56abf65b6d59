/*
 * Read-collection adapter for a parameter's accepted values: it keeps the parameter object and
 * reads its ID and list context on each access to fill p_nParameterID, p_nOwnerID and
 * p_sOtherValues.
 */
using QUARATOR.Business.Payment;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
	[RReadCollectionAttribute("LEGAL_PAYMENT.Parameters_GetListValues", Method = RReadMethod.Default)]
	internal class RGetParameterAcceptedValuesService : RCollectionServiceAdapter
	{
		RTypicalLegalPaymentParameter objParameter;
		public RGetParameterAcceptedValuesService(RTypicalLegalPaymentParameter p_objParameter)
		{
			objParameter = p_objParameter;
		}

		[RServicePropertyAttribute("p_nParameterID")]
		public decimal ParameterID
		{
			// The ID is taken through the RObjectReference view of the stored parameter.
			get { return ((RObjectReference)objParameter).ID; }
		}

		[RServicePropertyAttribute("p_nOwnerID")]
		private decimal? OwnerID
		{
			get 
			{
				// A missing list context gives a null owner.
				if (objParameter.ListParameterContext == null) return null;

				return objParameter.ListParameterContext.OwnerID; 
			}
		}

		[RServicePropertyAttribute("p_sOtherValues")]
		private string OtherValues
		{
			get
			{
				// A missing list context gives an empty string here, not null as for the owner.
				if (objParameter.ListParameterContext == null) return string.Empty;

				return objParameter.ListParameterContext.StringValues;
			}
		}
	}
}
