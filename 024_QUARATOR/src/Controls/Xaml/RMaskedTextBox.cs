/*
 * Keeps Value and Text in step according to the Mask string. Mask is first normalized by
 * CoerceMask and then classified as Number, Date or String. Number and Date values are exchanged
 * with the PART_NumberTextBox and PART_DatePicker template parts. String masks go through an RMask
 * helper that produces the displayed text, extracts the raw value and marks which positions are
 * editable. The boolean flags _isMaskChanged, _isValueChanged, _isTextChanged and
 * _isSelectedDateChanged are cleared around each internal write and then restored, so the change
 * handlers do not trigger each other in a loop. The background is rebuilt to shade the mask
 * positions that cannot be edited.
 */
#region using...

using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

#endregion

namespace QUARATOR.Controls.Xaml
{
    [ContentProperty("Value")]
    public class RMaskedTextBox : RRegexTextBox
    {
        private static int cnt_stat;
        /// <summary>
        /// Shares RNumberTextBox's FractionPart property, and OnMaskChanged sets it from the number
        /// of digits after '.' in a Number mask.
        /// </summary>
        internal static readonly DependencyProperty FractionPartProperty;
        /// <summary>
        /// When false, OnMaskChanged does nothing. OnMaskChanged clears it itself, because its own
        /// fallback assigns Mask again.
        /// </summary>
        private bool _isMaskChanged = true;
        private RMask m_Mask;
        private bool _isSelectedDateChanged = true;
        /// <summary>
        /// When false, OnValueChanged only runs the base handler, so Value can be written from
        /// inside the sync code without being pushed back out again.
        /// </summary>
        private bool _isValueChanged = true;
        /// <summary>
        /// When false, OnTextChanged skips all of its work, including the base call, so
        /// programmatic Text writes are not handled as user input.
        /// </summary>
        private bool _isTextChanged = true;
        /// <summary>
        /// Template parts found in OnApplyTemplate. Either one is null when the template lacks it,
        /// and every use checks for that.
        /// </summary>
        private RDatePicker _datePicker;
        public static readonly DependencyProperty MaskProperty;
        private RNumberTextBox _numberTextBox;
        /// <summary>
        /// Stored here so that an RMask created later still gets the current setting through the
        /// rMask setter.
        /// </summary>
        private bool _isCanAllSelected;
        internal static readonly DependencyProperty MaskTypeProperty;

        static RMaskedTextBox()
        {
            cnt_stat = 0;
            // The Mask default is null, which _GetMaskType classifies as None.
            MaskProperty = DependencyProperty.Register("Mask", typeof(String), typeof(RMaskedTextBox),
                    new FrameworkPropertyMetadata(
                        OnMaskChanged,
                        CoerceMask));
            MaskTypeProperty = DependencyProperty.Register("MaskType", typeof(MaskType), typeof(RMaskedTextBox)
                , new UIPropertyMetadata(MaskType.None, MaskTypePropertyChangedCallback));

            // Routes every Background value for this type through CoerceBackground, which can
            // replace it with a shaded drawing.
            BackgroundProperty.AddOwner(typeof(RMaskedTextBox), new FrameworkPropertyMetadata(null, CoerceBackground)); 
            FractionPartProperty = RNumberTextBox.FractionPartProperty.AddOwner(typeof(RMaskedTextBox));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(RMaskedTextBox), new FrameworkPropertyMetadata(typeof(RMaskedTextBox)));
        }

