/*
 * Whole-hour offsets from UTC, ranging from -11 to +12, each paired through DisplayString with the
 * text shown for it.
 */
namespace QUARATOR.Business.BankTopology
{
    using QUARATOR.ViewModel;
    using QUARATOR.ViewModel.Core;

    public enum RTimeZones
    {
        /// <summary>
        /// Each member's numeric value equals its hour offset, so casting an int offset such as -3
        /// gives GMT3M, which displays as GMT-3.00.
        /// </summary>
        [DisplayString("GMT+0.00")]
        GMT0 = 0,
        [DisplayString("GMT+1.00")]
        GMT1 = 1,
        [DisplayString("GMT+2.00")]
        GMT2 = 2,
        [DisplayString("GMT+3.00")]
        GMT3 = 3,
        [DisplayString("GMT+4.00")]
        GMT4 = 4,
        [DisplayString("GMT+5.00")]
        GMT5 = 5,
        [DisplayString("GMT+6.00")]
        GMT6 = 6,
        [DisplayString("GMT+7.00")]
        GMT7 = 7,
        [DisplayString("GMT+8.00")]
        GMT8 = 8,
        [DisplayString("GMT+9.00")]
        GMT9 = 9,
        [DisplayString("GMT+10.00")]
        GMT10 = 10,
        [DisplayString("GMT+11.00")]
        GMT11 = 11,
        [DisplayString("GMT+12.00")]
        GMT12 = 12,
        [DisplayString("GMT-1.00")]
        GMT1M = -1,
        [DisplayString("GMT-2.00")]
        GMT2M = -2,
        [DisplayString("GMT-3.00")]
        GMT3M = -3,
        [DisplayString("GMT-4.00")]
        GMT4M = -4,
        [DisplayString("GMT-5.00")]
        GMT5M = -5,
        [DisplayString("GMT-6.00")]
        GMT6M = -6,
        [DisplayString("GMT-7.00")]
        GMT7M = -7,
        [DisplayString("GMT-8.00")]
        GMT8M = -8,
        [DisplayString("GMT-9.00")]
        GMT9M = -9,
        [DisplayString("GMT-10.00")]
        GMT10M = -10,
        [DisplayString("GMT-11.00")]
        GMT11M = -11,
        /// <summary>
        /// GMTNull sits at -100, far outside the offset range, so it never collides with a real
        /// offset; it displays as a single space.
        /// </summary>
        [DisplayString(" ")]
        GMTNull = -100
    }
}
