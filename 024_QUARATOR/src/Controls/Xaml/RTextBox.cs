using System.Windows;
using QUARATOR.Controls.Base;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Text box of the client's forms; the base of the masked, regular-expression and parameter
    /// text boxes.
    /// </summary>
    public class RTextBox : RBaseTextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(RTextBox),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Hint that the box's template shows while the text is empty.
        /// </summary>
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }
    }
}
