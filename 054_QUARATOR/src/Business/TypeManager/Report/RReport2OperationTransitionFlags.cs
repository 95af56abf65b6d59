/*
 * Internal bit flags on a report-to-operation transition, stored as uint. Wherever both sets
 * define a bit, it matches RReport2ReportTransitionFlags: 0x1, 0x4, 0x8, 0x80, 0x100 and 0x200
 * have the same names.
 */
using System;
using QUARATOR.ViewModel.Core;
using QUARATOR.Interfaces.NativeAPI;
using QUARATOR.Core.RBaseObect;
using QUARATOR.Collection.Builder;
using QUARATOR.Cache.Script;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Abstractions;

namespace QUARATOR.Business.TypeManager.Report
{
	/// <summary>
	/// Bits 0x2, 0x10, 0x20 and 0x40 are undefined here. In the report-transition flags, 0x10 to
	/// 0x40 hold report-only options.
	/// </summary>
	[Flags]
	internal enum RReport2OperationTransitionFlags : uint
	{
		/// <summary>
		/// NoBits and AllBits have no DisplayString, unlike the option bits.
		/// </summary>
		NoBits						= 0x0,
		[DisplayString( "Для вычисления условия перехода используется C# выражение" )]
		CSharpScript				= 0x1,
		[DisplayString( "Не нуждается в выделенных объектах" )]
		NoNeedsSelectedObjects		= 0x4,
		[DisplayString( "Запускать операцию по каждой записи" )]
		OneOperationOnEachRecord	= 0x8,
        [DisplayString( "Переход будет скрыт по условию" )]
        HideWhenDisabled            = 0x80,
        [DisplayString( "Для запуска требуется подтвержение операциониста" )]
        ConfirmStart                = 0x100,
        [DisplayString( "Стандартный переход" )]
        IsStandard                  = 0x200,
        /// <summary>
        /// AllBits sets all 32 bits, including undefined ones, so ANDing any value with it leaves
        /// the value unchanged. Only an unsigned base type can hold this literal.
        /// </summary>
        AllBits						= 0xffffffff,
	}
}
