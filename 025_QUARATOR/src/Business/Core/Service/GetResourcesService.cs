/*
 * Adapter through which a resources collection is read: it keeps the owner reference and supplies
 * the owner's ID as the p_nOWID parameter.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Service
{
	[RReadCollection("DIVISION.GetResourcesCRS", Method=RReadMethod.Procedure)]
	internal class GetResourcesService : RCollectionServiceAdapter
	{
		private IBDObjectReference objResourcesOwner;

		public GetResourcesService(IBDObjectReference p_objResourcesOwner)
		{
			this.objResourcesOwner = p_objResourcesOwner;
		}

		[RServiceProperty("p_nOWID")]
		private decimal OWID
		{
			get	{	return objResourcesOwner.ID;	}
		}
	}
}
