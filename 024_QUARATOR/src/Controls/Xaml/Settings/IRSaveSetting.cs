using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml.Settings
{
    /// <summary>
    /// Stores and returns styles, keeping an older style for cases where the original style was
    /// unknown.
    /// </summary>
    public interface IRSaveSetting
    {
        /// <summary>
        /// Returns the style that was saved through SetStyle.
        /// </summary>
        Style GetStyle();

        /// <summary>
        /// Get Style когда не было возможности знать оригинал Style
        /// </summary>
        Style OldStyle { get; }
        /// <summary>
        /// Сохранить переданный стиль, мы знаем изначальный стиль или нет
        /// </summary>
        /// <param name="style"></param>
        void SetStyle(Style style);
    }
}
