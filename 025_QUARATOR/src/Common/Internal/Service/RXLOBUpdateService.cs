/*
 * Inherits the insert parameters under its own service name. VirtSave uses it for objects that are
 * not new.
 */
using QUARATOR.Common;

namespace QUARATOR.Common.Internal.Service
{
	[RServiceName("XLOB.Clob_Update", AutoAddErrorParam=false)]
	class RXLOBUpdateService : RXLOBInsertService
	{
		public RXLOBUpdateService()
		{
		}
	}
}
