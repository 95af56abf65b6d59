/*
 * A two-value choice: All is 0 and HaveAgrees is 1, numbered implicitly.
 */
namespace QUARATOR.Business.BankTopology.Service
{
	public enum KindOfLoadAgentType
	{
		All,
		HaveAgrees
	}
}
