/*
 * Internal uint bits that describe how a transition maps values: RefColumn 0x2, MapColumn 0x10,
 * MapParam 0x20 and OperDocumentParam 0x40.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager.Report
{
	/// <summary>
	/// Bits 0x1, 0x4 and 0x8 are unassigned, and AllBits sets every bit, including those.
	/// </summary>
	[Flags]
	internal enum RReportTransitionMappingFlags : uint
	{
		NoBits						= 0x0,
		[DisplayString( "Использовать ссылку на колонку (устарело используется для поддержки центуровских распоряжений)")]
		RefColumn					= 0x2,	
		[DisplayString( "Использовать колонку как источник мапинга")]
		MapColumn					= 0x10,
		[DisplayString( "Использовать параметр как источник мапинга")]
		MapParam					= 0x20,
		[DisplayString( "Параметр операционного документа" )]
		OperDocumentParam			= 0x40,
		AllBits						= 0xffffffff
	}
}
