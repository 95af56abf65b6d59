namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Where an activity runs in a phase; the database codes of these kinds are not given in the code.
	/// </summary>
	public enum ActivityTypeEnum
	{
		/// <summary>
		/// Started when the phase starts.
		/// </summary>
		OnStartPhase,

		/// <summary>
		/// Started as a handler of an action within the phase.
		/// </summary>
		Handler
	}
}
