/*
 * Bit flags that classify a typical operation. Each member is a single distinct bit from 0x1 to
 * 0x2000, so any set of them combines with bitwise OR and can be tested with a mask or HasFlag.
 * Every member except None and the two engine-compatibility bits carries a DisplayString text.
 * Those three are marked NoDisplay instead.
 */
using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager
{
	/// <summary>
	/// Because of [Flags], ToString lists the set bits by name. For example, 0x5 prints as
	/// "TechnologicalOperation, WorkingInExclusiveMode" (0x1 | 0x4).
	/// </summary>
	[Flags]
	public enum ClassificationOpFlags
	{
		[NoDisplay]
		None	= 0,

		[DisplayString("Tехнологическая операция")]
		TechnologicalOperation	= 0x1,

		[DisplayString("Запрет запуска операции из меню")]
		NotExecutableFromMenu	= 0x2, 

		[DisplayString("Oперация работает в монопольном режиме")]
		WorkingInExclusiveMode	= 0x4, 

		[DisplayString("Pегламентная операция")]
		Timetable					= 0x8,

		[DisplayString("Oперация для работы с договорами физических лиц")]
		WorkingWithPhysicalPersonsContracts		= 0x10,

		[DisplayString("Oперация для работы с готовыми операционными документами ")]
		WorkingWithReadyOperationalDocuments	= 0x20,

		[DisplayString("Oперация для обслуживания физических лиц")]
		ServiceOfPhysicalPersons				= 0x40,

		[DisplayString("Oперация для работы с договорами юридических лиц")]
		WorkingWithJuridicalPersonsContracts	= 0x80,

		[DisplayString("Удалять операцию после завершения")]
		DeletingAfterEnd	= 0x100,

		[DisplayString("Операция обработки запросов внешних систем")]
		ProcessingOfQueriesExternalSystems	= 0x200,	

        [DisplayString("Запрет удаления сумм, расчитанных на финансовом этапе")]
        NoDeletingOfSumsCalculatedAtFinancialStage = 0x400,

        /// <summary>
        /// PLSQLEngineCompatible (0x800) and CSharpEngineCompatible (0x2000) are independent bits,
        /// so a value may hold both, either or neither.
        /// </summary>
        [NoDisplay]
        PLSQLEngineCompatible = 0x800,

        [DisplayString("Протоколирование действий системы и операционистов")]
        LoggingSystemAndUserAction	= 0x1000,

        [NoDisplay]
        CSharpEngineCompatible = 0x2000,

	}
}
