/*
 * Whether a typical system component is disabled (0) or enabled (1).
 */
namespace QUARATOR.Business.TypeManager.SystemComponent
{
	public enum TypicalSystemComponentState
	{
		Disabled = 0,
		Enabled = 1
	}
}
