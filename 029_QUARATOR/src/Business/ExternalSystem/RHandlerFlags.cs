/*
 * Handler option bits in a uint, combined by OR; AllBits sets every bit.
 */
using System;

namespace QUARATOR.Business.ExternalSystem
{
	[FlagsAttribute]
	internal enum RHandlerFlags : uint
	{
		NoBits = 0,
		HandlingOnTheFly = 1,

		HandlingByApplicationServer = 1 << 1,
		HandlingThroughCLOB = 1 << 2,
		AllBits = UInt32.MaxValue
	}
}
