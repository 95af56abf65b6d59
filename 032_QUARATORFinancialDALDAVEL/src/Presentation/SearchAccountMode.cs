/*
 * Account search modes; DisplayString gives each mode the label shown.
 */
using QUARATOR.ViewModel.Core;
namespace QUARATOR.Financial.DALDAVEL.Presentation
{
	public enum SearchAccountMode
	{
		[DisplayString("По номеру")]
		ByNumber = 0,
		[DisplayString("По объекту")]
		ByCode = 1
	}


}
