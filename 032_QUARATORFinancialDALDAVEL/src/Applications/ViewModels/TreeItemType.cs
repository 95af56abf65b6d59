/*
 * Two tree item kinds; Correspondent, value zero, is the default.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
	public enum TreeItemType
	{
		 Correspondent,
		 CorrAccount
	}
}
