/*
 * Keeps a text box and a nullable decimal Value in step in both directions. Typing is filtered to
 * digits, signs, separators and spaces. Each text change is parsed and, when readable, written to
 * Value under a flag, so the Value callback does not rewrite the text being typed. Changes of
 * Value from outside reformat the text with FractionPart digits, and every change raises
 * ValueChanged. Leaving the box rewrites the text from Value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Text box for a decimal number: the text and the nullable Value follow each other, and
    /// FractionPart is the number of digits shown after the decimal point.
    /// </summary>
    public class RNumberTextBox : RTextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal?), typeof(RNumberTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty FractionPartProperty = DependencyProperty.Register("FractionPart", typeof(int), typeof(RNumberTextBox),
            new FrameworkPropertyMetadata(2, OnFractionPartChanged));

        public static readonly DependencyProperty IsCorrectProperty = DependencyProperty.Register("IsCorrect", typeof(bool), typeof(RNumberTextBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(NumberChangedRoutedEventHandler), typeof(RNumberTextBox));

        /// <summary>
        /// Set only while OnTextChanged pushes a parsed value into Value; it tells OnValueChanged
        /// that the text is already the source.
        /// </summary>
        private bool m_IsTextChanging;

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// True while the text holds a number; an empty or unreadable text is not correct.
        /// </summary>
        public bool IsCorrect
        {
            get { return (bool)GetValue(IsCorrectProperty); }
            set { SetValue(IsCorrectProperty, value); }
        }

        public int FractionPart
        {
            get { return (int)GetValue(FractionPartProperty); }
            set { SetValue(FractionPartProperty, value); }
        }

        public event NumberChangedRoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// Reads a number typed with either a comma or a dot as the decimal separator and with
        /// spaces between the digit groups; an empty text is null.
        /// </summary>
        public static bool TryParse(string text, out decimal? value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(text))
                return true;
            // Spaces and no-break spaces are dropped as group separators, and a comma becomes a
            // dot so the invariant culture can read it: "1 234,5" becomes "1234.5", that is
            // 1234.5.
            string s = text.Replace(" ", string.Empty).Replace('\u00A0'.ToString(), string.Empty).Replace(',', '.');
            decimal d;
            // Only a leading sign and a decimal point are allowed, so "1e3" or "(5)" fail and
            // leave value null.
            if (!decimal.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                return false;
            value = d;
            return true;
        }

        /// <summary>
        /// The text of a value with the given number of digits after the decimal point.
        /// </summary>
        public static string Format(decimal? value, int fractionPart)
        {
            if (!value.HasValue)
                return string.Empty;
            // A negative FractionPart counts as zero. With 2 digits, 3.456 gives "3.46"; the
            // current culture picks the separator, and TryParse reads either one back.
            return value.Value.ToString("F" + Math.Max(0, fractionPart), CultureInfo.CurrentCulture);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            decimal? value;
            bool parsed = TryParse(Text, out value);
            // Empty text parses as null, so it sets Value to null but does not count as correct.
            IsCorrect = parsed && value.HasValue;
            // Unreadable text leaves Value at its last good number.
            if (parsed && value != Value)
            {
                m_IsTextChanging = true;
                try
                {
                    Value = value;
                }
                finally
                {
                    m_IsTextChanging = false;
                }
            }
            base.OnTextChanged(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                // Every typed character is checked, and a single one outside this set drops the
                // whole input.
                if (!char.IsDigit(c) && c != '-' && c != ',' && c != '.' && c != ' ')
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Runs after the base handling. With FractionPart 2, a typed "1,5" becomes "1.50"
            // where the culture uses a dot, and unreadable text is replaced by the text of Value.
            Text = Format(Value, FractionPart);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RNumberTextBox box = (RNumberTextBox)d;
            // Skipped when the text itself produced the value, so typing "1" is not turned into
            // the formatted "1.00" while the user is still typing.
            if (!box.m_IsTextChanging)
                box.Text = Format((decimal?)e.NewValue, box.FractionPart);
            // Raised for every change, whichever side started it.
            box.RaiseEvent(new NumberChangedEventArgs(ValueChangedEvent, (decimal?)e.OldValue, (decimal?)e.NewValue));
        }

        private static void OnFractionPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RNumberTextBox box = d as RNumberTextBox;
            // A focused box is left alone so the user's typing is not replaced. The new digit
            // count shows on the next loss of focus.
            if (box != null && !box.IsKeyboardFocusWithin)
                box.Text = Format(box.Value, (int)e.NewValue);
        }
    }
}
