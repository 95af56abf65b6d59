/*
 * Wraps an RDatePicker template part as a date filter parameter that holds a single value. Picking
 * a date stores it in Value and enables the field, and typed text enables the field only while it
 * parses as a date. SetParameter loads the first stored value into Value, GetParameter writes
 * Value back as the only stored value, and Dispose removes the two handlers attached in
 * OnApplyTemplate.
 */
using System;

using QUARATOR.Business;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using QUARATOR.Utils;
using QUARATOR.Collection;


namespace QUARATOR.Controls.Xaml
{
    public class RDatePickerFilter : OneParametrField
    {
        static RDatePickerFilter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RDatePickerFilter), new FrameworkPropertyMetadata(typeof(RDatePickerFilter)));
        }

        Regex TwoD = new Regex(@"^\s*\d\d$");
        Regex TwoDSpotTwoD = new Regex(@"^\s*\d\d\s*[\.\\/ ]\s*\d\d$");

        public RDatePicker DateBox;

        public RDatePickerFilter()
            : base()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            DateBox = this.GetTemplateChild("PART_Box") as RDatePicker;
            // DataType is set to the date primitive type each time the template is applied.
            DataType = QUARATOR.Business.TypeManager.RPrimitiveTypes.Date;
            if (DateBox == null)
            {
                System.Windows.MessageBox.Show("В шаблоне не найден RDatePicker PART_Box.\nBозможна не корректная работа");
            }
            DateBox.SelectedDateChanged += new RoutedEventHandler(DateBox_SelectedDateChanged);
            // The field starts disabled until a date is picked or valid text is typed.
            setDisabled();
            // The picker's own template is applied first, so its datePickerTextBox exists before
            // key-up is hooked.
            DateBox.ApplyTemplate();
            DateBox.datePickerTextBox.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(dateTextBox_PreviewKeyUp);
            
        }

        private void dateTextBox_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            DateTime TempD;
            // Parses with the current culture; text that parses enables the field and anything
            // else disables it, but Value is not changed here.
            if (DateTime.TryParse(DateBox.Text, out TempD) == true)
                setEnabled();
            else
                setDisabled();
        }

        private void DateBox_SelectedDateChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            setEnabled();
            Value = DateBox.SelectedDate;
        }

        protected override void setEnabled()
        {
            base.setEnabled();
            DateBox.Background = EnabledBrush;
        }
        protected override void setDisabled()
        {
            base.setDisabled();
            DateBox.Background = DisabledBrush;
        }

        public override void SetParameter(CYDALIXCollection SQLCollection)
        {
            base.SetParameter(SQLCollection);
            // With no stored values the field is left as it is.
            if (Values.Count > 0)
            {
                if (DateBox == null)
                {
                    // Applies the template when SetParameter runs before the control has been
                    // shown, so DateBox exists when setEnabled colors it.
                    this.ApplyTemplate();
                }
                Value = Values[0];
                setEnabled();
            }
        }

        public override void GetParameter()
        {
            if (checkBox == null)
            {
                this.ApplyTemplate();
            }
            // Replaces any previous values with exactly one entry, the current Value.
            Values.Clear();
            Values.Add(Value);
            base.GetParameter();
        }

        public override void Dispose()
        {
            if (DateBox != null)
            {
                DateBox.SelectedDateChanged -= new RoutedEventHandler(DateBox_SelectedDateChanged);
                if ( DateBox.datePickerTextBox != null)
                {
                     DateBox.datePickerTextBox.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(dateTextBox_PreviewKeyUp);
                }
                DateBox = null;
            }
            base.Dispose();
        }
    }
}
