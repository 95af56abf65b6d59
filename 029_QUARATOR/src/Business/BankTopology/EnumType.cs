namespace QUARATOR.Business.BankTopology
{
	public enum EnumType
	{
		/// <summary>
		/// Undefined is -1, so the default value zero is not a named member.
		/// </summary>
		Undefined = -1,
		Agent = 1,
		PointOfService = 2,
		PointOfGrouping = 3,
		/// <summary>
		/// Регион
		/// </summary>
		Region = 4,
		/// <summary>
		/// A provider's point of unaddressed payout; its code is not given in the code
		/// </summary>
		Unaddressed = -22823,
		// A pay-in point of service, to which a remittance is paid in; a placeholder for the database's key
		PayIn = -22908
	}
}
