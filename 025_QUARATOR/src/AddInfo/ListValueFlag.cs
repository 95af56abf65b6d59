namespace QUARATOR.AddInfo
{
	/// <summary>
	/// Origin of a list value of additional information
	/// </summary>
	public enum ListValueFlag
	{
		/// <summary>
		/// Set as text by the user
		/// </summary>
		None,
		/// <summary>
		/// Taken from a stored or parsed list
		/// </summary>
		Default,
		/// <summary>
		/// Placeholder of a calculated default value
		/// </summary>
		Calculate
	}
}
