using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Overloader
{
    using Overloader;

    /// <summary>
    /// Whether the overloader edits, views, or loads, with or without its interface.
    /// </summary>
    public enum OverloaderMode
    {
        Edit,
        View,
        Load,
        NotInterfaseLoad,
        // A new overloader being created
        New,
        // A batch of objects kept in a file: items are added, removed and saved to files
        ObjectFile,
        // Conflicts of a loaded batch are being found and resolved
        Setup,
        // Runs with no dialogs, taking the preset file name
        Auto,
        // A whole overloader read back from its XML, under the name the overloader tests use
        Full = Load
    }

    /// <summary>
    /// Final state of one object after a load attempt. None means no load was started.
    /// </summary>
    public enum LoadResult
    {
        [DisplayString("Загрузка не вызвалась")]
        None,

        [DisplayString("Загружен")]
        LoadOk,

        [DisplayString("Заменен")]
        Reload,

        /// <summary>
        /// The object was left unsaved because it had no changes, which is not an error.
        /// </summary>
        [DisplayString("Сохранение не вызвано, потому что объект не нуждается в сохранении")]
        ObjectDontNeedSave,

        [DisplayString("Загрузка отменена пользователем")]
        LoadUserBlocked,

        [DisplayString("Загрузка отменена из за валидации")]
        LoadValidationBlocked, 

        [DisplayString("Ошибка загрузки")]
        LoadError,

        [DisplayString("Новый объект")]
        NewObject
    }

    /// <summary>
    /// What is planned for an object before loading. Megre is captioned as a replace.
    /// </summary>
    public enum LoadAction
    {
        [DisplayString("Не загружать")]
        None,

        [DisplayString("Не нуждается в перезагрузке")]
        DontNeedLoad,

        [DisplayString("Переименовать и загрузить")]
        Rename,

        [DisplayString("Загрузить")]
        Load,

        [DisplayString("Заменить ")]
        Megre
    }
}
