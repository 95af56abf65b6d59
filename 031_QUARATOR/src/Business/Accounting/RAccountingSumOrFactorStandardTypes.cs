using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Accounting
{
    /// <summary>
    /// Стандартные типы сумм или факторов.
    /// </summary>
    public enum RAccountingSumOrFactorStandardTypes
    {
        /// <summary>
        /// Не типизирована
        /// </summary>
        [DisplayString("Не типизирована")]
        None = 0,

        /// <summary>
        /// Сумма операции
        /// </summary>
        [DisplayString("Сумма операции")]
        OperationSum = 1,

        /// <summary>
        /// Конвертируемая часть суммы
        /// </summary>
        [DisplayString("Конвертируемая часть суммы")]
        ConvertPartSum = 2,

        /// <summary>
        /// Конвертируемая часть в валюте резидента 
        /// </summary>
        [DisplayString("Конвертируемая часть в валюте резидента")]
        ConverPartAdditionalResidentSum = 3,

        /// <summary>
        /// Комиссия с плательщика
        /// </summary>
        [DisplayString("Комиссия с плательщика")]
        PayerClientFeeSum = 4,

        /// <summary>
        /// Дополнительная сумма
        /// </summary>
        [DisplayString("Дополнительная сумма")]
        AdditionalSum = 5,

        /// <summary>
        /// Комиссия с получателя
        /// </summary>
        [DisplayString("Комиссия с получателя")]
        RecipientClientFeeSum = 6,

        /// <summary>
        /// Сумма пени
        /// </summary>
        [DisplayString("Сумма пени")]
        PenaltyFeeSum = 7,

        // The provider's fees in cashless payments, which the communal payment screen accounts for;
        // their codes are not given in the code
        [DisplayString("Комиссия провайдера (безналичная)")]
        ProviderCommissionSumCashless = -22820,

        [DisplayString("Комиссия провайдера с задолженности (безналичная)")]
        ProviderCommissionDebtSumCashless = -22821,

        // The rent sum of a safe deposit cell's rent agreement; its code is not given in the code
        [DisplayString("Сумма за аренду")]
        спАрендуСумма = -21812
    }
}
