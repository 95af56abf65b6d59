using System;

namespace QUARATOR.Financial.TaxAccounting
{
    /// <summary>
    /// Признаки кода графы реф.
    /// </summary>
    [Flags]
    public enum RTaxRefCodeFlags
    {
        /// <summary>
        /// Нет признаков
        /// </summary>
        NotSet = 0,

        /// <summary>
        /// Стандартный код графы
        /// </summary>
        Standard = 1
    }
}
