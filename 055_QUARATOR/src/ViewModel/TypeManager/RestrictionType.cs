using QUARATOR.ViewModel.Core;
using QUARATOR.Core.Attributes;
using QUARATOR.Core;

namespace QUARATOR.ViewModel.TypeManager
{
    /// <summary>
    /// Тип ограничения действий.
    /// 
    /// Ограничение действий - способ, с помощью которого определяется множество возможных значений, 
    /// которое может ввести пользователь в поля экранной формы или укаазть в качестве 
    /// результата работы типового этапа.
    /// </summary>
    public enum RestrictionType
    {
        /// <summary>
        /// Без ограничений. 
        /// </summary>
        [DisplayString( "<Нет>" )]
        NoRestriction           =  0,

        /// <summary>
        /// Диапазон значений. 
        /// </summary>
        [DisplayString( "Диапазон значений" )]
        RangeRestriction        =  1,

        /// <summary>
        /// Список допустимых значений. 
        /// </summary>
        [DisplayString( "Список допустимых значений" )]
        ListRestriction         =  2,

        /// <summary>
        /// Значение ограничивается маской. 
        /// </summary>
        [DisplayString( "Значение ограничивается маской" )]
        MaskedValueRestriction  =  3,

        /// <summary>
        /// Значение формируется редактором. 
        /// </summary>
        [DisplayString( "Значение формируется редактором" )]
        EditorValueRestriction  =  4,

        /// <summary>
        /// Значение ограничивается регулярным выражением
        /// </summary>
        [DisplayString( "Значение ограничивается регулярным выражением" )]
        RegexValueRestriction = 5
    }
}
