using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// No values are given, so they are implicit: ByAll = 0 up to ByMobilePhone = 4. Reordering or
    /// inserting members changes the stored numbers.
    /// </summary>
    public enum RGetBudgetPayerIDMetods
    {
        /// <summary>
        /// Все методы
        /// </summary>
        ByAll,

        /// <summary>
        /// Метод определения налогоплательщика ПО СТРАХОВОМУ НОМЕРУ плательщика
        /// </summary>
        BySNILS,

        /// <summary>
        /// Метод определения налогоплательщика ПО ДОКУМЕНТАМ
        /// </summary>
        ByDocuments,

        /// <summary>
        /// Метод определения налогоплательщика ПО ИДЕНТИФИКАЦИОННОМУ НОМЕРУ
        /// </summary>
        ByINN,

        /// <summary>
        /// Метод определения налогоплательщика ПО НОМЕРУ МОБИЛЬНОГО ТЕЛЕФОНА
        /// </summary>
        ByMobilePhone
    }
}
