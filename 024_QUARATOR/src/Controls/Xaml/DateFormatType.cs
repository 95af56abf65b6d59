using System.Windows;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Each member's summary shows a sample rendering; the explicit numbers keep stored or bound
    /// values stable if members are reordered.
    /// </summary>
    public enum DateFormatType
    {
        /// <summary>
        /// 04.12.2008
        /// </summary>
        MMMMddddyyyy = 0,
        /// <summary>
        /// Дек.04.2008
        /// </summary>
        MMMddyyyy = 1,
        /// <summary>
        /// 04.12.08
        /// </summary>
        Mddyyyy = 2,
        /// <summary>
        /// 04.12.08
        /// </summary>
        Mdyyyy = 3,
        /// <summary>
        /// 04.12.08
        /// </summary>
        Mdyy = 4,
        /// <summary>
        /// 08.12.04
        /// </summary>
        yyMMdd = 5,
        /// <summary>
        /// 2008.12.04
        /// </summary>
        yyyyMMdd = 6,
        /// <summary>
        /// 04.дек.08
        /// </summary>
        ddMMMyy = 7,
        /// <summary>
        /// 04.дек.2008
        /// </summary>
        ddMMMyyyy = 8,
        /// <summary>
        /// 04.12.2008
        /// </summary>
        ddMMyyyy = 9

    }
}
