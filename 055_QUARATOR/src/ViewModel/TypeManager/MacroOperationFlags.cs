using System;

using QUARATOR.Core;
using QUARATOR.Core.Attributes;

using QUARATOR.ViewModel.Core;

namespace QUARATOR.ViewModel.TypeManager
{
    /// <summary>
    /// Флаги макрооперации.
    /// </summary>
    [Flags]
    public enum MacroOperationFlags
    {
        /// <summary>
        /// Нет ограничений, отсуствуют все свойства.
        /// </summary>
        [NoDisplay]
        None                                        = 0x0,
        /// <summary>
        /// Обозначает, что операция - технологическая.
        /// </summary>
        [NoDisplay]
        TechnologicalOperation                      = 0x1,
        /// <summary>
        /// Запрет запуска операции из меню. 
        /// </summary>
        [DisplayString( "Запрет запуска операции из меню" )]
        NotExecutableFromMenu                       = 0x2,

        /// <summary>
        /// Работает в монопольном режиме. 
        /// </summary>
        [DisplayString("Oперация работает в монопольном режиме")]
        WorkingInExclusiveMode                      = 0x4,
        /// <summary>
        /// Регламентная. 
        /// </summary>
        [DisplayString( "Pегламентная операция" )]
        Timetable                                   = 0x8,
        /// <summary>
        /// Работает с договорами ФЛ. 
        /// </summary>
        [DisplayString("Oперация для работы с договорами физических лиц")]
        WorkingWithPhysicalPersonsContracts         = 0x10,
        /// <summary>
        /// Работает готовыми операционными документами. 
        /// </summary>
        [DisplayString("Oперация для работы с готовыми операционными документами ")]
        WorkingWithReadyOperationalDocuments        = 0x20,
        /// <summary>
        /// Обслуживает ФЛ. 
        /// </summary>
        [DisplayString("Oперация для обслуживания физических лиц")]
        ServiceOfPhysicalPersons                    = 0x40,
        /// <summary>
        /// Работает с договорами ЮЛ. 
        /// </summary>
        [DisplayString("Oперация для работы с договорами юридических лиц")]
        WorkingWithJuridicalPersonsContracts        = 0x80,
        /// <summary>
        /// Удалять операцию после завершения. 
        /// </summary>
        [DisplayString("Удалять операцию после завершения")]
        DeletingAfterEnd                            = 0x100,
        /// <summary>
        /// Операция обработки запросов внешних систем. 
        /// </summary>
        [DisplayString("Операция обработки запросов внешних систем")]
        ProcessingOfQueriesExternalSystems          = 0x200,
        /// <summary>
        /// Запрет удаления сумм, расчитанных на финансовом этапе. 
        /// </summary>
        [DisplayString("Запрет удаления сумм, расчитанных на финансовом этапе")]
        NoDeletingOfSumsCalculatedAtFinancialStage  = 0x400
    }
}
