/*
 * Check-book statuses with fixed codes; default value 0 names no member.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public enum AppCheckBookStatus
	{
		Accepted = 1,
		Processed = 99,
	}
}