        /// <summary>
        /// The shading rectangles depend on ActualWidth, ActualHeight and the character positions,
        /// so every resize recomputes the background.
        /// </summary>
        public RMaskedTextBox()
        {
            SizeChanged += RMaskedTextBox_SizeChanged;
        }

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        /// <summary>
        /// Classifies the new mask and reconfigures the control for it. String masks build or reuse
        /// an RMask, and a mask that RMask rejects falls back to no mask. All other kinds drop the
        /// RMask and show Value as plain text. For Number masks it also derives FractionPart.
        /// </summary>
        private static void OnMaskChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var rMaskedTextBox = dependencyObject as RMaskedTextBox;
            // The fallback at Mask = string.Empty re-enters this callback, and the cleared flag
            // turns that nested call into a no-op.
            if (rMaskedTextBox._isMaskChanged)
            {
                rMaskedTextBox._isMaskChanged = false;
                // Text is cleared so the Text assignments below are not handled by OnTextChanged.
                // The saved value is put back at the end.
                bool ischanget = rMaskedTextBox._isTextChanged;
                rMaskedTextBox._isTextChanged = false;
                var mask = e.NewValue == null ? null : e.NewValue.ToString();
                var maskType = _GetMaskType(mask);
                rMaskedTextBox.MaskType = maskType;
                dependencyObject.CoerceValue(BackgroundProperty);

                if (maskType == MaskType.String)
                {
                    if (rMaskedTextBox.rMask == null)
                        rMaskedTextBox.rMask = new RMask(rMaskedTextBox);
                    rMaskedTextBox.rMask.Mask = mask;
                    rMaskedTextBox.rMask.init(false);
                    if (rMaskedTextBox.rMask.MaskIsCorrect)
                    {
                        // The displayed text is built by the mask from the current Value, and
                        // validity requires both the regex check and RMask's own check.
                        rMaskedTextBox.Text = rMaskedTextBox.rMask.GetDefaultText(rMaskedTextBox.Value);
                        rMaskedTextBox.IsCorrect = rMaskedTextBox.RegExTestString(rMaskedTextBox.Text) && rMaskedTextBox.rMask.IsCorrect;
                    }
                    else
                    {
                        rMaskedTextBox.MaskType = MaskType.None;
                        // CoerceMask passes the empty string through unchanged, and _GetMaskType
                        // maps it to None.
                        rMaskedTextBox.Mask = string.Empty;
                        if (rMaskedTextBox.rMask != null)
                            rMaskedTextBox.rMask.Dispose();
                        rMaskedTextBox.rMask = null;
                        rMaskedTextBox.Text = rMaskedTextBox.Value;
                        rMaskedTextBox.IsCorrect = rMaskedTextBox.RegExTestString(rMaskedTextBox.Text);
                    }
                }
                else
                {
                    if (rMaskedTextBox.rMask != null)
                        rMaskedTextBox.rMask.Dispose();
                    rMaskedTextBox.rMask = null;
                    rMaskedTextBox.Text = rMaskedTextBox.Value;
                    rMaskedTextBox.IsCorrect = rMaskedTextBox.RegExTestString(rMaskedTextBox.Text);
                    // For example, the mask "#,##0.00" is counted from the end: '0', '0', then '.'
                    // stops the loop, so FractionPart is 2.
                    if (maskType == MaskType.Number)
                    {
                        var fractPart = 0;
                        for (int i = mask.Length - 1; i >= 0; i--)
                        {
                            if (mask[i] == '.')
                                break;
                            fractPart++;
                        }
                        // Without a '.', the loop counts the whole mask, so this line forces the
                        // result to 0. For example, "#,##0" gives 0, not 5.
                        rMaskedTextBox.FractionPart = mask.IndexOf('.') < 0 ? 0 : fractPart;
                    }
                }
                rMaskedTextBox._isMaskChanged = true;
                rMaskedTextBox._isTextChanged = ischanget;
            }
        }

        /// <summary>
        /// Folds day, month and year letters, in Latin or Cyrillic, into the .NET custom date
        /// letters d, M and y. For example, "ДД.ММ.ГГГГ" becomes "dd.MM.yyyy". Every occurrence in
        /// the mask is replaced, including characters that a String mask uses as literals. A
        /// lowercase 'm' always becomes month 'M', so a mask can't express minutes with it.
        /// </summary>
        private static object CoerceMask(DependencyObject d, object value)
        {
            var newMask = value;
            if (value != null)
            {
                var mask = value.ToString();
                if (!string.IsNullOrEmpty(mask))
                {
                    mask = mask.Replace('D', 'd');
                    mask = mask.Replace('Д', 'd');
                    mask = mask.Replace('д', 'd');

                    mask = mask.Replace('m', 'M');
                    mask = mask.Replace('М', 'M');
                    mask = mask.Replace('м', 'M');

                    mask = mask.Replace('Y', 'y');
                    mask = mask.Replace('Г', 'y');
                    mask = mask.Replace('г', 'y');
                    newMask = mask;
                }
            }

            return newMask;
        }

        public MaskType MaskType
        {
            get { return (MaskType)GetValue(MaskTypeProperty); }
            set { SetValue(MaskTypeProperty, value); }
        }

        private static void MaskTypePropertyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {

        }

        /// <summary>
        /// The number test runs before the date test. Null or empty gives None, and anything that
        /// passes neither test, such as literal text, becomes String.
        /// </summary>
        private static MaskType _GetMaskType(string mask)
        {
            var rt = MaskType.None;
            if (!string.IsNullOrEmpty(mask))
            {
                if (_IsNumber(mask))
                    rt = MaskType.Number;
                else if (_IsDateMask(mask))
                    rt = MaskType.Date;
                else
                    rt = MaskType.String;
            }
            return rt;
        }

        /// <summary>
        /// Treats the mask as a date format only if a date survives a round trip through it.
        /// Tomorrow at midnight is formatted with the mask and parsed back with the same mask, and
        /// the result must equal the original. Masks that throw during formatting give false. For
        /// example, "dd.MM.yyyy" round-trips. "MM.yyyy" parses back as the 1st of the month, so it
        /// passes only when tomorrow is the 1st.
        /// </summary>
        private static bool _IsDateMask(string mask)
        {
            if (string.IsNullOrEmpty(mask))
                return false;

            DateTime eTestValue = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddDays(1);
            DateTime rValue = eTestValue.AddDays(-1);
            string sDate = string.Empty;
            string sFormat = "{0:" + mask + "}";
            try
            {
                sDate = string.Format(sFormat, eTestValue);
            }
            catch
            {
                return false;
            }

            if (!string.IsNullOrEmpty(sDate) || !sDate.Equals(mask))
            {
                if (DateTime.TryParseExact(sDate, mask, null, DateTimeStyles.None, out rValue))
                    return rValue == eTestValue;
            }

            return false;
        }

        /// <summary>
        /// True only if every character is one of the number format characters "#0.,;%". For
        /// example, "#,##0.00" and "0.0%" pass, while "#-#" fails.
        /// </summary>
        private static bool _IsNumber(string mask)
        {
            if (string.IsNullOrEmpty(mask))
                return false;

            const string numberMaskLiteral = "#0.,;%";
            foreach (char x in mask)
                if (!numberMaskLiteral.Contains(x))
                    return false;
            return true;
        }

        /// <summary>
        /// Handlers are removed from the previous template parts before the new ones are looked up,
        /// so a re-applied template doesn't leave subscriptions on the old parts. Afterwards the
        /// current Value is replayed so the new parts show it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            _offEventsFromTemplate();
            base.OnApplyTemplate();

            _numberTextBox = Template.FindName("PART_NumberTextBox", this) as RNumberTextBox;
            _datePicker = Template.FindName("PART_DatePicker", this) as RDatePicker;

            _OnEventsFromTemplate();
            OnValueChanged(new DependencyPropertyChangedEventArgs(ValueProperty, null, Value));
        }

        private void _offEventsFromTemplate()
        {
            if (_numberTextBox != null)
                _numberTextBox.ValueChanged -= NumberTextBox_ValueChanged;
            if (_datePicker != null)
                _datePicker.SelectedDateChanged -= DatePickerOnSelectedDateChanged;
        }

        private void _OnEventsFromTemplate()
        {
            if (_numberTextBox != null)
                _numberTextBox.ValueChanged += NumberTextBox_ValueChanged;

            if (_datePicker != null)
                _datePicker.SelectedDateChanged += DatePickerOnSelectedDateChanged;
        }

        /// <summary>
        /// Formats the new number with Mask, using a space as the group separator. It then turns
        /// ',' into '.' and removes the spaces. For example, with mask "#,##0.00", the value 1234.5
        /// is first formatted as "1 234,50" in a comma-decimal culture and stored as "1234.50". A
        /// null number stores an empty string.
        /// </summary>
        private void NumberTextBox_ValueChanged(object sender, NumberChangedEventArgs e)
        {
            string val = string.Empty;

            if (e.NewValue.HasValue)
            {
                string format = "{0:" + Mask + "}";
                var numberFormat = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
                numberFormat.NumberGroupSeparator = " ";
                val = string.Format(numberFormat, format, e.NewValue.Value).Replace(',', '.').Replace(" ", "");
            }
            bool ischanget = _isValueChanged;
            _isValueChanged = false;
            Value = val;
            _isValueChanged = ischanget;
        }

        /// <summary>
        /// A slash is escaped so it is written literally instead of being replaced by the culture's
        /// date separator. For example, "dd/MM/yyyy" keeps '/' even where the culture separator is
        /// '.'.
        /// </summary>
        private void SetValueOnSelectedDate()
        {
            if (_datePicker != null && this.MaskType == MaskType.Date)
            {
                string val = null;
                bool ischanget = _isValueChanged;
                _isValueChanged = false;
                if (_datePicker.SelectedDate.HasValue)
                {
                    var str = Mask.Replace("/", "\\/");
                    string format = "{0:" + str + "}";
                    val = string.Format(format, _datePicker.SelectedDate.Value);

                    Value = val;
                }
                else
                {
                    Value = string.Empty;
                }

                _isValueChanged = ischanget;
            }
        }

        /// <summary>
        /// Value must match Mask exactly. Anything else, including an empty Value, clears the
        /// picker's selection. The flag keeps the picker's change event from writing Value back.
        /// </summary>
        private void SetSelectedDateOnValue()
        {
            if (_datePicker != null && this.MaskType == MaskType.Date)
            {
                DateTime? newDate = null;
                string str = Value;

                DateTime newDateTime;
                if (DateTime.TryParseExact(str, Mask, null, DateTimeStyles.None, out newDateTime))
                    newDate = newDateTime;

                _isSelectedDateChanged = false;
                _datePicker.SelectedDate = newDate;
                _isSelectedDateChanged = true;
            }
        }

        private void DatePickerOnSelectedDateChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_isSelectedDateChanged)
            {
                _isSelectedDateChanged = false;
                SetValueOnSelectedDate();
                _isSelectedDateChanged = true;
            }
        }

        /// <summary>
        /// Replaces the requested brush only when an RMask exists and the control has a size. The
        /// new brush is a drawing of the full control area in the requested brush, with Lavender
        /// rectangles laid over every character index that is not in the mask's EditableCollection.
        /// Otherwise the value passes through unchanged.
        /// </summary>
        private static object CoerceBackground(DependencyObject d, object value)
        {
            Brush newVal = (Brush)value;
            RMaskedTextBox textBox = (RMaskedTextBox)d;
            if (textBox.rMask != null && textBox.ActualWidth > 0 && textBox.ActualHeight > 0)
            {
                DrawingBrush brush = new DrawingBrush();
                var notAvalableBackground = new GeometryDrawing(newVal, null,
                                                          new RectangleGeometry(new Rect(0, 0,
                                                                                         textBox.ActualWidth,
                                                                                         textBox.ActualHeight)));

                var group = new GeometryGroup();
                // Every position of Text is checked, so a separator character in the mask gets its
                // own shaded rectangle.
                for (int i = 0; i < textBox.Text.Length; i++)
                {
                    if (!textBox.rMask.EditableCollection.ContainsKey(i))
                        group.Children.Add(new RectangleGeometry(GetCharReg(textBox, i)));
                }
                var separattorBackground = new GeometryDrawing(Brushes.Lavender, null, group);

                var drawingGroup = new DrawingGroup();
                drawingGroup.Children.Add(notAvalableBackground);
                drawingGroup.Children.Add(separattorBackground);

                brush.Drawing = drawingGroup;

                newVal = brush;
            }

            return newVal;
        }

        /// <summary>
        /// Assigning a new RMask copies IsCanAllSelected into it, so the setting is the same
        /// whether it was set before or after the mask was created.
        /// </summary>
        internal RMask rMask
        {
            get { return m_Mask; }
            set
            {
                m_Mask = value;
                if (m_Mask != null)
                {
                    m_Mask.IsCanAllSelected = _isCanAllSelected;
                }
            }
        }

        public bool IsCanAllSelected
        {
            get { return _isCanAllSelected; }
            set
            {
                _isCanAllSelected = value;
                if(rMask != null)
                    rMask.IsCanAllSelected = _isCanAllSelected;

            }
        }

        internal int FractionPart
        {
            get { return (int)GetValue(FractionPartProperty); }
            set { SetValue(FractionPartProperty, value); }
        }

        /// <summary>
        /// Pushes a new Value out to Text or to the template parts. Assignments to Value inside the
        /// switch re-enter this method, but the cleared flag stops that nested call after the base
        /// handler runs.
        /// </summary>
        protected override void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnValueChanged(e);
            if (_isValueChanged)
            {
                // With no mask, Value is shown as Text unchanged. Only the Text flag is suppressed
                // here.
                var sval = e.NewValue == null ? string.Empty : e.NewValue.ToString();
                if (string.IsNullOrEmpty(Mask))
                {
                    bool ischanget = _isTextChanged;
                    _isTextChanged = false;
                    Text = sval;
                    _isTextChanged = ischanget;
                    return;
                }

                _isValueChanged = false;
                bool isTextChanged = _isTextChanged;
                switch (MaskType)
                {
                    // The picker parses the string and rewrites it, and its Text is read back, so
                    // Value takes the picker's normalized form of the date.
                    case MaskType.Date:
                        if (_datePicker != null)
                        {
                            _datePicker.Text = sval;
                            Value = _datePicker.Text;
                        }
                        else
                        {
                            _isTextChanged = false;
                            Text = sval;
                            Value = sval;
                            _isTextChanged = isTextChanged;
                        }
                        break;
                    case MaskType.Number:
                        // If the number box reformats the text it was given, Value adopts that
                        // reformatted text. An empty Value clears the number box.
                        if (_numberTextBox != null)
                        {
                            if (!string.IsNullOrEmpty(sval))
                            {
                                _numberTextBox.Text = sval;
                                if (!sval.Equals( _numberTextBox.Text))
                                {
                                    Value = _numberTextBox.Text;
                                }
                            }
                            else
                            {
                                _numberTextBox.Value = null;
                                Value = string.Empty;
                            }
                        }
                        else
                        {
                            _isTextChanged = false;
                            Text = sval;
                            Value = sval;
                            _isTextChanged = isTextChanged;
                        }

                        break;
                    // RMask is created and initialized lazily when Value arrives before the mask
                    // callback has set it up. GetValue extracts the raw value, and GetDefaultText
                    // rebuilds the display text from it.
                    case MaskType.String:
                        _isTextChanged = false;
                        if (rMask == null)
                        {
                            rMask = new RMask(this);
                            rMask.IsCanAllSelected = _isCanAllSelected;
                        }
                        if(!rMask.IsInit)
                        {
                            rMask.Mask = Mask;
                            rMask.init(true);
                        }
                        sval = rMask.GetValue(sval);
                        Text = rMask.GetDefaultText(sval);
                        IsCorrect = RegExTestString(Text) && rMask.IsCorrect;
                        Value = sval;
                        _isTextChanged = isTextChanged;
                        break;
                    default:
                        _isTextChanged = false;
                        Text = sval;
                        Value = sval;
                        _isTextChanged = isTextChanged;
                        break;
                }
                _isValueChanged = true;
            }
        }

        private void RMaskedTextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.CoerceValue(BackgroundProperty);
        }

        /// <summary>
        /// Takes the left, top and height of a character from the text layout, and its width from
        /// measuring that single character in the control's font family and size. If any of these
        /// is infinite, for example before the text has been laid out, it returns Rect.Empty.
        /// </summary>
        private static Rect GetCharReg(TextBox textBox, int charNum)
        {
            Rect rect = textBox.GetRectFromCharacterIndex(charNum);
            FormattedText formattedText = new FormattedText(textBox.Text[charNum].ToString(),
                                                            CultureInfo.GetCultureInfo("en-us"),
                                                            FlowDirection.LeftToRight,
                                                            new Typeface(textBox.FontFamily.ToString()),
                                                            textBox.FontSize, Brushes.Black);
            if (!Double.IsInfinity(rect.Left) && !Double.IsInfinity(rect.Top) && !Double.IsInfinity(formattedText.Width) && !Double.IsInfinity(rect.Height))
                return new Rect(rect.Left, rect.Top, formattedText.Width, rect.Height);
            return Rect.Empty;
        }

        /// <summary>
        /// Handles user edits only. The flag is cleared for the duration so Text writes made here
        /// are not handled again.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (_isTextChanged)
            {
                e.Handled = true;
                _isTextChanged = false;
                if (rMask != null && rMask.MaskIsCorrect)
                {
                    if (rMask.IsCorrect)
                    {
                        // EnableIncorrectInput is turned on for the base call so the base handler
                        // accepts the text, and the original setting is restored afterwards.
                        var enableIncorrect = this.EnableIncorrectInput;
                        this.EnableIncorrectInput = true;
                        base.OnTextChanged(e);
                        e.Handled = true;
                        this.EnableIncorrectInput = enableIncorrect;
                    }
                    else
                    {
                        // For invalid masked input, the base call runs with EnableIncorrectInput
                        // and chan overridden. After the override is removed, the restored
                        // EnableIncorrectInput setting decides whether Value keeps the partial
                        // value extracted by RMask or is emptied.
                        var enableIncorrect = this.EnableIncorrectInput;
                        this.EnableIncorrectInput = true;
                        var ischan = this.chan;
                        this.chan = false; // считается автоматически
                        base.OnTextChanged(e);
                        this.chan = ischan;
                        e.Handled = true;
                        this.EnableIncorrectInput = enableIncorrect;
                        if (EnableIncorrectInput)
                        {
                            bool isChange = _isValueChanged;
                            _isValueChanged = false;
                            Value = rMask.GetValue(Text);
                            _isValueChanged = isChange;
                        }
                        else
                        {
                            bool isChange = _isValueChanged;
                            _isValueChanged = false;
                            Value = string.Empty;
                            _isValueChanged = isChange;
                        }
                        IsCorrect = false;
                    }
                }
                else
                {
                    Value = this.Text; // меняет текст
                    // Without a usable mask, Value is updated from Text before the base handler
                    // runs. Here too, EnableIncorrectInput is forced on for the base call and
                    // restored.
                    var enableIncorrect = this.EnableIncorrectInput;
                    this.EnableIncorrectInput = true;
                    base.OnTextChanged(e);
                    e.Handled = true;
                    this.EnableIncorrectInput = enableIncorrect;
                }
                _isTextChanged = true;

                this.CoerceValue(BackgroundProperty); // меняет фон + обрабатывает внешний вид
            }
        }

        /// <summary>
        /// Both class handlers are registered with handledEventsToo set to true, so they run even
        /// after another handler has marked the event handled.
        /// </summary>
        public override void EndInit()
        {
            base.EndInit();
            EventManager.RegisterClassHandler(typeof(RMaskedTextBox), UIElement.PreviewMouseLeftButtonDownEvent,
                  new MouseButtonEventHandler(SelectivelyHandleMouseButton), true);
            EventManager.RegisterClassHandler(typeof(RMaskedTextBox), UIElement.GotFocusEvent,
                  new RoutedEventHandler(GotFocus), true);
        }

        /// <summary>
        /// A click on the text area of an unfocused, non-empty box is consumed and only focuses the
        /// box, so the caret is placed by GotFocus and not by the click position.
        /// </summary>
        private static void SelectivelyHandleMouseButton(object sender, MouseButtonEventArgs e)
        {
            var rMaskedTextBox = sender as RMaskedTextBox;
            if (rMaskedTextBox != null && !rMaskedTextBox.IsKeyboardFocusWithin &&
                !string.IsNullOrEmpty(rMaskedTextBox.Text) && e.OriginalSource.GetType().Name == "TextBoxView")
            {
                e.Handled = true;
                rMaskedTextBox.Focus();
            }
        }

        /// <summary>
        /// Places the caret just after the characters already entered in a String mask. It counts
        /// the extracted value's characters and walks Text, skipping positions in BracesCollection
        /// or SquareBracketsCollection. For example, with a value of 2 characters and only index 0
        /// in BracesCollection, indices 1 and 2 are counted, the loop stops at 3, and the caret
        /// goes to 3. An empty value puts the caret at 0.
        /// </summary>
        private static void GotFocus(object sender, RoutedEventArgs e)
        {
            var maskedTextBox = e.OriginalSource as RMaskedTextBox;
            
            if (maskedTextBox != null && !string.IsNullOrEmpty(maskedTextBox.Text) && maskedTextBox.MaskType == MaskType.String)
            {
                string str = maskedTextBox.rMask.GetValue(maskedTextBox.Text);
                var valuesToSkip = str.Length;
                var allLenght = maskedTextBox.Text.Length;
                int i = 0;
                for (i = 0; i < allLenght; i++)
                {
                    if (valuesToSkip <= 0)
                    {
                        break;
                    }
                    if (!maskedTextBox.rMask.BracesCollection.ContainsKey(i) &&
                       !maskedTextBox.rMask.SquareBracketsCollection.ContainsKey(i))
                        valuesToSkip--;

                }
                maskedTextBox.SelectionStart = i;
            }
        }
    }
}
