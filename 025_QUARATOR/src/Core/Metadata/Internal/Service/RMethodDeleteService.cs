/*
 * Describes the method delete call. MethodID is in/out, so the derived insert service can read a
 * newly assigned ID back.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
	[RServiceName("TYPE_MANAGER.Method_Delete", AutoAddErrorParam = false)]
	internal class RMethodDeleteService : RErrorExecBaseService
	{
		public RMethodDeleteService()
		{
		}

		[RServiceProperty("p_nP08MTID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Id)]
		public decimal MethodID { get; set; }
	}
}
