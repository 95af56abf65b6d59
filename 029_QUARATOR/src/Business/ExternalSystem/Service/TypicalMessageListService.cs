/*
 * Empty service class; its attribute alone names the mapped read procedure.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem.Service
{
	[RReadCollection("EXTERNAL_SYSTEM.TypicalMessageList_GetCRS", Method =  RReadMethod.Mapping)]
	internal class TypicalMessageListService : RCollectionServiceAdapter
	{
	}
}
