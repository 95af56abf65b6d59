/*
 * Bit flags for subscription handlers, combined by OR; NoBits clears every bit and AllBits sets
 * all uint bits.
 */
using System;

namespace QUARATOR.Business.ExternalSystem
{
	[FlagsAttribute]
	internal enum REventSubscriptionHandlerFlags : uint
	{
		NoBits = 0,
		NotNeedSubscribeTargetObject = 1,
		StoreOnlyLastEvent = 1 << 1,
		CanRollbackEvent = 1 << 2,
		DeleteAfterHandling = 1 << 3,
		AllBits = UInt32.MaxValue
	}
}
