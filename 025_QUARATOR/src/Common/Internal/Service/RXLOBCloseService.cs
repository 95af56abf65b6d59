/*
 * Parameterless service call that RPortionLargeStringWriter.CloseClob executes, passing no object
 * id.
 */
using QUARATOR.Common;

namespace QUARATOR.Common.Internal.Service
{
	[RServiceName("XLOB.CLOSECLOB", AutoAddErrorParam=false)]
	class RXLOBCloseService : RExecServiceAdapter
	{
		public RXLOBCloseService()
		{
		}
	}
}
