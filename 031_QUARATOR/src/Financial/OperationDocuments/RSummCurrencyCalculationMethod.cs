using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Способ определения валюты
    /// </summary>
    public enum RSummCurrencyCalculationMethod
    {
        /// <summary>
        /// Нет
        /// </summary>
        [NoDisplay]
        None = 0,

        /// <summary>
        /// В заданной валюте
        /// </summary>
        [DisplayString("В заданной валюте")]
        ExactCurrency = 1,

        /// <summary>
        /// В валюте типового счета
        /// </summary>
        [DisplayString("В валюте типового счета")]
        AccountCurrency = 2,

        /// <summary>
        /// В валюте типовой суммы
        /// </summary>
        [DisplayString("В валюте типовой суммы")]
        SummaCurrency = 3,

        /// <summary>
        /// Коэффициент
        /// </summary>
        [DisplayString("Коэффициент")]
        Coefficient = 4,

        /// <summary>
        /// The value 5 follows Coefficient; None is hidden by NoDisplay, so the lists show 1
        /// through 5.
        /// </summary>
        [DisplayString("В валюте аналитического признака")]
        AnalyticalSignCurrency = 5

    }
}
