/*
 * Report-level bits stored as uint: IsStandard is 0x1 and IsRegulation is 0x4, bit 0x2 is
 * undefined, and AllBits sets all 32 bits.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    [Flags]
	public enum RReportFlags : uint
    {
        NoBits						=0x0,

		IsStandard					=0x1,

		IsRegulation				=0x4,

        AllBits						=0xffffffff
    }
}
