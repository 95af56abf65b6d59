namespace QUARATOR.Address
{
	/// <summary>
	/// Calendar types (T19TYPE, the standard collection CalendarTypes) of which only one calendar
	/// may exist. The database codes are not given in the code; these values are assumed.
	/// </summary>
	public enum CalendarTypeEnum
	{
		Normal = 1,
		Work = 2
	}
}
