using QUARATOR.ActivityEngine;
using QUARATOR.TypeManager.OperationInXML.Save;
using QUARATOR.TypeManager;


namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Интерфейс типового этапа, которые использует  <see cref="SaveOperInXML"/> для отображения информации о состоянии 
    /// формирования XML операции с типовыми сущностями.
    /// </summary>
    interface ILoadTypicalPhase
    {
        /// <summary>
        /// Результат после разрешения конфликта при загруженной сущности.
        /// </summary>
        ConflictResult ConflictResult { get; }
        /// <summary>
        /// Флаг, задающий, повторить ли попытку загрузить сущность.
        /// Так тек типовой этап может быть перезапущен несколько раз, то процесс предоставление пользователю
        /// выбора обработки конфликта и ее разрешение необходимо повторить.
        /// </summary>
        bool Repeat { get; }
        /// <summary>
        /// Сообщение об ошибке.
        /// </summary>
        string ErrorLog { get; }

    }
}
