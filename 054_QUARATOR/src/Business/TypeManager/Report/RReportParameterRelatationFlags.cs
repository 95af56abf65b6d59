/*
 * Bits on a parameter relation: IsLabel is 0x1, NameAsValue is 0x2 and NotSqlDependence is 0x4,
 * with NoBits as 0 and AllBits setting every bit.
 */
using System;

namespace QUARATOR.Business.TypeManager.Report
{
	[Flags]
	public enum RReportParameterRelatationFlags : uint
	{
		NoBits					= 0x0,
        IsLabel					= 0x1,
        NameAsValue				= 0x2,
        NotSqlDependence        = 0x4,
        AllBits					= 0xffffffff
	}
}
