/*
 * Lists currency multipliers as the powers of ten from 1 to 1,000,000,000. Each member's integer
 * value equals its multiplier, and its DisplayString shows the same number as text.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Money
{
    /// <summary>
    /// Множитель валюты.
    /// </summary>
    public enum CurrencyFactor : int
    {
        [DisplayString("1")]
        One = 1,
        [DisplayString("10")]
        Ten = 10,
        [DisplayString("100")]
        Hundred = 100,
        [DisplayString("1000")]
        Thousand = 1000,
        [DisplayString("10000")]
        TenThousand = 10000,
        [DisplayString("100000")]
        HundredThousand = 100000,
        [DisplayString("1000000")]
        Million = 1000000,
        [DisplayString("10000000")]
        TenMillion = 10000000,
        [DisplayString("100000000")]
        HundredMillion = 100000000,
        /// <summary>
        /// Billion is the last power of ten that fits in the int underlying type.
        /// </summary>
        [DisplayString("1000000000")]
        Billion = 1000000000,
    }
}
