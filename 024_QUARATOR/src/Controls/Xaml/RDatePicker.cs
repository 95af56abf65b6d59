using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Date picker of the client's forms; gives access to the text box of its template.
    /// </summary>
    public class RDatePicker : DatePicker
    {
        /// <summary>
        /// The text box part of the template, or null before the template is applied.
        /// </summary>
        public DatePickerTextBox datePickerTextBox { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            datePickerTextBox = GetTemplateChild("PART_TextBox") as DatePickerTextBox;
        }
    }
}
