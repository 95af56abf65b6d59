namespace QUARATOR.Common
{
	/// <summary>
	/// Способ чтения коллекции
	/// </summary>
	public enum RReadMethod
	{
		Procedure,
		Function
	}
}
