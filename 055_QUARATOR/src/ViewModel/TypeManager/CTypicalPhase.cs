using System.Collections.Generic;


using QUARATOR.Core;
using QUARATOR.Core.Attributes;

using QUARATOR.ViewModel.Core;

namespace QUARATOR.ViewModel.TypeManager
{
    /// <summary>
    /// Обозначает, как ограничивается диапазон значений.
    /// </summary>
    public enum RestrictionRangeMethod
    {
        /// <summary>
        /// Без ограничений
        /// </summary>
        [DisplayString( "<Нет>" )]
        No          = 0x0,
        /// <summary>
        /// Использует отчёт
        /// </summary>
        [DisplayString( "Отчет" )]
        Report      = 0x1,
        /// <summary>
        /// Использует SQL-скрипт
        /// </summary>
        [DisplayString( "SQL-запрос" )]
        SQL         = 0x2,
        /// <summary>
        /// Использует выражения.
        /// </summary>
        [DisplayString( "Выражение" )]
        Expression  = 0x3
    };

    /// <summary>
    /// Способ ограничения значения. 
    /// </summary>
    /// <remarks>
    /// Используется для формирования списка этих способов на форме.
    /// </remarks>
    public enum RestrictionMethod
    {
        /// <summary>
        /// Ограничение значения производится отчётом.
        /// </summary>
        [DisplayString( "Отчет" )]
        Report  = 0x0,
        /// <summary>
        /// Ограничение значения производится SQL-запросом.
        /// </summary>
        [DisplayString( "SQL-запрос" )]
        SQL     = 0x1,
        /// <summary>
        /// Ограничение значения производится списком значений.
        /// </summary>
        [DisplayString( "Список значений" )]
        List    = 0x2
    };
}
