using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
    /// <summary>
    /// ИСТОЧНИК ДАННЫХ ДЛЯ РЕКВИЗИТА
    /// </summary>
    public enum RCardDetailSource
    {
        /// <summary>
        /// Основной объект
        /// </summary>
        [DisplayString("Основной объект")]
        PrimaryObject = 0,

        /// <summary>
        /// Дополнительной объект
        /// </summary>
        [DisplayString("Дополнительный объект")]
        SecondaryObject = 1,

        /// <summary>
        /// Любой
        /// </summary>
        [DisplayString("Любой")]
        Any = 2,

        /// <summary>
        /// Прочий
        /// </summary>
        [DisplayString("Прочий")]
        Other = 3,


    }
}
