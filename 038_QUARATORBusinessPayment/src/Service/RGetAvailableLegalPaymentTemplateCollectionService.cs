/*
 * Read-collection adapter for the named owner-templates read; it stores an owner object and passes
 * its ID and type ID as p_nOwnerID and p_nOwnerTypeID.
 */
using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Payment.Service
{
	[RReadCollectionAttribute("LEGAL_PAYMENT.Templates_GetAllForOwnerCRS", Method = RReadMethod.Default)]
	internal class RGetAvailableLegalPaymentTemplateCollectionService : RCollectionServiceAdapter
	{
		public RGetAvailableLegalPaymentTemplateCollectionService(IObject owner)
		{
			Owner = owner;
		}

		[RServicePropertyAttribute("p_nOwnerID")]
		private decimal? OwnerID
		{
			get 
			{
				// With no owner, both parameters are null instead of throwing; otherwise each
				// value comes from the current Owner every time it is read.
				if (Owner == null)
				{
					return null;
				}

				return Owner.ID;
			}
		}

		[RServicePropertyAttribute("p_nOwnerTypeID")]
		private decimal? OwnerTypeID
		{
			get 
			{
				if (Owner == null)
				{
					return null;
				}
				return (decimal)Owner.TypeID;
			}
		}

		[RNonServicePropertyAttribute()]
		public QUARATOR.Business.Core.IObject Owner
		{
			get;
			set;
		}
	}
}
