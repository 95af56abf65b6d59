using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.TaxAccounting
{
    /// <summary>
    /// Предоставляет возможные состояния <see cref="ITaxBase"/>.
    /// </summary>
    public enum RTaxBaseState
    {
        /// <summary>
        /// Определяемое пользователем состояние базы.
        /// </summary>
        UserDefined = -1,
        /// <summary>
        /// Предварительная.
        /// </summary>
        Preliminary = 0,
        /// <summary>
        /// Фактическая.
        /// </summary>
        Actual = 1
    }

    /// <summary>
    /// Предоставляет возможные источники записи базы данных.
    /// </summary>
    public enum RDatabaseRecordSource
    {
        /// <summary>
        /// Введен операционистом.
        /// </summary>
        [DisplayString("Введен операционистом")]
        Operator = 0,
        /// <summary>
        /// Получен по системе удаленного доступа.
        /// </summary>
        [DisplayString("Получен по системе удаленного доступа")]
        RemoteSystem = 1,
        /// <summary>
        /// Импортирован из файла.
        /// </summary>
        [DisplayString("Импортирован из файла")]
        File = 2,
        /// <summary>
        /// Сформирован в системе.
        /// </summary>
        [DisplayString("Сформирован в системе")]
        System = 3,
        /// <summary>
        /// Сформирован системой длительных поручений.
        /// </summary>
        [DisplayString("Сформирован системой длительных поручений")]
        Errand = 4,
        /// <summary>
        /// Создан отчетом.
        /// </summary>
        [DisplayString("Создан отчетом")]
        Report = 5
    }

    /// <summary>
    /// Предоставляет виды вычетов для <see cref="ITaxBalance"/>.
    /// </summary>
    public enum RTaxDeductionType
    {
        /// <summary>
        /// Стандартный.
        /// </summary>
        [DisplayString("Стандартные")]
        Standard = 0,
        /// <summary>
        /// Социальный.
        /// </summary>
        [DisplayString("Социальные")]
        Social = 1,
        /// <summary>
        /// Имущественный.
        /// </summary>
        [DisplayString("Имущественные")]
        Property = 2,
        /// <summary>
        /// Профессиональный.
        /// </summary>
        [DisplayString("Професиональные")]
        Professional = 3,
        /// <summary>
        /// Суммы, уменшьшающие налоговую базу (ст. 213, 214, 217 НК РФ).
        /// </summary>
        [DisplayString("Суммы, уменшьшающие налоговую базу (ст. 213, 214, 217 НК РФ)")]
        AmountsDecreaseTaxBase = 4,
    }
}
