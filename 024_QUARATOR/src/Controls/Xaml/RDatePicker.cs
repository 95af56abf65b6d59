using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Date picker of the client's forms; gives access to the text box of its template and
    /// reports a change of the date to plain routed event handlers.
    /// </summary>
    public class RDatePicker : DatePicker
    {
        private RoutedEventHandler m_SelectedDateChanged;

        public RDatePicker()
        {
            base.SelectedDateChanged += (s, e) =>
            {
                RoutedEventHandler handler = m_SelectedDateChanged;
                if (handler != null)
                    handler(this, e);
            };
        }

        /// <summary>
        /// The text box part of the template, or null before the template is applied.
        /// </summary>
        public DatePickerTextBox datePickerTextBox { get; private set; }

        /// <summary>
        /// Raised when the selected date changes.
        /// </summary>
        public new event RoutedEventHandler SelectedDateChanged
        {
            add { m_SelectedDateChanged += value; }
            remove { m_SelectedDateChanged -= value; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            datePickerTextBox = GetTemplateChild("PART_TextBox") as DatePickerTextBox;
        }
    }
}
