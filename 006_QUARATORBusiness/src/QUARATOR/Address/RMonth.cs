/*
 * Lists the twelve months, each with a Russian display label attached through DisplayString.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address
{
	/// <summary>
	/// Values 1 through 12 equal calendar month numbers, so a DateTime.Month value casts straight
	/// to the matching member, e.g. 3 gives March.
	/// </summary>
	public enum RMonth
	{
		[DisplayString("Январь")]
		January = 0x01,
		[DisplayString("Февраль")]
		February = 0x02,
		[DisplayString("Март")]
		March = 0x03,
		[DisplayString("Апрель")]
		April = 0x04,
		[DisplayString("Май")]
		May = 0x05,
		[DisplayString("Июнь")]
		June = 0x06,
		[DisplayString("Июль")]
		July = 0x07,
		[DisplayString("Август")]
		August = 0x08,
		[DisplayString("Сентябрь")]
		September = 0x09,
		[DisplayString("Октябрь")]
		October = 0x0A,
		[DisplayString("Ноябрь")]
		November = 0x0B,
		[DisplayString("Декабрь")]
		December = 0x0C
	}
}
