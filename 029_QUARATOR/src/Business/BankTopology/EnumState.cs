namespace QUARATOR.Business.BankTopology
{
	public enum EnumState
	{
		/// <summary>
		/// Create is zero, so it is this type's default value.
		/// </summary>
		Create = 0,
		Working = 1,
		Blocked = 2
	}
}
