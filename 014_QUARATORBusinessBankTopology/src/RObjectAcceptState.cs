namespace QUARATOR.Business.BankTopology
{
	/// <summary>
	/// Acceptance state of an object, kept in its application state code
	/// </summary>
	public enum RObjectAcceptState
	{
		/// <summary>
		/// Not accepted yet: the state a new role starts in
		/// </summary>
		NotAccepted = 0
	}
}
