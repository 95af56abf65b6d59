using QUARATOR.Business.Money;
using QUARATOR.Core;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Перевод с двойным расчетом сумм
    /// </summary>
    public interface IDualCurrencyRemittance
    {
        /// <summary>
        /// Двойной расчет используется
        /// </summary>
        bool IsDualCurrencyRemittance { get; set; }

        /// <summary>
        /// Сумма клиента
        /// </summary>
        RSum ClientSum { get; set; }
    }

    /// <summary>
    /// Перевод с двойным расчетом сумм используем
    /// </summary>
    public interface IDualCurrencyRemittanceUse : IDualCurrencyRemittance
    {
        /// <summary>
        /// Перевод с двойным расчетом сумм - расчет используем
        /// </summary>
        bool IsUse { get; }

        /// <summary>
        /// Сумма зафиксирована редкатировать нельзя
        /// </summary>
        bool IsFixSumm { get; }
    }
}
