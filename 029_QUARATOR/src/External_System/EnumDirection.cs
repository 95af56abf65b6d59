/*
 * Direction values None, Debit and Credit, with None as the zero default.
 */
namespace QUARATOR.External_System
{
	public enum EnumDirection
	{
		None = 0,
		Debit = 1,
		Credit = 2
	}
}
