using System.ComponentModel;
using System.Windows;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// KeySweepConverter converts values of this type, for example when they are written as text in
    /// XAML.
    /// </summary>
    [TypeConverter(typeof(KeySweepConverter))]
    public enum keySweep
    {
        /// <summary>
        /// Не изменять регистр
        /// </summary>
        None,

        /// <summary>
        ///  Прописные
        /// </summary>
        Upper,
        /// <summary>
        /// Первая буква заглавная
        /// </summary>
        Capital,
        /// <summary>
        /// Строчные
        /// </summary>
        Lower,
    }
}
