/*
 * Two modes numbered from one; the default value 0 is unnamed.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public enum AppMode
	{
		Application = 1,
		Issuance = 2
	}
}
