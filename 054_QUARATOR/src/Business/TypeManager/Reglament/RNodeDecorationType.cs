namespace QUARATOR.Business.TypeManager.Reglament
{
	/// <summary>
	/// Kind of a reglament record as RTypicalReglamentNew reads it back (column T16TYPE).
	/// </summary>
	public enum RNodeDecorationType
	{
		/// <summary>
		/// A reglament that runs a typical operation; only this kind stores the operation ID.
		/// The code is the one RTypicalReglamentNew saves, so a saved reglament loads its operation.
		/// </summary>
		TypicalAction = 1,
	}
}
