/*
 * Bit flags that describe a phase of a typical operation. There is one bit each from 0x1 to 0x800,
 * combined with bitwise OR. None (0) is the only member without a DisplayString and is marked
 * NoDisplay.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager
{
	/// <summary>
	/// With [Flags], a stored value such as 0x50 reads as ReadOnly and RollbackDenied (0x10 |
	/// 0x40).
	/// </summary>
	[Flags]
	public enum PhaseFlags
	{
		[NoDisplay]
		None											= 0,

		[DisplayString("Этап технологической операции")]
		TechnologicalOperation							= 0x1,

		[DisplayString("Этап работает только с одним операционным документом")]
		OnlyOneOperationalDoc							= 0x2,

		[DisplayString("Этап без проверки прав доступа к объектам")]
		NotCheckPrivilegesToObjects						= 0x4,

        [DisplayString("Этап актуализации учётных документов (финансовый этап)")]
        ActualizationRegDoc                             = 0x8,	

		[DisplayString("Этап без изменения данных (только чтение)")]
		ReadOnly                                        = 0x10,

		[DisplayString("Этап создает операционные документы")]
		CreateOperationalDoc                            = 0x20,

		/// <summary>
		/// RollbackDenied, SupportsPartialRollback and RollbackParallelSupported are separate bits,
		/// and the enum itself does not stop them being set together.
		/// </summary>
		[DisplayString("Откат этапа запрещен")]
		RollbackDenied                                  = 0x40,

        [DisplayString("Подокументное выполнение запрещено")]
        OnOperationalPerfDenied                         = 0x80,

        [DisplayString("Этап поддерживает частичный откат (двухфазный откат)")]
        SupportsPartialRollback                         = 0x100,

        [DisplayString("Повторное выполнение без отката запрещено")]
        RepeatedPerfWithoutRollbackDenied               = 0x200,

        /// <summary>
        /// ParallelSupported and RollbackParallelSupported are two separate bits, one for each
        /// direction, so enabling one leaves the other unchanged.
        /// </summary>
        [DisplayString("Поддерживает параллельный накат")]
        ParallelSupported                               = 0x400,

        [DisplayString("Поддерживает параллельный откат")]
        RollbackParallelSupported                       = 0x800,
	}
}
