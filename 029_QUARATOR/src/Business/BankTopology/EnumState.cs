/*
 * Object states: Undefined is -1, and the other three are numbered 0 to 2.
 */
namespace QUARATOR.Business.BankTopology
{
	public enum EnumState
	{
		Undefined = -1,

		Create = 0,
		Working = 1,
		Blocked = 2
	}
}
