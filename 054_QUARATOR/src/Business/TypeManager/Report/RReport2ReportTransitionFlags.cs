/*
 * Internal uint bit flags on a report-to-report transition. These share their numbers with the
 * operation-transition flags and add report-specific bits.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager.Report
{
	/// <summary>
	/// An example combination: CSharpScript | IsSubReport is 0x21.
	/// </summary>
	[Flags]
	internal enum RReport2ReportTransitionFlags : uint
	{
		NoBits						= 0x0,
		[DisplayString( "Для вычисления условия перехода используется C# выражение" )]
		CSharpScript				= 0x1,
		[DisplayString( "Не нуждается в выделенных объектах" )]
		NoNeedsSelectedObjects		= 0x4,
		[DisplayString( "Запускать отчет по каждой записи" )]
		OneOperationOnEachRecord	= 0x8,
		/// <summary>
		/// EnterOtherParameters (0x10), IsSubReport (0x20) and UsingMaster (0x40) fill bits that
		/// the operation-transition flags leave unused.
		/// </summary>
		[DisplayString( "Поднимать фильтр перед выполнением отчета" )]
		EnterOtherParameters		= 0x10,
		[DisplayString( "Подотчет" )]
		IsSubReport					= 0x20,
		[DisplayString( "Переход на операцию мастер генерации отчетов" )]
		UsingMaster					= 0x40,
        [DisplayString("Переход будет скрыт по условию")]
        HideWhenDisabled            = 0x80,
        [DisplayString("Для запуска требуется подтвержение операциониста")]
        ConfirmStart                = 0x100,
        [DisplayString("Стандартный переход")]
        IsStandard                  = 0x200, 
        /// <summary>
        /// AllBits is 0xffffffff, every bit set, including bits no member defines.
        /// </summary>
        AllBits						= 0xffffffff
	}
}
