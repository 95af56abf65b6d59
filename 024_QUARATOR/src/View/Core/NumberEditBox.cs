/*
 * A WPF text box that edits a nullable double through the Value dependency property, keeping Text
 * and Value in step in both directions. Typed characters, backspace and paste are each checked
 * before they take effect: ModifyTextOnAction builds the text the edit would produce and
 * IsTextValid decides whether to allow it. Accepted text is parsed in OnTextChanged into Value,
 * which CoerceValue clamps to the MinValue..MaxValue range. A Value set from outside is formatted
 * back into Text by SetTextOnValue. The m_DeniedUpdate flag, shared by those two paths, stops each
 * from re-triggering the other.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using System.Text;
using QUARATOR.Controls.Base;

namespace QUARATOR.View.Core
{
    public class NumberEditBox : RBaseTextBox
    {
        /// <summary>
        /// Set while one direction of the text/value sync is running. While it is true,
        /// SetTextOnValue does nothing and OnTextChanged skips parsing, so text the user typed is
        /// not reformatted by the Value change it causes.
        /// </summary>
        private bool m_DeniedUpdate;
        public static DependencyProperty DataTypeProperty;
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty MaxValueProperty;
        public static readonly DependencyProperty MinValueProperty;
        public static readonly DependencyProperty FractionPartProperty;
        static NumberEditBox()
        {
            // DataType defaults to Decimal, and any change to it re-runs the FractionPart
            // coercion.
            DataTypeProperty = DependencyProperty.Register("DataType", typeof(MaskType), typeof(NumberEditBox), new PropertyMetadata(MaskType.Decimal, DataTypeChangedCallback));
            // Value binds two-way by default and is clamped by CoerceValue before
            // ValueChangedCallback sees it.
            ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(NumberEditBox), new FrameworkPropertyMetadata(null,
             FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChangedCallback, new CoerceValueCallback(CoerceValue)));
            // MaxValue and MinValue default to the full double range, so no limit applies unless
            // one is set.
            MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(NumberEditBox), new UIPropertyMetadata(double.MaxValue));
            MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(NumberEditBox), new UIPropertyMetadata(double.MinValue));
			// The Int32.MaxValue default is treated elsewhere in the class as "no fixed number of
			// fraction digits".
			FractionPartProperty = DependencyProperty.Register("FractionPart", typeof(Int32), typeof(NumberEditBox), new UIPropertyMetadata(Int32.MaxValue, null,
				    new CoerceValueCallback(CoerceFractionPart)));
			// Registered once for the class, so every instance runs the paste check in
			// TextBoxPastingEventHandler.
			EventManager.RegisterClassHandler(typeof(NumberEditBox), DataObject.PastingEvent, new DataObjectPastingEventHandler(TextBoxPastingEventHandler));
        }

        public NumberEditBox() : base()
        {
        }
		public int FractionPart
		{
			get { return (int)GetValue(FractionPartProperty); }
			set { SetValue(FractionPartProperty, value); }
		}

		public double MaxValue
		{
			get { return (double)GetValue(MaxValueProperty); }
			set { SetValue(MaxValueProperty, value); }
		}

		public double MinValue
		{
			get { return (double)GetValue(MinValueProperty); }
			set { SetValue(MinValueProperty, value); }
		}

		public MaskType DataType
		{
			get { return (MaskType)GetValue(DataTypeProperty); }
			set { SetValue(DataTypeProperty, value); }
		}

		public double? Value
		{
			get { return (double?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
        
        /// <summary>
        /// Runs after CoerceValue, so e.NewValue is already clamped. When the change came from
        /// OnTextChanged, the text update is skipped because m_DeniedUpdate is still set.
        /// </summary>
        private static void ValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var numEdit = (NumberEditBox)d;
			numEdit.SetTextOnValue((double?)e.NewValue);
			numEdit.CoerceValue(MinValueProperty);
			numEdit.CoerceValue(MaxValueProperty);
		}

        private static void DataTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var numEdit = (NumberEditBox)d;
            // WPF coerces against the base value, so switching to Integer forces 0 and switching
            // back to Decimal restores the FractionPart that was set.
            numEdit.CoerceValue(FractionPartProperty);
        }

		private void SetTextOnValue(double? newValue)
		{
			if (!m_DeniedUpdate)
			{
				m_DeniedUpdate = true;
				try
				{
				    string text = null;
				    if (newValue.HasValue && newValue.HasValue)
				    {
				        // FractionPart counts as set only when it is positive and not the
				        // Int32.MaxValue default. The value is then shown with exactly that many
				        // digits: FractionPart 2 builds the format "0.00", and 3.14159 becomes
				        // "3.14" with the current culture's separator.
				        if (FractionPart > 0 && FractionPart != Convert.ToInt32(FractionPartProperty.DefaultMetadata.DefaultValue))
				        {
				            var builder = new StringBuilder("0.");
				            builder.Append('0', FractionPart);
                            text = newValue.Value.ToString(builder.ToString(), CultureInfo.CurrentCulture);
				        }
				        else
				        {
				            // For Integer, FractionPart is coerced to 0, so this is the branch
				            // that formats integers.
				            if (DataType == MaskType.Integer)
				            {
				                // Math.Floor rounds toward negative infinity, so 2.7 shows as "2"
				                // and -2.3 as "-3".
				                double valueFloor = Math.Floor(newValue.Value);
                                text = valueFloor.ToString();
				            }
				            else
				            {
				                text = newValue.Value.ToString();
				            }
				        }
				    }
					// A null value clears the text.
					Text = text;
				}
				finally
				{
					m_DeniedUpdate = false;
				}
			}
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
            base.OnTextChanged(e);
			if (!m_DeniedUpdate)
			{
				m_DeniedUpdate = true;
				try
				{
                    // Clearing the box makes Value null.
                    if (string.IsNullOrEmpty(Text))
                    {
                        Value = null;
                    }
                    else
                    {
                        // Text that fails to parse, such as a lone "-", leaves Value at its
                        // previous number.
                        bool canConvert = false;
                        switch (DataType)
                        {
                            case MaskType.Integer:
                                int integer = -1;
                                canConvert = int.TryParse(Text, out integer);
                                if (canConvert)
                                {
                                    // Setting Value goes through CoerceValue, but the clamped
                                    // result is not written back to Text because m_DeniedUpdate is
                                    // set. With MinValue 10, typing "5" stores 10 while the box
                                    // still shows "5".
                                    Value = integer;
                                }
                                break;
                            case MaskType.Decimal:
                                decimal dec = -1;
                                // Both ',' and '.' are mapped to the culture's decimal separator
                                // so either key works. Under a comma culture, "1.5" becomes "1,5"
                                // before it is parsed as decimal and converted to double.
                                string value = Text.Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                                value = value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                                canConvert = decimal.TryParse(value, out dec);
                                if (canConvert)
                                {
                                    Value = Convert.ToDouble(dec);
                                }
                                break;
                        }
                    }
				}
				finally
				{
					m_DeniedUpdate = false;
				}
			}
		}

		/// <summary>
		/// Null passes through unchanged. A value below MinValue becomes MinValue and one above
		/// MaxValue becomes MaxValue: with MinValue 0 and MaxValue 100, 150 gives 100 and -5 gives
		/// 0.
		/// </summary>
		private static object CoerceValue(DependencyObject d, object value)
		{
			NumberEditBox numEdit = (NumberEditBox)d;
			object Value = value;
			if (value != null)
			{
				double val = Convert.ToDouble(value);
				if (val < numEdit.MinValue)
				{
					Value = numEdit.MinValue;
					// val is updated so the maximum check that follows applies to the raised
					// value. If MinValue exceeds MaxValue, the result therefore ends at MaxValue.
					val = numEdit.MinValue;
				}
				if (val > numEdit.MaxValue) Value = numEdit.MaxValue;
			}
			return Value;
		}

        /// <summary>
        /// Integer input has no fraction digits, so FractionPart is coerced to 0 for that DataType.
        /// Other types keep the value as set.
        /// </summary>
        private static object CoerceFractionPart(DependencyObject d, object value)
        {
            NumberEditBox editBox = (NumberEditBox)d;
            object FractionPart = value;
            if (editBox.DataType == MaskType.Integer)
            {
                FractionPart = 0;
            }
            return FractionPart;
        }

        /// <summary>
        /// Accepts the culture's negative sign for Integer, and that sign or the decimal separator
        /// for Decimal. Otherwise the string must consist only of digits, which an empty string
        /// also satisfies. Any other mask gives false.
        /// </summary>
        private bool IsSymbolValid(MaskType mask, string str)
        {
            switch (mask)
            {
                case MaskType.Integer:
                    if (str == NumberFormatInfo.CurrentInfo.NegativeSign)
                    {
                        return true;
                    }
                    break;
                case MaskType.Decimal:
                    if (str == NumberFormatInfo.CurrentInfo.NumberDecimalSeparator || str == NumberFormatInfo.CurrentInfo.NegativeSign)
                    {
                        return true;
                    }
                    break;
            }

            if (mask.Equals(MaskType.Integer) || mask.Equals(MaskType.Decimal))
            {
                foreach (char chr in str)
                {
                    if (!char.IsDigit(chr))
                    {
                        return false;
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks a paste by inserting its text form at the caret, as typing would, and validating
        /// the trimmed result. Missing data, or data with no text, yields false, so that paste is
        /// cancelled.
        /// </summary>
        private bool IsDataValid(IDataObject data)
        {
            bool result = false;
            if (data != null)
            {
                String clipboard = data.GetData(System.Windows.DataFormats.Text) as string;
                if (!string.IsNullOrEmpty(clipboard))
                {
                    var text = ModifyTextOnAction(false, clipboard);
                    
                    result = IsTextValid(text.Trim());
                }
            }
            return result;
        }

        /// <summary>
        /// Predicts the text after an edit without changing the box. Any selection is cut out
        /// first. With back set, the character before SelectionStart is then removed; otherwise
        /// newChar is inserted at CaretIndex.
        /// </summary>
        private string ModifyTextOnAction(bool back, string newChar)
        {
            string text = Text;
            if (this.SelectionLength > 0)
            {
                text = text.Substring(0, this.SelectionStart) + text.Substring(this.SelectionStart + this.SelectionLength);
            }
            if (back)
            {
                if (this.SelectionStart > 0)
                {
                    text = text.Substring(0, this.SelectionStart - 1) + text.Substring(this.SelectionStart);
                }
            }
            else
            {
                // A MaxLength of 0 means no limit. When the caret is past the last allowed
                // position, nothing is inserted: with MaxLength 3 and the caret at 3, "123" is
                // returned unchanged.
                int maxLength = this.MaxLength > 0 ? this.MaxLength - 1 : int.MaxValue;
                if (this.CaretIndex <= maxLength)
                {
                    text = text.Insert(this.CaretIndex, newChar);
                }
            }
            return text;
        }

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{          
            // Space is blocked outright.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Back)
            {
                // Backspace is checked against the text it would leave. Deleting the '1' of "100"
                // leaves "00", which IsTextValid rejects for its leading zeros, so the key is
                // swallowed.
                var text = ModifyTextOnAction(true, string.Empty);
                
                bool result = IsTextValid(text.Trim());
                e.Handled = !result;
            }
		}
        
        private static void TextBoxPastingEventHandler(object sender, DataObjectPastingEventArgs e)
        {
            var numberEdit = (NumberEditBox)sender;
           
            if (!numberEdit.IsDataValid(e.DataObject))
            {
                // Cancelling the command stops the whole paste when the combined text would be
                // invalid.
                e.CancelCommand();
                e.Handled = true;
            }
        }
              
        protected override void OnPreviewTextInput(System.Windows.Input.TextCompositionEventArgs e)
        {
            // Each typed string is validated as part of the whole resulting text, not on its own.
            // Marking the event handled keeps the characters out of the box.
            var text = ModifyTextOnAction(false, e.Text);       

            bool result = IsTextValid(text.Trim());
            e.Handled = !result;
        }

        /// <summary>
        /// Метод для проверки введенного числа.
        /// </summary>
        /// <param name="text">Введенный текст.</param>
        /// <returns>True если введенное число корректно.</returns>
        private bool IsTextValid(string text)
        {
            bool result = false;
            // Empty text is valid so the box can be cleared.
            if (text.Length <= 0)
            {
                result = true;
            }
            else
            {
                switch (DataType)
                {
                    case MaskType.Integer:
                        int numInt = -1;
                        // Integer text is parsed as is, with no separator mapping, so text
                        // containing a separator or a number outside the Int32 range fails.
                        result = Int32.TryParse(text, out numInt);
                        if (result)
                        {
                            // A non-negative number below MinValue can still reach the range as
                            // more digits are typed, so only a negative one is rejected here.
                            if (numInt < MinValue && numInt < 0) result = false;
                            if (numInt > MaxValue) result = false;
                        }
                        else
                        {
                            // A lone '-' fails to parse but is allowed so that a negative number
                            // can be started.
                            if (text.Equals("-"))
                            {
                                result = true;
                            }
                        }
                        break;
                    case MaskType.Decimal:
                        double num = -1;
                        text = text.Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        text = text.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                        result = double.TryParse(text, out num);
                        if (result)
                        {
                            // As for an integer, only a negative number below MinValue is
                            // rejected while typing.
                            if (num < MinValue && num < 0) result = false;
                            if (num > MaxValue) result = false;
                            if (result)
                            {
                                // The digit limit applies only when FractionPart is set
                                // explicitly. With FractionPart 2, "3.141" has its separator at
                                // index 1, leaving 5 - 2 = 3 digits after it, so it is rejected.
                                if (FractionPart > 0 && FractionPart != Convert.ToInt32(FractionPartProperty.DefaultMetadata.DefaultValue))
                                {
                                    int indexOfDelimiter = text.IndexOf(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                                    if (indexOfDelimiter > -1)
                                    {
                                        if (text.Length - (indexOfDelimiter + 1) > FractionPart)
                                        {
                                            result = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (text.Equals("-"))
                            {
                                result = true;
                            }
                        }
                        break;
                }
            }

            if (result)
            {
                // Counts leading '0' characters and rejects more than one. So "00" and "007" fail,
                // while "0", "0.5" and "10" pass.
                int count = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    var chr = text[i];
                    if (chr != '0') break;
                    count++;
                }
                if (count > 1) result = false;
            }

            return result;
        }

    }
}
