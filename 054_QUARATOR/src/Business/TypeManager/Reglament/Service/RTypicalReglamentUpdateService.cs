/*
 * Runs REGLAMENT.TypicalReglament_Update with the same inputs as the insert service, which it
 * inherits unchanged.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("REGLAMENT.TypicalReglament_Update", AutoAddErrorParam=true)]
	internal class RTypicalReglamentUpdateService : RTypicalReglamentInsertService
	{
		public RTypicalReglamentUpdateService(RBaseTypicalReglament typicalReglament) : base(typicalReglament)
		{
		}
	}
}
