namespace QUARATOR.Business.TypeManager.Reglament
{
	/// <summary>
	/// Kind of a stored reglament record (column T16TYPE).
	/// </summary>
	public enum ReglamentType
	{
		/// <summary>
		/// A reglament that runs a typical operation; only this kind stores the operation ID.
		/// RTypicalReglamentNew writes the same kind of record with the code 1.
		/// </summary>
		TypicalReglament = 1,
	}
}
