/*
 * Four enums of conflict-resolution choices, keyed by name, identifier, Guid and system name, each
 * member carrying the DisplayString text shown for it.
 */
namespace QUARATOR.TypeManager.Overloader
{
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Core.RunTime;

    public enum NameResolveConflictMethods
    {
        /// <summary>
        /// Explicit values line the enums up: Hand is 3 and Ignore is 5 in every enum here, and
        /// Change is 0 and Reload 4 where present, so an integer cast from one enum to another
        /// keeps these choices.
        /// </summary>
        [DisplayString("Заменить")]
		Change = 0,

        [DisplayString("Заменить с сохранением пользовательских свойств")]
        Reload = 4,

        /// <summary>
        /// AutoRename uses 2, a value no other enum here declares, and no member of this enum is 1.
        /// </summary>
        [DisplayString("Переименовать")]
        AutoRename = 2,

        [DisplayString("Принять решение при загрузке")]
		Hand = 3,

        [DisplayString("Не загружать")]
        Ignore = 5,
    }

    /// <summary>
    /// This enum and GuidConflictResolveMethods have the same names and values: MadeNew is 1 and no
    /// member is 2.
    /// </summary>
    public enum IdentifierConflictResolveMethods 
    {
        [DisplayString("Заменить")]
		Change = 0,

        [DisplayString("Создать новый")]
        MadeNew = 1,

        [DisplayString("Принять решение при загрузке")]
		Hand = 3,

        [DisplayString("Заменить с сохранением пользовательских свойств")]
        Reload = 4,

        [DisplayString("Не загружать")]
        Ignore = 5,
    }

    public enum GuidConflictResolveMethods 
    {
        [DisplayString("Заменить")]
        Change = 0,

        [DisplayString("Создать новый")]
        MadeNew = 1,

        [DisplayString("Принять решение при загрузке")]
        Hand = 3,

        [DisplayString("Заменить с сохранением пользовательских свойств")]
        Reload = 4,

        [DisplayString("Не загружать")]
        Ignore = 5

    }
    
    /// <summary>
    /// Overload takes the place of Change at 0; Description attributes here add a longer text
    /// beside the DisplayString.
    /// </summary>
    public enum SystemNameConflictResolveMethods
    {
        [DisplayString("Заменить")]
        [System.ComponentModel.Description("Установить системное имя из файла")]
        Overload = 0,

        [DisplayString("Принять решение при загрузке")]
        Hand = 3,

        [DisplayString("Игнорировать")]
        [System.ComponentModel.Description("Оставить системеное имя которое было в базе")]
        Ignore = 5,
    }
}
