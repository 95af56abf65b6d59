/*
 * Describes a call to the service named in its attribute: it sends whether the method is standard
 * and receives the next method ID in an output parameter.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
	[RServiceName("TYPE_MANAGER.Method_GetNextID", AutoAddErrorParam = false)]
	internal class RGetNextMethodIDService : RExecServiceAdapter
	{
		private int m_nStandard;

		public RGetNextMethodIDService(bool standard)
		{
			// The flag is sent as an int, 1 for standard and 0 otherwise.
			this.m_nStandard = (standard ? 1 : 0);
		}

		[RServiceProperty("p_nStandard")]
		public int Standard
		{
			get
			{
				return this.m_nStandard;
			}
		}

		[RServiceProperty("p_nP08MTID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Id)]
		public decimal MethodID { get; set; }
	}
}
