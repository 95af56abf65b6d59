/*
 * A client variant that sets the standard VirtualClient type before running the ordinary client
 * initialization.
 */
using QUARATOR.Utility;
using QUARATOR.Core;

using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Client
{
	public class RVirtualClient : RClient
	{
		protected override void Initialization()
		{
			SetTypeID(RObjectStandardTypes.VirtualClient);
			base.Initialization ();
		}
	}
}
