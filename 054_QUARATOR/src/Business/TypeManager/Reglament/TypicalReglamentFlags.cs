/*
 * Option bits for a typical reglament, each a single bit from 0x1 to 0x8, so they combine freely;
 * None is 0.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager.Reglament
{
	[Flags]
	public enum TypicalReglamentFlags
	{
		None						= 0x0,
		ConfirmStart				= 0x1,
		ProhibitSecondStart			= 0x2,
        AdjustToOperdate            = 0x4,
        ExecuteProfileWithoutForm = 0x8,

	}
}
